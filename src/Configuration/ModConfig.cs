using BepInEx.Configuration;
using UnityEngine;
using VikingSkills.Data;

namespace VikingSkills.Configuration
{
    public static class ModConfig
    {
        public static ConfigEntry<bool> ModEnabled { get; private set; }
        public static ConfigEntry<bool> EnableVanillaSkillScaling { get; private set; }
        public static ConfigEntry<bool> EnableAudioEffects { get; private set; }

        // Visual Theme Colors
        public static ConfigEntry<string> WeaponsColorHex { get; private set; }
        public static ConfigEntry<string> DefenseColorHex { get; private set; }
        public static ConfigEntry<string> MagicColorHex { get; private set; }
        public static ConfigEntry<string> MobilityColorHex { get; private set; }
        public static ConfigEntry<string> ResourcesColorHex { get; private set; }

        /// <summary>
        /// Must run before GetCategoryColor, which reads these entries without null checks.
        /// </summary>
        public static void Init(ConfigFile config)
        {
            ModEnabled = Bind(config, "1 - General", "Enabled", true,
                "Master switch to enable or disable all features of VikingSkills.", 100);

            // Higher order values are listed first within a section, so the numbers set display
            // order.
            EnableVanillaSkillScaling = Bind(config, "1 - General", "EnableVanillaSkillScaling", false,
                "When false (default), individual skill levels grant no bonuses; all power derives from socketed Keystones. " +
                "Set to true to re-enable vanilla fractional scaling alongside Keystones.", 95);

            EnableAudioEffects = Bind(config, "1 - General", "EnableAudioEffects", true,
                "Play native Valheim UI sound effects when opening the window and hovering over rune columns.", 90);

            WeaponsColorHex = Bind(config, "2 - Visual Theme", "WeaponsColor", "#EB5757",
                "Hex color code for Weapons category columns and rune glow.", 80);

            DefenseColorHex = Bind(config, "2 - Visual Theme", "DefenseColor", "#4EA8DE",
                "Hex color code for Defense category columns and rune glow.", 75);

            MagicColorHex = Bind(config, "2 - Visual Theme", "MagicColor", "#9B5DE5",
                "Hex color code for Magic category columns and rune glow.", 70);

            MobilityColorHex = Bind(config, "2 - Visual Theme", "MobilityColor", "#F4A261",
                "Hex color code for Mobility category columns and rune glow.", 60);

            ResourcesColorHex = Bind(config, "2 - Visual Theme", "ResourcesColor", "#2EC4B6",
                "Hex color code for Resources & Crafting category columns and rune glow.", 50);
        }

        // Retrieves the custom configured color based on category
        public static Color GetCategoryColor(SkillCategoryType category)
        {
            string hex;
            switch (category)
            {
                case SkillCategoryType.Weapons:
                    hex = WeaponsColorHex.Value;
                    break;
                case SkillCategoryType.Defense:
                    hex = DefenseColorHex.Value;
                    break;
                case SkillCategoryType.Magic:
                    hex = MagicColorHex.Value;
                    break;
                case SkillCategoryType.Mobility:
                    hex = MobilityColorHex.Value;
                    break;
                case SkillCategoryType.Resources:
                    hex = ResourcesColorHex.Value;
                    break;
                default:
                    // Custom and other unnamed groups have no setting, so they use a fixed hex.
                    hex = "#A8DADC";
                    break;
            }

            // Accepts forms like "#RRGGBB" or colour names; on failure parsedColor is not used.
            if (ColorUtility.TryParseHtmlString(hex, out Color parsedColor))
            {
                return parsedColor;
            }

            return SkillCategory.GetCategoryColor(category);
        }

        // Bind helper compatible with ConfigurationManager native grouping ordering
        private static ConfigEntry<T> Bind<T>(ConfigFile config, string section, string key, T defaultValue, string description, int order = 0, AcceptableValueBase acceptableValues = null, bool isAdminOnly = false)
        {
            ConfigurationManagerAttributes attributes = new ConfigurationManagerAttributes
            {
                Order = order,
                Category = section,
                IsAdminOnly = isAdminOnly
            };

            ConfigDescription desc = new ConfigDescription(description, acceptableValues, attributes);
            return config.Bind(section, key, defaultValue, desc);
        }
    }
}
