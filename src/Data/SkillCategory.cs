/*
 * Groups the game's native skill types into five display categories plus Custom. It also gives
 * each skill a fixed row within its category, a category label and a built-in color. GetCategory
 * and GetSkillOrder are separate switches, so moving or adding a skill needs an edit in both.
 * ModConfig.GetCategoryColor falls back to this palette when a configured hex string fails to
 * parse. Skill types not listed here go to Custom, sort with row 99 and are labelled "Other".
 */
using UnityEngine;
using static Skills;

namespace VikingSkills.Data
{
    /// <summary>
    /// Custom is the catch-all returned by GetCategory for any skill type it does not list.
    /// </summary>
    public enum SkillCategoryType
    {
        Weapons,
        Defense,
        Magic,
        Mobility,
        Resources,
        Custom
    }

    public static class SkillCategory
    {
        // Returns the grouping category for any native Valheim skill
        public static SkillCategoryType GetCategory(SkillType skillType)
        {
            switch (skillType)
            {
                case SkillType.Swords:
                case SkillType.Knives:
                case SkillType.Clubs:
                case SkillType.Bows:
                case SkillType.Polearms:
                case SkillType.Spears:
                case SkillType.Axes:
                case SkillType.Unarmed:
                case SkillType.Crossbows:
                    return SkillCategoryType.Weapons;

                case SkillType.Blocking:
                case SkillType.Dodge:
                    return SkillCategoryType.Defense;

                case SkillType.BloodMagic:
                case SkillType.ElementalMagic:
                    return SkillCategoryType.Magic;

                case SkillType.Run:
                case SkillType.Sneak:
                case SkillType.Jump:
                case SkillType.Swim:
                case SkillType.Ride:
                    return SkillCategoryType.Mobility;

                case SkillType.Pickaxes:
                case SkillType.WoodCutting:
                case SkillType.Fishing:
                case SkillType.Cooking:
                case SkillType.Farming:
                case SkillType.Crafting:
                    return SkillCategoryType.Resources;

                default:
                    return SkillCategoryType.Custom;
            }
        }

        // Position of a skill within its category column (0 meaning top position)
        public static int GetSkillOrder(SkillType skillType)
        {
            switch (skillType)
            {
                // Weapons: Axes (0), Clubs (1), Swords (2), Spears (3), Polearms (4), Knives (5), Unarmed (6), Bows (7), Crossbows (8)
                case SkillType.Axes: return 0;
                case SkillType.Clubs: return 1;
                case SkillType.Swords: return 2;
                case SkillType.Spears: return 3;
                case SkillType.Polearms: return 4;
                case SkillType.Knives: return 5;
                case SkillType.Unarmed: return 6;
                case SkillType.Bows: return 7;
                case SkillType.Crossbows: return 8;

                // Defense: Blocking (0), Dodge (1)
                case SkillType.Blocking: return 0;
                case SkillType.Dodge: return 1;

                // Magic: Elemental Magic (0), BloodMagic (1)
                case SkillType.ElementalMagic: return 0;
                case SkillType.BloodMagic: return 1;

                // Mobility: Run (0), Jump (1), Sneak (2), Swim (3), Riding (4)
                case SkillType.Run: return 0;
                case SkillType.Jump: return 1;
                case SkillType.Sneak: return 2;
                case SkillType.Swim: return 3;
                case SkillType.Ride: return 4;

                // Resources: WoodCutting (0), Pickaxes (1), Farming (2), Crafting (3), Cooking (4), Fishing (5)
                case SkillType.WoodCutting: return 0;
                case SkillType.Pickaxes: return 1;
                case SkillType.Farming: return 2;
                case SkillType.Crafting: return 3;
                case SkillType.Cooking: return 4;
                case SkillType.Fishing: return 5;

                // Unlisted skills all share row 99, which places them after every listed row.
                // Their order among themselves depends on the caller's sort.
                default: return 99;
            }
        }

        public static string GetCategoryDisplayName(SkillCategoryType category)
        {
            switch (category)
            {
                case SkillCategoryType.Weapons: return "Weapons";
                case SkillCategoryType.Defense: return "Defense";
                case SkillCategoryType.Magic: return "Magic";
                case SkillCategoryType.Mobility: return "Mobility";
                case SkillCategoryType.Resources: return "Resources";
                // Custom has no label of its own and shows as "Other".
                default: return "Other";
            }
        }

        /// <summary>
        /// Components are in the 0 to 1 range with full alpha. These colors are used whenever a
        /// configured hex string cannot be parsed.
        /// </summary>
        public static Color GetCategoryColor(SkillCategoryType category)
        {
            switch (category)
            {
                case SkillCategoryType.Weapons: return new Color(0.92f, 0.35f, 0.3f, 1.0f);
                case SkillCategoryType.Defense: return new Color(0.31f, 0.66f, 0.87f, 1.0f);
                case SkillCategoryType.Magic: return new Color(0.61f, 0.36f, 0.9f, 1.0f);
                case SkillCategoryType.Mobility: return new Color(0.95f, 0.65f, 0.25f, 1.0f);
                case SkillCategoryType.Resources: return new Color(0.18f, 0.77f, 0.71f, 1.0f);
                // Custom, and any other value, gets this fixed color.
                default: return new Color(0.7f, 0.75f, 0.8f, 1.0f);
            }
        }
    }
}
