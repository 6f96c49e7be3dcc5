using System;
using System.Collections.Generic;
using VikingSkills;

namespace VikingSkills.Keystones
{
    /// <summary>
    /// Manages keystone selections for players.
    /// Keystones are stored on player.m_customData with key format: "KS_[SkillType]_[Milestone]"
    /// </summary>
    public static class KeystoneManager
    {
        private const string CustomDataPrefix = "KS_";

        /// <summary>Event fired when a keystone selection changes.</summary>
        public static event Action OnKeystonesChanged;

        /// <summary>
        /// Gets the custom data key for a skill milestone.
        /// Format: "KS_[SkillType]_[Milestone]"
        /// </summary>
        public static string GetKey(Skills.SkillType skillType, int milestone)
        {
            return $"{CustomDataPrefix}{(int)skillType}_{milestone}";
        }

        /// <summary>
        /// Check if a milestone is unlocked for a player.
        /// </summary>
        public static bool IsMilestoneUnlocked(Player player, Skills.SkillType skillType, int milestone)
        {
            if (player == null || player.GetSkills() == null)
                return false;
            return player.GetSkills().GetSkillLevel(skillType) >= milestone;
        }

        /// <summary>
        /// Get the keystone selected by a player for a specific milestone.
        /// </summary>
        public static KeystoneDefinition GetSelectedKeystone(Player player, Skills.SkillType skillType, int milestone)
        {
            if (player == null || player.m_customData == null)
                return null;

            string key = GetKey(skillType, milestone);
            if (player.m_customData.TryGetValue(key, out var keystoneId) && !string.IsNullOrEmpty(keystoneId))
            {
                return KeystoneRegistry.GetById(keystoneId);
            }
            return null;
        }

        /// <summary>
        /// Check if player has selected a specific keystone.
        /// </summary>
        public static bool HasKeystone(Player player, string keystoneId)
        {
            if (player == null || player.m_customData == null)
                return false;
            foreach (var kvp in player.m_customData)
            {
                if (kvp.Key.StartsWith(CustomDataPrefix) && kvp.Value == keystoneId)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Check if a player has a specific keystone at a given milestone.
        /// </summary>
        public static bool HasKeystone(Player player, Skills.SkillType skillType, int milestone, string keystoneId)
        {
            if (player == null || player.m_customData == null)
                return false;

            string key = GetKey(skillType, milestone);
            return player.m_customData.TryGetValue(key, out var id) && id == keystoneId;
        }

        /// <summary>
        /// Select a keystone for a player.
        /// </summary>
        public static bool SelectKeystone(Player player, Skills.SkillType skillType, int milestone, string keystoneId)
        {
            if (player == null || player.m_customData == null)
                return false;

            if (!IsMilestoneUnlocked(player, skillType, milestone))
                return false;

            var keystone = KeystoneRegistry.GetById(keystoneId);
            if (keystone == null)
                return false;

            if (keystone.SkillType != skillType || keystone.MilestoneLevel != milestone)
                return false;

            string key = GetKey(skillType, milestone);

            if (player.m_customData.TryGetValue(key, out var currentId) && currentId == keystoneId)
            {
                player.m_customData.Remove(key);
            }
            else
            {
                player.m_customData[key] = keystoneId;
            }

            OnKeystonesChanged?.Invoke();
            return true;
        }

        /// <summary>
        /// Get all active keystones for a player (for a specific skill across all milestones).
        /// </summary>
        public static List<KeystoneDefinition> GetActiveKeystones(Player player, Skills.SkillType skillType)
        {
            var result = new List<KeystoneDefinition>();
            if (player == null || player.m_customData == null)
                return result;

            foreach (int milestone in KeystoneRegistry.Milestones)
            {
                if (IsMilestoneUnlocked(player, skillType, milestone))
                {
                    var selected = GetSelectedKeystone(player, skillType, milestone);
                    if (selected != null)
                        result.Add(selected);
                }
            }
            return result;
        }
    }
}
