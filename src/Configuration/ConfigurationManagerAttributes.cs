/*
 * Holds optional display hints for one setting; ModConfig.Bind fills Order, Category and
 * IsAdminOnly and attaches it as a description tag.
 */
namespace VikingSkills.Configuration;

public class ConfigurationManagerAttributes
{
    public bool? Browsable;

    public string Category;

    public bool? DefaultValue;

    public bool? HideDefaultButton;

    public bool? HideSettingName;

    public string Description;

    public int? Order;

    public bool? ReadOnly;

    public bool? IsAdvanced;

    public bool? IsAdminOnly;
}
