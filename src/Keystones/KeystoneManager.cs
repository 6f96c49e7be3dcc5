/*
 * Keeps each player's keystone choices in Player.m_customData, with one entry per skill and
 * milestone whose value is the keystone id. Selecting a keystone requires the skill level to reach
 * the milestone, the hearthside attunement checks on rest status and comfort to pass, and the
 * keystone to belong to that exact skill and milestone. Selecting the id already stored clears it,
 * and any other id replaces it. Both cases raise OnKeystonesChanged. Active keystones are read
 * back per entry in KeystoneRegistry.Milestones, skipping milestones the skill level no longer
 * reaches.
 */
using System;
using BepInEx.Configuration;
using HarmonyLib;
using UnityEngine;
using VikingLib.Stats;
using VikingSkills.Configuration;

namespace VikingSkills.Keystones
{
    public static class KeystoneManager
    {
        /// <summary>
        /// HasKeystone also uses this prefix to pick keystone entries out of the rest of the custom
        /// data.
        /// </summary>
        private const string CustomDataPrefix = "KS_";
        
        /// <summary>
        /// Raised only after a selection or deselection succeeds.
        /// </summary>
        public static event Action OnKeystonesChanged;

        public static string GetKey(Skills.SkillType skillType, int milestone)
        {
            // A skill whose enum value is 1 at milestone 20 gives "KS_1_20".
            return $"{CustomDataPrefix}{(int)skillType}_{milestone}";
        }

        public static bool IsMilestoneUnlocked(Player player, Skills.SkillType skillType, int milestone)
        {
            if (player == null || player.GetSkills() == null) return false;
            // Compares the skill level against the milestone, so level 19.9 does not unlock
            // milestone 20.
            return player.GetSkills().GetSkillLevel(skillType) >= milestone;
        }

        public static bool HasRestedBuff(Player player)
        {
            SEMan seman = player != null ? player.GetSEMan() : null;
            return seman != null && seman.HaveStatusEffect(SEMan.s_statusEffectRested);
        }

        /// <summary>Sleeping in a bed or standing within hearth range (but not fully rested).</summary>
        public static bool IsActivelyResting(Player player)
        {
            SEMan seman = player != null ? player.GetSEMan() : null;
            return seman != null && seman.HaveStatusEffect(SEMan.s_statusEffectResting);
        }

        /// <summary>Rested OR Resting — either counts for hearth attunement.</summary>
        public static bool IsPlayerRestedOrResting(Player player)
        {
            SEMan seman = player != null ? player.GetSEMan() : null;
            if (seman == null) return false;
            return seman.HaveStatusEffect(SEMan.s_statusEffectRested) || seman.HaveStatusEffect(SEMan.s_statusEffectResting);
        }

        public static int GetEffectiveComfort(Player player)
        {
            if (player == null) return 0;
            // Negative comfort results are clamped to 0.
            return Mathf.Max(0, SE_Rested.CalculateComfortLevel(player));
        }

        public static bool CanAttuneMilestone(Player player, int milestone, out string reason)
        {
            if (player == null)
            {
                reason = "No active character.";
                return false;
            }

            // When the config entry is missing or turned off, attunement is always allowed and the
            // reason is empty.
            if (ModConfig.EnableHearthsideAttunement == null || !ModConfig.EnableHearthsideAttunement.Value)
            {
                reason = string.Empty;
                return true;
            }

            bool requireRested = ModConfig.RequireRestedStatus != null && ModConfig.RequireRestedStatus.Value;
            bool hasRestOrSleep = IsPlayerRestedOrResting(player);
            // A required comfort of 0 or less disables the comfort check for that milestone.
            int requiredComfort = Mathf.Max(0, ModConfig.GetRequiredComfort(milestone));
            int effectiveComfort = GetEffectiveComfort(player);

            // Rest status is checked only when RequireRestedStatus is on. Comfort is checked
            // independently. For example, with required 3, effective 2 and the rest check off, the
            // comfort-only message reports "current: Comfort 2".
            bool missingRestOrSleep = requireRested && !hasRestOrSleep;
            bool comfortTooLow = requiredComfort > 0 && effectiveComfort < requiredComfort;

            // Both failures are reported in a single message.
            if (missingRestOrSleep && comfortTooLow)
            {
                reason = $"Requires Rested & Comfort {requiredComfort}+ by a hearth (current: Comfort {effectiveComfort}).";
                return false;
            }

            if (missingRestOrSleep)
            {
                reason = requiredComfort > 0
                    ? $"Requires Rested (Comfort {requiredComfort}+) by a hearth to attune."
                    : "Requires Rested or Resting by a hearth to attune.";
                return false;
            }

            if (comfortTooLow)
            {
                reason = $"Requires Comfort {requiredComfort}+ by a hearth to attune (current: Comfort {effectiveComfort}).";
                return false;
            }

            reason = string.Empty;
            return true;
        }

        public static KeystoneDefinition GetSelectedKeystone(Player player, Skills.SkillType skillType, int milestone)
        {
            if (player == null || player.m_customData == null) return null;
            string key = GetKey(skillType, milestone);
            if (player.m_customData.TryGetValue(key, out string storedId))
            {
                // An empty stored id counts as no selection. Ids missing from the registry also
                // return null.
                if (!string.IsNullOrEmpty(storedId))
                    return KeystoneRegistry.GetById(storedId);
            }
            return null;
        }

        public static bool HasKeystone(Player player, string keystoneId)
        {
            if (player == null || player.m_customData == null) return false;
            // Scans every KS_ entry, so this returns true whatever the skill or milestone and
            // whether or not that milestone is still unlocked.
            foreach (var kvp in player.m_customData)
            {
                if (kvp.Key.StartsWith(CustomDataPrefix) && kvp.Value == keystoneId)
                    return true;
            }
            return false;
        }

        public static bool HasKeystone(Player player, Skills.SkillType skillType, int milestone, string keystoneId)
        {
            if (player == null || player.m_customData == null) return false;
            string key = GetKey(skillType, milestone);
            return player.m_customData.TryGetValue(key, out string storedId) && storedId == keystoneId;
        }

        public static bool SelectKeystone(Player player, Skills.SkillType skillType, int milestone, string keystoneId)
        {
            return SelectKeystone(player, skillType, milestone, keystoneId, out _);
        }

        public static bool SelectKeystone(Player player, Skills.SkillType skillType, int milestone, string keystoneId, out string failureReason)
        {
            if (player == null || player.m_customData == null)
            {
                failureReason = "No active character.";
                return false;
            }
            
            if (!IsMilestoneUnlocked(player, skillType, milestone))
            {
                failureReason = $"Requires Skill Level {milestone}.";
                return false;
            }

            // CanAttuneMilestone fills failureReason itself, so its text is returned unchanged.
            if (!CanAttuneMilestone(player, milestone, out failureReason))
                return false;
            
            var keystone = KeystoneRegistry.GetById(keystoneId);
            // Rejects unknown ids and ids that belong to another skill or milestone, so an entry
            // can only hold a keystone for its own slot.
            if (keystone == null || keystone.SkillType != skillType || keystone.MilestoneLevel != milestone)
            {
                failureReason = "Invalid keystone selection.";
                return false;
            }
            
            string key = GetKey(skillType, milestone);
            // Selecting the stored id again removes the entry and still counts as success.
            // Deselection is subject to the same unlock and attunement checks above.
            if (player.m_customData.TryGetValue(key, out string currentId) && currentId == keystoneId)
            {
                player.m_customData.Remove(key);
            }
            else
            {
                player.m_customData[key] = keystoneId;
            }

            failureReason = string.Empty;
            OnKeystonesChanged?.Invoke();
            return true;
        }

        public static System.Collections.Generic.List<KeystoneDefinition> GetActiveKeystones(Player player, Skills.SkillType skillType)
        {
            var active = new System.Collections.Generic.List<KeystoneDefinition>();
            if (player == null || player.m_customData == null) return active;

            // Results follow the order of KeystoneRegistry.Milestones. Stored choices for
            // milestones above the current level stay in custom data and reappear once the level
            // is regained.
            foreach (int milestone in KeystoneRegistry.Milestones)
            {
                if (IsMilestoneUnlocked(player, skillType, milestone))
                {
                    var selected = GetSelectedKeystone(player, skillType, milestone);
                    if (selected != null) active.Add(selected);
                }
            }
            return active;
        }
    }
}
