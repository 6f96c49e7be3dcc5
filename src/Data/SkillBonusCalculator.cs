/*
 * Builds display strings for skill bonuses. GetActiveBonuses reports running totals at a given
 * level, and GetIncrementalBonuses reports what a single level adds. Both switch on the skill
 * type: the melee weapon types share one case, most other skills have their own, and any unlisted
 * type gets a single Mastery line. Totals combine a per-level rate with a bonus for each completed
 * tenth level. The incremental strings are literals that match those rates but are not computed
 * from them, so changing one formula needs a matching edit in the other method. Each call returns
 * a new list and only builds text.
 */
using System.Collections.Generic;
using UnityEngine;
using static Skills;

namespace VikingSkills.Data
{
    public static class SkillBonusCalculator
    {
        // Evaluates active continuous bonuses derived from fractional Skill level mapping
        public static List<string> GetActiveBonuses(SkillType skillType, float level)
        {
            List<string> bonuses = new List<string>();
            // Negative levels count as 0 and levels above 100 count as 100, so every total stops
            // growing at its level-100 value.
            float lvl = Mathf.Clamp(level, 0f, 100f);
            // This is the number of completed tens. For example, 57.9 gives 5 and 100 gives 10.
            int milestones = Mathf.FloorToInt(lvl / 10f);

            switch (skillType)
            {
                case SkillType.Swords:
                case SkillType.Knives:
                case SkillType.Clubs:
                case SkillType.Unarmed:
                case SkillType.Polearms:
                case SkillType.Spears:
                case SkillType.Axes:
                    // Example at level 45: damage is 22.5 plus 4 x 2.0, giving 30.5. Stamina
                    // efficiency is 9.0 plus 8.0, giving 17.0.
                    float dmg = lvl * 0.5f + milestones * 2.0f;
                    float staminaEff = lvl * 0.2f + milestones * 2.0f;
                    bonuses.Add($"Damage: +{dmg:F1}%");
                    bonuses.Add($"Stamina Eff: +{staminaEff:F1}%");
                    break;

                case SkillType.Bows:
                    float bowDmg = lvl * 0.5f + milestones * 2.0f;
                    float bowStamEff = lvl * 0.2f + milestones * 2.0f;
                    // Draw speed has no milestone term, so it grows evenly and reaches 30.0 at
                    // level 100.
                    float bowSpd = lvl * 0.3f;
                    bonuses.Add($"Damage: +{bowDmg:F1}%");
                    bonuses.Add($"Stamina Eff: +{bowStamEff:F1}%");
                    bonuses.Add($"Draw Speed: +{bowSpd:F1}%");
                    break;

                case SkillType.Crossbows:
                    float cbDmg = lvl * 0.5f + milestones * 2.0f;
                    float cbReloadEff = lvl * 0.2f + milestones * 2.0f;
                    // Reload speed follows the same flat rate as bow draw speed and has no
                    // milestone term.
                    float cbSpd = lvl * 0.3f;
                    bonuses.Add($"Damage: +{cbDmg:F1}%");
                    bonuses.Add($"Reload Eff: +{cbReloadEff:F1}%");
                    bonuses.Add($"Reload Speed: +{cbSpd:F1}%");
                    break;

                case SkillType.Blocking:
                    // Blocking uses a milestone term of 1.0 instead of 2.0. At level 100 block
                    // power is 20 plus 10, giving 30.0.
                    float blockPower = lvl * 0.2f + milestones * 1.0f;
                    float blockStamEff = lvl * 0.2f + milestones * 1.0f;
                    bonuses.Add($"Block Power: +{blockPower:F1}%");
                    bonuses.Add($"Block Eff: +{blockStamEff:F1}%");
                    break;

                case SkillType.Dodge:
                    // Dodge has the higher 0.4 rate, so at level 100 it reaches 40 plus 20, giving
                    // 60.0.
                    float dodgeStamEff = lvl * 0.4f + milestones * 2.0f;
                    bonuses.Add($"Dodge Eff: +{dodgeStamEff:F1}%");
                    break;

                case SkillType.ElementalMagic:
                    float elementalDmg = lvl * 0.5f + milestones * 2.0f;
                    float elementalEitrEff = lvl * 0.2f + milestones * 2.0f;
                    bonuses.Add($"Elemental Dmg: +{elementalDmg:F1}%");
                    bonuses.Add($"Eitr Eff: +{elementalEitrEff:F1}%");
                    break;

                case SkillType.BloodMagic:
                    // Both lines use the same formula, so the two values shown are always equal.
                    float efficiency = lvl * 0.2f + milestones * 2.0f;
                    float eitrEff = lvl * 0.2f + milestones * 2.0f;
                    bonuses.Add($"Health Eff: +{efficiency:F1}%");
                    bonuses.Add($"Eitr Eff: +{eitrEff:F1}%");
                    break;

                case SkillType.Run:
                    // Sprint speed is a flat 0.1 per level, giving 10.0 at level 100. The
                    // efficiency line also earns the milestone term.
                    float runSpd = lvl * 0.1f;
                    float runStamEff = lvl * 0.4f + milestones * 2.0f;
                    bonuses.Add($"Sprint Speed: +{runSpd:F1}%");
                    bonuses.Add($"Sprint Eff: +{runStamEff:F1}%");
                    break;

                case SkillType.Jump:
                    // The height is shown in meters with two decimals, so small values round down.
                    // Level 1 gives 0.003, which prints as +0.00m, and level 100 gives 0.30m.
                    float jumpHeight = lvl * 0.003f;
                    float jumpStamEff = lvl * 0.4f + milestones * 2.0f;
                    bonuses.Add($"Jump Height: +{jumpHeight:F2}m");
                    bonuses.Add($"Jump Eff: +{jumpStamEff:F1}%");
                    break;

                case SkillType.Sneak:
                    float conceal = lvl * 0.3f;
                    float sneakStamEff = lvl * 0.4f + milestones * 2.0f;
                    bonuses.Add($"Concealment: +{conceal:F1}%");
                    bonuses.Add($"Sneak Eff: +{sneakStamEff:F1}%");
                    break;

                case SkillType.Swim:
                    float swimSpd = lvl * 0.2f;
                    float swimStamEff = lvl * 0.4f + milestones * 2.0f;
                    bonuses.Add($"Swim Speed: +{swimSpd:F1}%");
                    bonuses.Add($"Swim Eff: +{swimStamEff:F1}%");
                    break;

                case SkillType.Ride:
                    float mountSpd = lvl * 0.1f;
                    float mountStamEff = lvl * 0.4f + milestones * 2.0f;
                    bonuses.Add($"Mount Speed: +{mountSpd:F1}%");
                    bonuses.Add($"Mount Eff: +{mountStamEff:F1}%");
                    break;

                case SkillType.WoodCutting:
                    // The gathering and crafting skills have no milestone term, so each of their
                    // values is a plain rate times the level.
                    float chopDmg = lvl * 0.3f;
                    float woodYield = lvl * 0.1f;
                    bonuses.Add($"Chop Dmg: +{chopDmg:F1}%");
                    bonuses.Add($"Wood Yield: +{woodYield:F1}%");
                    break;

                case SkillType.Pickaxes:
                    float pickDmg = lvl * 0.3f;
                    float mineYield = lvl * 0.1f;
                    bonuses.Add($"Pick Dmg: +{pickDmg:F1}%");
                    bonuses.Add($"Mining Yield: +{mineYield:F1}%");
                    break;

                case SkillType.Farming:
                    float toolEff = lvl * 0.2f;
                    float forageYield = lvl * 0.1f;
                    bonuses.Add($"Tool Eff: +{toolEff:F1}%");
                    bonuses.Add($"Harvest Yield: +{forageYield:F1}%");
                    break;

                case SkillType.Fishing:
                    // Fishing reports a single line.
                    float reelEff = lvl * 0.4f;
                    bonuses.Add($"Reel Eff: +{reelEff:F1}%");
                    break;

                case SkillType.Cooking:
                    float cookYield = lvl * 0.1f;
                    float foodDur = lvl * 0.1f;
                    bonuses.Add($"Cook Yield: +{cookYield:F1}%");
                    bonuses.Add($"Food Duration: +{foodDur:F1}%");
                    break;

                case SkillType.Crafting:
                    float craftToolEff = lvl * 0.2f;
                    float craftYield = lvl * 0.1f;
                    bonuses.Add($"Tool Eff: +{craftToolEff:F1}%");
                    bonuses.Add($"Craft Yield: +{craftYield:F1}%");
                    break;

                default:
                    // This case covers Custom and any skill type not listed above. It uses a plain
                    // 0.5 rate with no milestone term.
                    bonuses.Add($"Mastery: +{lvl * 0.5f:F1}%");
                    break;
            }

            return bonuses;
        }

        // Describes the gains of a single level, larger at every tenth level
        public static List<string> GetIncrementalBonuses(SkillType skillType, int level)
        {
            List<string> increments = new List<string>();
            // Levels 10, 20 and so on up to 100 are milestones, while 0 and negative levels are
            // not. The level is not clamped here, so 110 also counts as a milestone.
            bool isMilestone = (level > 0 && level % 10 == 0) || (level == 100);

            switch (skillType)
            {
                case SkillType.Swords:
                case SkillType.Knives:
                case SkillType.Clubs:
                case SkillType.Unarmed:
                case SkillType.Polearms:
                case SkillType.Spears:
                case SkillType.Axes:
                    // Each milestone figure is the per-level rate plus the milestone term from
                    // GetActiveBonuses: 0.5 + 2.0 = 2.5 and 0.2 + 2.0 = 2.2.
                    increments.Add(isMilestone ? "+2.5% Weapon Damage" : "+0.5% Weapon Damage");
                    increments.Add(isMilestone ? "+2.2% Stamina Efficiency" : "+0.2% Stamina Efficiency");
                    break;

                case SkillType.Bows:
                    increments.Add(isMilestone ? "+2.5% Bow Damage" : "+0.5% Bow Damage");
                    increments.Add(isMilestone ? "+2.2% Stamina Efficiency" : "+0.2% Stamina Efficiency");
                    // Draw speed has no milestone term, so this string is the same at every level.
                    increments.Add("+0.3% Draw Speed");
                    break;

                case SkillType.Crossbows:
                    increments.Add(isMilestone ? "+2.5% Crossbow Damage" : "+0.5% Crossbow Damage");
                    increments.Add(isMilestone ? "+2.2% Reload Efficiency" : "+0.2% Reload Efficiency");
                    increments.Add("+0.3% Reload Speed");
                    break;

                case SkillType.Blocking:
                    // Blocking's milestone term is 1.0, so its milestone step is 0.2 + 1.0 = 1.2.
                    increments.Add(isMilestone ? "+1.2% Block Power" : "+0.2% Block Power");
                    increments.Add(isMilestone ? "+1.2% Block Efficiency" : "+0.2% Block Efficiency");
                    break;

                case SkillType.Dodge:
                    // Dodge steps by 0.4 per level, rising to 0.4 + 2.0 = 2.4 at a milestone.
                    increments.Add(isMilestone ? "+2.4% Dodge Efficiency" : "+0.4% Dodge Efficiency");
                    break;

                case SkillType.ElementalMagic:
                    increments.Add(isMilestone ? "+2.5% Elemental Damage" : "+0.5% Elemental Damage");
                    increments.Add(isMilestone ? "+2.2% Eitr Efficiency" : "+0.2% Eitr Efficiency");
                    break;

                case SkillType.BloodMagic:
                    increments.Add(isMilestone ? "+2.2% Health Efficiency" : "+0.2% Health Efficiency");
                    increments.Add(isMilestone ? "+2.2% Eitr Efficiency" : "+0.2% Eitr Efficiency");
                    break;

                case SkillType.Run:
                    // The speed lines for mobility skills never change at milestones; only their
                    // efficiency lines do.
                    increments.Add("+0.1% Sprint Speed");
                    increments.Add(isMilestone ? "+2.4% Sprint Efficiency" : "+0.4% Sprint Efficiency");
                    break;

                case SkillType.Jump:
                    increments.Add("+0.003 Jump Height");
                    increments.Add(isMilestone ? "+2.4% Jump Efficiency" : "+0.4% Jump Efficiency");
                    break;

                case SkillType.Sneak:
                    increments.Add("+0.3% Concealment");
                    increments.Add(isMilestone ? "+2.4% Sneak Efficiency" : "+0.4% Sneak Efficiency");
                    break;

                case SkillType.Swim:
                    increments.Add("+0.2% Swim Speed");
                    increments.Add(isMilestone ? "+2.4% Swim Efficiency" : "+0.4% Swim Efficiency");
                    break;

                case SkillType.Ride:
                    increments.Add("+0.1% Riding Speed");
                    increments.Add(isMilestone ? "+2.4% Riding Efficiency" : "+0.4% Riding Efficiency");
                    break;

                case SkillType.WoodCutting:
                    // The gathering and crafting strings are fixed because their totals have no
                    // milestone term.
                    increments.Add("+0.3% Chop Damage");
                    increments.Add("+0.1% Woodcutting Yield");
                    break;

                case SkillType.Pickaxes:
                    increments.Add("+0.3% Pickaxe Damage");
                    increments.Add("+0.1% Mining Yield");
                    break;

                case SkillType.Farming:
                    increments.Add("+0.2% Tool Efficiency");
                    increments.Add("+0.1% Foraging Yield");
                    break;

                case SkillType.Fishing:
                    increments.Add("+0.4% Fishing Stamina Efficiency");
                    break;

                case SkillType.Cooking:
                    increments.Add("+0.1% Cooking Yield");
                    increments.Add("+0.1% Food Duration");
                    break;

                case SkillType.Crafting:
                    increments.Add("+0.2% Tool Efficiency");
                    increments.Add("+0.1% Crafting Yield");
                    break;

                default:
                    // Unlisted skill types match the plain 0.5 rate of the default case in
                    // GetActiveBonuses.
                    increments.Add("+0.5% Mastery");
                    break;
            }

            return increments;
        }
    }
}
