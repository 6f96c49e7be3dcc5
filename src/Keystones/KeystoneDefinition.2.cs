using System;
using System.Collections.Generic;
using UnityEngine;
using VikingLib.Combat;
using VikingLib.Stats;

namespace VikingSkills.Keystones
{
    /// <summary>Factory that builds modifiers for a player and their chosen keystone.</summary>
    public delegate IEnumerable<StatModifier> ModifierFactory(Player player, object owner);

    /// <summary>
    /// Static template defining a single keystone.
    /// </summary>
    public class KeystoneDefinition
    {
        public string Id { get; }
        public Skills.SkillType SkillType { get; }
        public int MilestoneLevel { get; }
        /// <summary>Which slot within the milestone this keystone occupies (0-based).</summary>
        public int SlotIndex { get; }
        public string Name { get; }
        public string Description { get; }
        /// <summary>Short rune symbol displayed on the UI badge.</summary>
        public string RuneSymbol { get; }
        /// <summary>Alias for RuneSymbol.</summary>
        public string RuneGlyph => RuneSymbol;

        /// <summary>Prefab name to borrow an icon from (fallback if no custom sprite).</summary>
        public string IconPrefab { get; set; }
        /// <summary>Custom sprite icon (loaded from resources when available).</summary>
        public string IconName { get; set; }
        private Sprite _cachedIcon;

        /// <summary>If true this keystone applies no stats (special mechanic).</summary>
        public bool IsSpecialMechanic { get; }

        /// <summary>Factory for building modifiers (null marks a special mechanic).</summary>
        public ModifierFactory Modifiers { get; }

        public KeystoneDefinition(
            string id,
            Skills.SkillType skillType,
            int milestoneLevel,
            int slotIndex,
            string name,
            string description,
            string runeSymbol,
            ModifierFactory modifiers = null,
            string iconPrefab = null,
            string iconName = null,
            bool isSpecialMechanic = false)
        {
            Id = id;
            SkillType = skillType;
            MilestoneLevel = milestoneLevel;
            SlotIndex = slotIndex;
            Name = name;
            Description = description;
            RuneSymbol = runeSymbol;
            Modifiers = modifiers;
            IconPrefab = iconPrefab;
            IconName = iconName;
            IsSpecialMechanic = isSpecialMechanic || modifiers == null;
        }

        /// <summary>
        /// Gets the icon for this keystone (lazy-loaded and cached).
        /// Tries custom sprite first, then item prefab, then placeholder, then skill icon as fallback.
        /// </summary>
        public Sprite GetIcon(Player player)
        {
            if (_cachedIcon != null)
                return _cachedIcon;

            _cachedIcon = KeystoneIconManager.GetIcon(this, player);
            return _cachedIcon;
        }

        // ── Builder helpers ─────────────────────────────────────

        /// <summary>
        /// Single-stat additive modifier.
        /// </summary>
        public static KeystoneDefinition Stat(
            string id,
            Skills.SkillType skillType,
            int milestoneLevel,
            int slotIndex,
            string name,
            string description,
            string runeSymbol,
            CharacterStatType stat,
            float value,
            ModifierTier tier = ModifierTier.Increased)
        {
            return new KeystoneDefinition(
                id, skillType, milestoneLevel, slotIndex,
                name, description, runeSymbol,
                modifiers: (p, owner) =>
                {
                    StatModifier mod = tier switch
                    {
                        ModifierTier.Base => new StatModifier(stat, ModifierTier.Base, value, sourceName: name, owner: owner),
                        ModifierTier.More => StatModifier.Multiplier(stat, value, sourceName: name, owner: owner),
                        _                 => StatModifier.Increased(stat, value, sourceName: name, owner: owner),
                    };
                    return new[] { mod };
                }
            );
        }

        /// <summary>
        /// Multi-stat modifier (multiple stats at once).
        /// </summary>
        public static KeystoneDefinition MultiStat(
            string id,
            Skills.SkillType skillType,
            int milestoneLevel,
            int slotIndex,
            string name,
            string description,
            string runeSymbol,
            params (CharacterStatType stat, float value, ModifierTier tier)[] entries)
        {
            return new KeystoneDefinition(
                id, skillType, milestoneLevel, slotIndex,
                name, description, runeSymbol,
                modifiers: (p, owner) =>
                {
                    var mods = new List<StatModifier>(entries.Length);
                    foreach (var (stat, value, tier) in entries)
                    {
                        StatModifier mod = tier switch
                        {
                            ModifierTier.Base => new StatModifier(stat, ModifierTier.Base, value, sourceName: name, owner: owner),
                            ModifierTier.More => StatModifier.Multiplier(stat, value, sourceName: name, owner: owner),
                            _                 => StatModifier.Increased(stat, value, sourceName: name, owner: owner),
                        };
                        mods.Add(mod);
                    }
                    return mods;
                }
            );
        }
    }
}
