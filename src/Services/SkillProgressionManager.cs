/*
 * Subscribes once to VikingLib skill events to scale skill experience gains and to replace the
 * game's death penalty. Gain scaling multiplies the event factor by the global and category
 * multipliers, divided by Game.m_skillGainRate. On death, the built-in penalty is cancelled and
 * each skill loses a percentage or a flat number of levels as configured, optionally held at the
 * highest milestone it has reached. Equipment and keystone stats are then resynced for the player.
 */
using BepInEx.Configuration;
using HarmonyLib;
using UnityEngine;
using VikingLib.SkillSystem;
using VikingSkills.Configuration;
using VikingSkills.Data;
using VikingSkills.Keystones;

namespace VikingSkills.Services
{
    public static class SkillProgressionManager
    {
        /// <summary>
        /// Guards against subscribing the handlers twice, which would apply the gain multiplier
        /// twice per raise.
        /// </summary>
        private static bool _initialized;

        public static void Init()
        {
            if (_initialized)
            {
                return;
            }

            _initialized = true;
            SkillEvents.OnRaiseSkill += HandleRaiseSkill;
            SkillEvents.OnDeathPenalty += HandleDeathPenalty;
        }

        private static void HandleRaiseSkill(Character character, Skills.SkillType skillType, SkillRaiseEventArgs args)
        {
            if (!ModConfig.ModEnabled.Value || skillType == Skills.SkillType.None)
            {
                return;
            }

            float skillGainMultiplier = CalculateSkillGainMultiplier(skillType);
            // Multiplies the factor rather than assigning it, so adjustments made by other
            // handlers are kept.
            args.Factor *= skillGainMultiplier;
        }

        public static float CalculateSkillGainMultiplier(Skills.SkillType skillType)
        {
            float globalMultiplier = ModConfig.GlobalSkillGainMultiplier?.Value ?? 1f;
            float categoryMultiplier = GetCategoryMultiplier(skillType);
            // The product is floored at 0.0001, so a configured 0 still leaves a tiny positive
            // multiplier.
            float finalMultiplier = Mathf.Max(0.0001f, globalMultiplier * categoryMultiplier);

            float vanillaRate = Game.m_skillGainRate;
            if (vanillaRate <= 0.0001f)
            {
                return 0f;
            }

            // For example, global 2 and category 1.5 with a game rate of 1.5 give 3 / 1.5 = 2. A
            // game rate at or below 0.0001 returns 0 instead, which removes the gain entirely.
            return finalMultiplier / vanillaRate;
        }

        private static float GetCategoryMultiplier(Skills.SkillType skillType)
        {
            SkillCategoryType category = SkillCategory.GetCategory(skillType);

            return category switch
            {
                SkillCategoryType.Weapons => ModConfig.WeaponsGainMultiplier?.Value ?? 1f,
                SkillCategoryType.Defense => ModConfig.DefenseGainMultiplier?.Value ?? 1f,
                SkillCategoryType.Magic => ModConfig.MagicGainMultiplier?.Value ?? 1f,
                SkillCategoryType.Mobility => ModConfig.MobilityGainMultiplier?.Value ?? 1f,
                SkillCategoryType.Resources => ModConfig.ResourcesGainMultiplier?.Value ?? 1f,
                _ => 1f
            };
        }

        private static void HandleDeathPenalty(Player player, SkillCancelEventArgs args)
        {
            if (!ModConfig.ModEnabled.Value)
            {
                return;
            }

            // Set before the null and mode checks, so the built-in penalty is cancelled whenever
            // the mod is enabled, even with mode None.
            args.Cancel = true;

            Skills skills = player?.GetSkills();
            if (skills == null || player == null)
            {
                return;
            }

            SkillLossMode mode = ModConfig.DeathSkillLossMode.Value;
            if (mode == SkillLossMode.None)
            {
                return;
            }

            // Percent is clamped to 0–1 and flat levels are floored at 0, so the config can never
            // raise a skill. For example, 25% at level 40 removes 10 levels, leaving 30.
            float skillLossPercent = Mathf.Clamp01(ModConfig.DeathSkillLossPercent.Value);
            float skillLossFlat = Mathf.Max(0f, ModConfig.DeathSkillLossFlatLevels.Value);
            bool protectMilestones = ModConfig.ProtectUnlockedMilestones.Value;

            bool changedAnySkill = false;
            foreach (Skills.Skill skill in skills.GetSkillList())
            {
                if (skill == null)
                {
                    continue;
                }

                float oldLevel = skill.m_level;
                if (oldLevel <= 0f)
                {
                    continue;
                }

                float lossLevels = mode switch
                {
                    SkillLossMode.Percentage => oldLevel * skillLossPercent,
                    SkillLossMode.FlatLevels => skillLossFlat,
                    _ => 0f
                };

                float newLevel = oldLevel - lossLevels;
                if (protectMilestones)
                {
                    // With milestones 20 and 40, a level 37 skill losing 50% would drop to 18.5
                    // but is held at 20.
                    newLevel = Mathf.Max(GetMilestoneFloor(oldLevel), newLevel);
                }

                newLevel = Mathf.Clamp(newLevel, 0f, 100f);
                // Also writes when the level is unchanged but progress is pending, so a skill held
                // at its milestone floor still loses its partial progress toward the next level.
                if (newLevel < oldLevel || skill.m_accumulator > 0f)
                {
                    skill.m_level = newLevel;
                    skill.m_accumulator = 0f;
                    changedAnySkill = true;
                }
            }

            if (changedAnySkill)
            {
                // One message is shown no matter how many skills dropped.
                player.Message(MessageHud.MessageType.TopLeft, "$msg_skills_lowered", 0, null);
            }

            // Resync runs even when no skill changed.
            VikingLib.Stats.VanillaEquipmentAdapter.SyncEquipment(player);
            KeystoneStatAdapter.SyncPlayer(player);
        }

        /// <summary>
        /// Returns the last milestone met before the first one the level misses. With ascending
        /// milestones this is the highest one reached. For example, with milestones 20 and 40,
        /// level 15 gives 0 and level 40 gives 40.
        /// </summary>
        public static float GetMilestoneFloor(float currentLevel)
        {
            float floor = 0f;
            foreach (int level in KeystoneRegistry.Milestones)
            {
                if (currentLevel >= level)
                {
                    floor = level;
                }
                else
                {
                    break;
                }
            }
            return floor;
        }
    }
}
