/*
 * Describes one selectable keystone tied to a skill, a milestone level and a slot, plus an
 * optional factory that builds its stat modifiers for a given player and owner. The two static
 * helpers build definitions whose factory turns a ModifierTier into a StatModifier. Flat uses the
 * constructor, More uses StatModifier.Multiplier, and Increased or any other tier uses
 * StatModifier.Increased. Icons are resolved through KeystoneIconManager and kept on the instance
 * once found.
 */
using System.Collections.Generic;
using UnityEngine;
using VikingLib.Combat;
using VikingLib.Stats;

namespace VikingSkills.Keystones
{
    public class KeystoneDefinition
    {
        public string Id { get; }
        public Skills.SkillType SkillType { get; }
        public int MilestoneLevel { get; }
        public int SlotIndex { get; }
        public string Name { get; }
        public string Description { get; }
        public string RuneSymbol { get; }
        /// <summary>
        /// Alias that always returns RuneSymbol, so the two can never differ.
        /// </summary>
        public string RuneGlyph => RuneSymbol;
        /// <summary>
        /// IconPrefab and IconName stay settable, but GetIcon stops reading them once it has cached
        /// a non-null sprite, so later changes do not affect that instance.
        /// </summary>
        public string IconPrefab { get; set; }
        public string IconName { get; set; }
        public bool IsSpecialMechanic { get; }
        public ModifierFactory Modifiers { get; }
        /// <summary>
        /// Per-instance cache. A null result is not remembered, so the manager lookup runs again on
        /// every call until it returns a sprite.
        /// </summary>
        private Sprite _cachedIcon;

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
            // A definition built without a modifier factory is always a special mechanic, even
            // when isSpecialMechanic is passed as false.
            IsSpecialMechanic = isSpecialMechanic || modifiers == null;
        }

        /// <summary>
        /// The player given on the first successful call fixes the icon, which matters only when
        /// the manager falls back to that player's skill icon.
        /// </summary>
        public Sprite GetIcon(Player player)
        {
            if (_cachedIcon != null)
            {
                return _cachedIcon;
            }

            _cachedIcon = KeystoneIconManager.GetIcon(this, player);
            return _cachedIcon;
        }
        public static KeystoneDefinition Stat(string id, Skills.SkillType skillType, int milestoneLevel, int slotIndex, 
            string name, string description, string runeSymbol, 
            CharacterStatType stat, float value, ModifierTier tier = ModifierTier.Increased)
        {
            // The factory captures stat, value, tier and the keystone name, which is passed as the
            // modifier's name argument along with the owner. Each call returns a new one-element
            // array.
            return new KeystoneDefinition(id, skillType, milestoneLevel, slotIndex, name, description, runeSymbol, new ModifierFactory((player, owner) =>
            {
                StatModifier mod = tier switch
                {
                    ModifierTier.Flat => new StatModifier(stat, ModifierTier.Flat, value, name, null, owner),
                    ModifierTier.Increased => StatModifier.Increased(stat, value, name, null, owner),
                    ModifierTier.More => StatModifier.Multiplier(stat, value, name, null, owner),
                    _ => StatModifier.Increased(stat, value, name, null, owner)
                };
                return new[] { mod };
            }));
        }

        public static KeystoneDefinition MultiStat(string id, Skills.SkillType skillType, int milestoneLevel, int slotIndex,
            string name, string description, string runeSymbol,
            params (CharacterStatType Stat, float Value, ModifierTier Tier)[] entries)
        {
            return new KeystoneDefinition(id, skillType, milestoneLevel, slotIndex, name, description, runeSymbol, new ModifierFactory((player, owner) =>
            {
                // The captured params array drives the loop, so passing no entries gives a factory
                // that returns an empty list. Modifiers keep the order of the entries.
                var mods = new List<StatModifier>(entries.Length);
                foreach (var e in entries)
                {
                    StatModifier m = e.Tier switch
                    {
                        ModifierTier.Flat => new StatModifier(e.Stat, ModifierTier.Flat, e.Value, name, null, owner),
                        ModifierTier.Increased => StatModifier.Increased(e.Stat, e.Value, name, null, owner),
                        ModifierTier.More => StatModifier.Multiplier(e.Stat, e.Value, name, null, owner),
                        _ => StatModifier.Increased(e.Stat, e.Value, name, null, owner)
                    };
                    mods.Add(m);
                }
                return mods;
            }));
        }
    }
}
