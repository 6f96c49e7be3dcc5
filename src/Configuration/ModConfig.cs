/*
 * Binds the plugin's settings to a BepInEx ConfigFile and exposes each as a static ConfigEntry for
 * other code to read. Init must run before any property, GetRequiredComfort or GetCategoryColor is
 * used, because every property stays null until then. Each setting goes through the private Bind
 * helper, which wraps the description in a ConfigurationManagerAttributes tag carrying display
 * order, section and an admin-only flag. GetCategoryColor turns the theme hex strings into Unity
 * colors and falls back to SkillCategory's built-in palette. GetRequiredComfort scales the comfort
 * setting by a milestone's position in KeystoneRegistry.Milestones.
 */
using BepInEx.Configuration;
using UnityEngine;
using VikingSkills.Data;
using VikingSkills.Keystones;

namespace VikingSkills.Configuration
{
    public static class ModConfig
    {
        /// <summary>
        /// Private setters mean only Init assigns these entries, and each one is null until Init
        /// has run.
        /// </summary>
        public static ConfigEntry<bool> ModEnabled { get; private set; }
        public static ConfigEntry<bool> EnableVanillaSkillScaling { get; private set; }
        public static ConfigEntry<bool> EnableAudioEffects { get; private set; }

        // Visual Theme Colors
        public static ConfigEntry<string> WeaponsColorHex { get; private set; }
        public static ConfigEntry<string> DefenseColorHex { get; private set; }
        public static ConfigEntry<string> MagicColorHex { get; private set; }
        public static ConfigEntry<string> MobilityColorHex { get; private set; }
        public static ConfigEntry<string> ResourcesColorHex { get; private set; }

        // Attunement
        public static ConfigEntry<bool> EnableHearthsideAttunement { get; private set; }
        public static ConfigEntry<bool> RequireRestedStatus { get; private set; }
        public static ConfigEntry<int> ComfortPerMilestone { get; private set; }

        // Progression
        public static ConfigEntry<float> GlobalSkillGainMultiplier { get; private set; }
        public static ConfigEntry<float> WeaponsGainMultiplier { get; private set; }
        public static ConfigEntry<float> DefenseGainMultiplier { get; private set; }
        public static ConfigEntry<float> MagicGainMultiplier { get; private set; }
        public static ConfigEntry<float> MobilityGainMultiplier { get; private set; }
        public static ConfigEntry<float> ResourcesGainMultiplier { get; private set; }

        // Death Penalty
        public static ConfigEntry<SkillLossMode> DeathSkillLossMode { get; private set; }
        public static ConfigEntry<float> DeathSkillLossPercent { get; private set; }
        public static ConfigEntry<float> DeathSkillLossFlatLevels { get; private set; }
        public static ConfigEntry<bool> ProtectUnlockedMilestones { get; private set; }

        /// <summary>
        /// Call once with the plugin's ConfigFile before anything reads a setting. Section names
        /// carry a numeric prefix, so sorting sections by name keeps them in the order 1 to 5.
        /// Order values fall from 100 down to 5 across the calls, in the same sequence the entries
        /// are written here.
        /// </summary>
        public static void Init(ConfigFile config)
        {
            ModEnabled = Bind(config, "1 - General", "Enabled", true,
                "Master switch to enable or disable all features of VikingSkills.", 100);

            // Defaults to false, so unless it is turned on, skill levels themselves give no bonus
            // and only Keystones do.
            EnableVanillaSkillScaling = Bind(config, "1 - General", "EnableVanillaSkillScaling", false,
                "When false (default), individual skill levels grant no bonuses; all power derives from socketed Keystones. " +
                "Set to true to re-enable vanilla fractional scaling alongside Keystones.", 95);

            EnableAudioEffects = Bind(config, "1 - General", "EnableAudioEffects", true,
                "Play native Valheim UI sound effects when opening the window and hovering over rune columns.", 90);

            // Any string is stored as typed. GetCategoryColor handles a malformed value by using
            // the built-in palette color for that category.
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

            // Every Attunement, Progression and Death Penalty entry sets isAdminOnly in its tag.
            // The General and Visual Theme entries do not.
            EnableHearthsideAttunement = Bind(config, "3 - Attunement", "EnableHearthsideAttunement", true,
                "When true, keystones can only be attuned while resting by a hearth. Set to false to attune anywhere.", 45, isAdminOnly: true);

            RequireRestedStatus = Bind(config, "3 - Attunement", "RequireRestedStatus", true,
                "When hearthside attunement is on, attuning also requires the Rested or Resting status.", 40, isAdminOnly: true);

            // No acceptable-value range is passed, so zero or negative values are accepted and go
            // straight into GetRequiredComfort; a value of zero means no comfort is required at
            // any milestone.
            ComfortPerMilestone = Bind(config, "3 - Attunement", "ComfortPerMilestone", 1,
                "Comfort required per milestone tier when hearthside attunement is on: level 20 needs this much, 40 twice as much, up to five times at 100.", 35, isAdminOnly: true);

            // The float multipliers have no range constraint either, so any value, including zero
            // or a negative one, is stored as entered.
            GlobalSkillGainMultiplier = Bind(config, "4 - Progression", "GlobalSkillGainMultiplier", 1f,
                "Multiplier applied to all skill experience gains, replacing the world's skill gain rate.", 30, isAdminOnly: true);

            WeaponsGainMultiplier = Bind(config, "4 - Progression", "WeaponsGainMultiplier", 1f,
                "Additional skill experience multiplier for Weapons skills.", 28, isAdminOnly: true);

            DefenseGainMultiplier = Bind(config, "4 - Progression", "DefenseGainMultiplier", 1f,
                "Additional skill experience multiplier for Defense skills.", 26, isAdminOnly: true);

            MagicGainMultiplier = Bind(config, "4 - Progression", "MagicGainMultiplier", 1f,
                "Additional skill experience multiplier for Magic skills.", 24, isAdminOnly: true);

            MobilityGainMultiplier = Bind(config, "4 - Progression", "MobilityGainMultiplier", 1f,
                "Additional skill experience multiplier for Mobility skills.", 22, isAdminOnly: true);

            ResourcesGainMultiplier = Bind(config, "4 - Progression", "ResourcesGainMultiplier", 1f,
                "Additional skill experience multiplier for Resources & Crafting skills.", 20, isAdminOnly: true);

            DeathSkillLossMode = Bind(config, "5 - Death Penalty", "DeathSkillLossMode", SkillLossMode.Percentage,
                "How skills are lowered on death: None, Percentage (a share of each level) or FlatLevels (a fixed number of levels).", 15, isAdminOnly: true);

            // This is a fraction, not a percent: 0.05 means five hundredths of each level.
            DeathSkillLossPercent = Bind(config, "5 - Death Penalty", "DeathSkillLossPercent", 0.05f,
                "Share of each skill level lost on death in Percentage mode (0.05 = 5%, the game's own loss).", 12, isAdminOnly: true);

            DeathSkillLossFlatLevels = Bind(config, "5 - Death Penalty", "DeathSkillLossFlatLevels", 1f,
                "Levels lost by every skill on death in FlatLevels mode.", 10, isAdminOnly: true);

            ProtectUnlockedMilestones = Bind(config, "5 - Death Penalty", "ProtectUnlockedMilestones", true,
                "When true, death never lowers a skill below the highest keystone milestone it has reached.", 5, isAdminOnly: true);
        }

        /// <summary>
        /// Comfort needed to attune at a milestone: ComfortPerMilestone times the milestone's place in
        /// KeystoneRegistry.Milestones (20 needs 1x, 100 needs 5x); a level that is no milestone needs none.
        /// </summary>
        public static int GetRequiredComfort(int milestone)
        {
            // Array.IndexOf returns -1 for a level that is not in Milestones, so tier becomes 0.
            // If a value appears more than once, the first match sets the tier. Example: a
            // milestone at index 2 gives tier 3, and with ComfortPerMilestone at 1 the result is
            // 3.
            int tier = System.Array.IndexOf(KeystoneRegistry.Milestones, milestone) + 1;
            // The entry's current value is read on every call, so no cached result is kept here.
            return tier * ComfortPerMilestone.Value;
        }

        // Retrieves the custom configured color based on category
        public static Color GetCategoryColor(SkillCategoryType category)
        {
            string hex;
            // Each of the five named categories reads its own config entry. Custom, and any other
            // value, skips the config.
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
                    // This fixed string is not configurable and is used only for categories that
                    // have no entry of their own.
                    hex = "#A8DADC";
                    break;
            }

            // Unity's TryParseHtmlString accepts forms such as #RGB and #RRGGBB as well as named
            // colors. It returns false on an empty or malformed string, and the fallback below
            // then handles that case.
            if (ColorUtility.TryParseHtmlString(hex, out Color parsedColor))
            {
                return parsedColor;
            }

            // This line is reached only when the chosen hex string fails to parse. The built-in
            // color for the same category is returned instead.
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

            // The attributes object goes in as a tag on the description. That tag is how the
            // order, category and admin flag travel with the entry.
            ConfigDescription desc = new ConfigDescription(description, acceptableValues, attributes);
            return config.Bind(section, key, defaultValue, desc);
        }
    }
}
