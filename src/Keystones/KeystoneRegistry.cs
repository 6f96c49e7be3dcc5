/*
 * Builds a fixed, in-memory catalog of keystone definitions and answers lookups either by skill
 * and milestone level or by id. Each definition is tied to one skill, one level and one of two
 * slots. The static constructor runs RegisterAll once. That calls the five group methods, and each
 * group method hands finished definitions to Register, which files them into two shared
 * dictionaries: a flat one keyed by id and a nested one keyed by skill, then level. After type
 * initialization the dictionaries are only read. GetKeystonesForMilestone returns the stored list
 * for a skill and level, or builds two generic definitions when that pair was never registered;
 * GetById reads only the flat dictionary, so those generated entries are never found by id.
 */
using System;
using System.Collections.Generic;
using static Skills;
using VikingLib.Combat;
using VikingLib.Stats;

namespace VikingSkills.Keystones
{
    /// <summary>
    /// Holds no instance state: every member is static. Register and all the group methods are
    /// private and are reached only from the static constructor, so the catalog's contents are
    /// settled before any public member returns.
    /// </summary>
    public static class KeystoneRegistry
    {
        /// <summary>
        /// The five levels at which keystones unlock, in steps of 20. Every skill registered below
        /// uses exactly these five levels with two definitions each, so for those skills any of
        /// these values hits a stored list. Neither lookup method consults this array: a level
        /// outside it, such as 50, is not rejected but falls through to the generated fallback.
        /// </summary>
        public static readonly int[] Milestones = new int[] { 20, 40, 60, 80, 100 };

        /// <summary>
        /// Flat index from id string to definition, read only by GetById. Keys use the default
        /// string comparer, which is ordinal and case-sensitive, so "Sword_20_eff" would not find
        /// "sword_20_eff".
        /// </summary>
        private static readonly Dictionary<string, KeystoneDefinition> _byId = new Dictionary<string, KeystoneDefinition>();
        /// <summary>
        /// Two-level index: skill type, then milestone level, then that pair's definitions in
        /// registration order. Register creates both inner levels on demand, so a skill or level
        /// that never received a definition has no key at all rather than an empty entry. Every
        /// definition placed here is also placed in _byId.
        /// </summary>
        private static readonly Dictionary<SkillType, Dictionary<int, List<KeystoneDefinition>>> _bySkill = new Dictionary<SkillType, Dictionary<int, List<KeystoneDefinition>>>();

        /// <summary>
        /// Runs once, before any static member is first used. Field initializers run before this
        /// body, so both dictionaries and Milestones already exist when RegisterAll starts filling
        /// them. If a Register call throws here, the runtime wraps the error in a
        /// TypeInitializationException and every later use of the type throws again for the rest of
        /// the process.
        /// </summary>
        static KeystoneRegistry()
        {
            RegisterAll();
        }

        /// <summary>
        /// Needs both lookups to succeed: a known skill at an unregistered level, such as Swords at
        /// 50, misses on the inner dictionary and still goes to the fallback, as does an unknown
        /// skill at any level. In the registered case the stored list itself is returned, typed as
        /// read-only, so callers receive the same instance on every call; the fallback case builds
        /// a new list each time.
        /// </summary>
        public static IReadOnlyList<KeystoneDefinition> GetKeystonesForMilestone(SkillType skillType, int milestone)
        {
            if (_bySkill.TryGetValue(skillType, out var milestones) && milestones.TryGetValue(milestone, out var defs))
                return defs;
            // Fallback definitions are never passed to Register. They appear in neither
            // dictionary, and repeated calls for the same pair return new objects with the same
            // content.
            return GenerateFallbackKeystones(skillType, milestone);
        }

        /// <summary>
        /// Looks up a definition by its exact id. An unknown id leaves def at the default for
        /// KeystoneDefinition, and that default is returned as is; a null id makes the dictionary
        /// throw ArgumentNullException. Ids made by the fallback, such as swords_50_a, are never
        /// found here.
        /// </summary>
        public static KeystoneDefinition GetById(string id)
        {
            // The boolean from TryGetValue is discarded; the out variable alone carries the result
            // back.
            _byId.TryGetValue(id, out var def);
            return def;
        }

        /// <summary>
        /// Files one definition into both indexes. The id index uses assignment, so a second
        /// definition with the same id replaces the first there, while the skill index always
        /// appends and keeps both copies in the level list. Example: on an empty registry,
        /// sword_20_eff creates the Swords map and its level-20 list with one entry; the following
        /// sword_20_melee finds both and appends, giving [sword_20_eff, sword_20_melee].
        /// </summary>
        private static void Register(KeystoneDefinition def)
        {
            _byId[def.Id] = def;

            // The first definition for a skill creates its level map; every later one for that
            // skill reuses it.
            if (!_bySkill.TryGetValue(def.SkillType, out var milestones))
            {
                milestones = new Dictionary<int, List<KeystoneDefinition>>();
                _bySkill[def.SkillType] = milestones;
            }

            // The same on-demand creation one level down, keyed by the definition's own
            // MilestoneLevel and not checked against Milestones, so any integer level is accepted.
            if (!milestones.TryGetValue(def.MilestoneLevel, out var list))
            {
                list = new List<KeystoneDefinition>();
                milestones[def.MilestoneLevel] = list;
            }

            // Appending keeps call order. Every pair below registers slot 0 before slot 1, so each
            // stored list holds the slot-0 entry at index 0 and the slot-1 entry at index 1.
            list.Add(def);
        }

        /// <summary>
        /// Calls the five group methods in sequence. No skill is registered by more than one group,
        /// so the order does not change any list in _bySkill; it could only decide which entry wins
        /// in _byId if two groups ever used the same id.
        /// </summary>
        private static void RegisterAll()
        {
            RegisterWeapons();
            RegisterDefense();
            RegisterMagic();
            RegisterMobility();
            RegisterResources();
        }

        /// <summary>
        /// Registers ten definitions for each weapon skill, Swords through Crossbows. Every call
        /// passes the id, skill, level, slot (0 or 1), display name, description text and a
        /// one-glyph string. After that it passes one of three things: a single stat and value
        /// through Stat, one or more (stat, value, tier) triples through MultiStat, or nothing more
        /// through the plain constructor. The description is a separate literal, so changing a
        /// numeric value leaves the displayed text as it was.
        /// </summary>
        private static void RegisterWeapons()
        {
            // Swords (1)
            Register(KeystoneDefinition.Stat("sword_20_eff", SkillType.Swords, 20, 0, "Fluid Form", "Reduces sword attack stamina drain by 10%.", "ᚠ", CharacterStatType.SwordsStaminaUseBonus, 0.1f));
            // Ids follow skill_level_suffix, with the level in the id equal to the level argument.
            // The glyph strings run through the same fixed sequence of ten, ordered by level and
            // then slot, in every skill in this registry.
            Register(KeystoneDefinition.Stat("sword_20_melee", SkillType.Swords, 20, 1, "Honored Blade", "Increases all melee weapon damage by 4%.", "ᚢ", CharacterStatType.MeleeDamageMultiplier, 0.04f));
            Register(KeystoneDefinition.Stat("sword_40_speed", SkillType.Swords, 40, 0, "Blade Tempo", "Increases sword attack speed by 8%.", "ᚦ", CharacterStatType.MeleeAttackSpeed, 0.08f));
            // Built with the plain constructor: no stat, value or tier is passed, so only the
            // identifying and display fields are recorded for this definition.
            Register(new KeystoneDefinition("sword_40_bleed", SkillType.Swords, 40, 1, "Severing Gash", "Critical hits with swords inflict bleeding wounds over 10s.", "ᚨ"));
            // Stat calls that leave out the tier argument get whatever Stat uses when none is
            // given. A tier appears only where a call passes one, such as ModifierTier.Flat for
            // absolute amounts.
            Register(KeystoneDefinition.Stat("sword_60_dmg", SkillType.Swords, 60, 0, "Swordmaster", "Increases sword damage by 10%.", "ᚱ", CharacterStatType.SwordsDamageBonus, 0.1f));
            Register(KeystoneDefinition.Stat("sword_60_finisher", SkillType.Swords, 60, 1, "Flurry Finisher", "Increases 3rd combo attack damage by 12%.", "ᚲ", CharacterStatType.ThirdComboDamageBonus, 0.12f));
            // MultiStat takes its triples as trailing tuple arguments. Each triple carries its own
            // tier; here both are Tier1, with 0.08 and 0.06 matching the 8% and 6% in the text.
            Register(KeystoneDefinition.MultiStat("sword_80_master", SkillType.Swords, 80, 0, "Dancing Steel", "Increases sword damage by 8% and stamina efficiency by 6%.", "ᚷ",
                (CharacterStatType.SwordsDamageBonus, 0.08f, ModifierTier.Tier1),
                (CharacterStatType.SwordsStaminaUseBonus, 0.06f, ModifierTier.Tier1)));
            Register(KeystoneDefinition.MultiStat("sword_80_crit", SkillType.Swords, 80, 1, "Keen Slicer", "Increases critical strike chance by 6% and critical damage by 10%.", "ᚹ",
                (CharacterStatType.CriticalStrikeChance, 0.06f, ModifierTier.Tier1),
                (CharacterStatType.CriticalStrikeDamage, 0.1f, ModifierTier.Tier1)));
            // The same stat can recur across levels of one skill. SwordsDamageBonus appears at 60
            // (0.1), 80 (0.08) and 100 (0.1), each as a separate definition under its own id.
            Register(KeystoneDefinition.MultiStat("sword_100_apex", SkillType.Swords, 100, 0, "Tyr's Vanguard", "Increases sword damage by 10% and attack speed by 8%.", "ᚺ",
                (CharacterStatType.SwordsDamageBonus, 0.1f, ModifierTier.Tier1),
                (CharacterStatType.MeleeAttackSpeed, 0.08f, ModifierTier.Tier1)));
            Register(KeystoneDefinition.MultiStat("sword_100_lethal", SkillType.Swords, 100, 1, "Lethal Precision", "Increases critical strike chance by 8% and critical damage by 15%.", "ᚾ",
                (CharacterStatType.CriticalStrikeChance, 0.08f, ModifierTier.Tier1),
                (CharacterStatType.CriticalStrikeDamage, 0.15f, ModifierTier.Tier1)));

            // Axes (7)
            Register(KeystoneDefinition.Stat("axe_20_eff", SkillType.Axes, 20, 0, "Woodman's Grip", "Reduces axe stamina drain by 10%.", "ᚠ", CharacterStatType.AxeStaminaUseBonus, 0.1f));
            // Percentage effects are written as fractions, so the 6% in the text is 0.06f. The
            // text and the value have to be kept in step by hand.
            Register(KeystoneDefinition.Stat("axe_20_cleave", SkillType.Axes, 20, 1, "Wide Edge", "Reduces multi-target cleave damage penalty by 6%.", "ᚢ", CharacterStatType.AxeMultiTargetDamageMultiplier, 0.06f));
            Register(KeystoneDefinition.Stat("axe_40_dmg", SkillType.Axes, 40, 0, "Heavy Hew", "Increases axe damage by 10%.", "ᚦ", CharacterStatType.AxesDamageBonus, 0.1f));
            Register(KeystoneDefinition.MultiStat("axe_40_stagger", SkillType.Axes, 40, 1, "Rupturing Impact", "Increases stagger damage by 12% and knockback by 5%.", "ᚨ",
                (CharacterStatType.StaggerDamage, 0.12f, ModifierTier.Tier1),
                (CharacterStatType.KnockBackBonus, 0.05f, ModifierTier.Tier1)));
            Register(KeystoneDefinition.MultiStat("axe_60_cleave", SkillType.Axes, 60, 0, "Sweeping Cleave", "Increases axe damage by 8% and cleave efficiency by 8%.", "ᚱ",
                (CharacterStatType.AxesDamageBonus, 0.08f, ModifierTier.Tier1),
                (CharacterStatType.AxeMultiTargetDamageMultiplier, 0.08f, ModifierTier.Tier1)));
            // Flat tier with 5f: the amount is a plain number of health points, not a fraction,
            // matching the +5 in the text.
            Register(KeystoneDefinition.Stat("axe_60_kill", SkillType.Axes, 60, 1, "Blood Offering", "Restores +5 Health on killing any enemy.", "ᚲ", CharacterStatType.HealthOnKill, 5f, ModifierTier.Flat));
            Register(KeystoneDefinition.MultiStat("axe_80_chop", SkillType.Axes, 80, 0, "Timber Splitter", "Increases tree chop damage by 15% and wood yield by 10%.", "ᚷ",
                (CharacterStatType.ResourceAxeTreeBonus, 0.15f, ModifierTier.Tier1),
                (CharacterStatType.AxeDropMultiplier, 0.1f, ModifierTier.Tier1)));
            // AxeMultiTargetDamageMultiplier appears for Axes at levels 20 (0.06), 60 (0.08,
            // inside a MultiStat) and 80 (0.1), each a distinct definition.
            Register(KeystoneDefinition.Stat("axe_80_cleave", SkillType.Axes, 80, 1, "Scythe of War", "Reduces multi-target cleave damage penalty by 10%.", "ᚹ", CharacterStatType.AxeMultiTargetDamageMultiplier, 0.1f));
            // MeleeAttackSpeed is the attack-speed stat for entries in Swords, Axes, Polearms,
            // Spears, Knives, Unarmed and Crossbows; only the value and the owning skill differ
            // between them.
            Register(KeystoneDefinition.Stat("axe_100_fury", SkillType.Axes, 100, 0, "Berserker's Pace", "Increases axe attack speed by 15%.", "ᚺ", CharacterStatType.MeleeAttackSpeed, 0.15f));
            Register(KeystoneDefinition.Stat("axe_100_crit", SkillType.Axes, 100, 1, "Yggdrasil's Ruin", "Increases critical strike damage multiplier by 15%.", "ᚾ", CharacterStatType.CriticalStrikeDamage, 0.15f));

            // Clubs (3)
            Register(KeystoneDefinition.Stat("club_20_eff", SkillType.Clubs, 20, 0, "Dense Grip", "Reduces club stamina drain by 10%.", "ᚠ", CharacterStatType.ClubStaminaUseBonus, 0.1f));
            // StaggerDamage is shared by Axes, Clubs, Unarmed and Jump entries, at values from
            // 0.06 to 0.12.
            Register(KeystoneDefinition.Stat("club_20_stagger", SkillType.Clubs, 20, 1, "Concussive Force", "Increases stagger damage by 10%.", "ᚢ", CharacterStatType.StaggerDamage, 0.1f));
            Register(KeystoneDefinition.Stat("club_40_staggered", SkillType.Clubs, 40, 0, "Skullsplitter", "Increases damage against staggered targets by 12%.", "ᚦ", CharacterStatType.StaggeredDamageBonus, 0.12f));
            Register(new KeystoneDefinition("club_40_sunder", SkillType.Clubs, 40, 1, "Concussive Sunder", "Staggering an enemy increases all physical damage they take by 10% for 6s.", "ᚨ"));
            // Flat 12f is an absolute stamina amount. club_100_stagger below gives the same stat
            // another Flat 15f in a separate definition.
            Register(KeystoneDefinition.Stat("club_60_stam", SkillType.Clubs, 60, 0, "Thunderous Poise", "Restores +12 stamina whenever you break an enemy's guard.", "ᚱ", CharacterStatType.StaminaOnParryBreak, 12f, ModifierTier.Flat));
            Register(KeystoneDefinition.Stat("club_60_twohand", SkillType.Clubs, 60, 1, "Two-Handed Might", "Increases damage with two-handed weapons by 8%.", "ᚲ", CharacterStatType.TwoHandedDamageMultiplier, 0.08f));
            Register(KeystoneDefinition.MultiStat("club_80_dmg", SkillType.Clubs, 80, 0, "Heavy Iron", "Increases club damage by 8% and stagger damage by 6%.", "ᚷ",
                (CharacterStatType.ClubsDamageBonus, 0.08f, ModifierTier.Tier1),
                (CharacterStatType.StaggerDamage, 0.06f, ModifierTier.Tier1)));
            Register(KeystoneDefinition.Stat("club_80_blunt", SkillType.Clubs, 80, 1, "Crushing Force", "Increases all blunt damage by 6%.", "ᚹ", CharacterStatType.BluntDamageMultiplier, 0.06f));
            // One MultiStat can mix tiers: the first triple is Flat (15 points) and the second is
            // Tier1 (0.1 as a fraction).
            Register(KeystoneDefinition.MultiStat("club_100_stagger", SkillType.Clubs, 100, 0, "Thor's Impact", "Restores +15 stamina on stagger and increases stagger damage by 10%.", "ᚺ",
                (CharacterStatType.StaminaOnParryBreak, 15f, ModifierTier.Flat),
                (CharacterStatType.StaggerDamage, 0.1f, ModifierTier.Tier1)));
            Register(KeystoneDefinition.Stat("club_100_secondary", SkillType.Clubs, 100, 1, "Titan's Maul", "Increases secondary special attack damage by 12%.", "ᚾ", CharacterStatType.SecondaryDamageBonus, 0.12f));

            // Polearms (4)
            Register(KeystoneDefinition.Stat("polearm_20_eff", SkillType.Polearms, 20, 0, "Sweeping Form", "Reduces polearm stamina drain by 10%.", "ᚠ", CharacterStatType.PolearmStaminaUseBonus, 0.1f));
            // Reach uses MeleeRangeMultiplier at 0.04f, again writing the 4% from the text as a
            // fraction.
            Register(KeystoneDefinition.Stat("polearm_20_reach", SkillType.Polearms, 20, 1, "Long Reach", "Increases melee attack reach by 4%.", "ᚢ", CharacterStatType.MeleeRangeMultiplier, 0.04f));
            Register(KeystoneDefinition.Stat("polearm_40_pierce", SkillType.Polearms, 40, 0, "Spearhead Point", "Increases piercing damage by 8%.", "ᚦ", CharacterStatType.PierceDamageMultiplier, 0.08f));
            Register(KeystoneDefinition.Stat("polearm_40_finisher", SkillType.Polearms, 40, 1, "Thrust Finisher", "Increases 3rd combo attack damage by 12%.", "ᚨ", CharacterStatType.ThirdComboDamageBonus, 0.12f));
            Register(KeystoneDefinition.Stat("polearm_60_speed", SkillType.Polearms, 60, 0, "Whirlwind Cadence", "Increases polearm attack speed by 8%.", "ᚱ", CharacterStatType.MeleeAttackSpeed, 0.08f));
            Register(KeystoneDefinition.Stat("polearm_60_air", SkillType.Polearms, 60, 1, "Skyfall Thrust", "Increases damage against airborne and flying enemies by 12%.", "ᚲ", CharacterStatType.AirborneDamageBonus, 0.12f));
            // The value is positive although the text describes a reduction. Most entries that
            // describe a reduction follow this form; the Tier2 entries in RegisterMagic and
            // RegisterMobility and the StaminaRegenDelay entry are written differently.
            Register(KeystoneDefinition.Stat("polearm_80_spin", SkillType.Polearms, 80, 0, "Whirlwind Master", "Reduces stamina cost of the 360-degree secondary spin by 15%.", "ᚷ", CharacterStatType.SecondaryStaminaCostMultiplier, 0.15f));
            Register(KeystoneDefinition.Stat("polearm_80_dmg", SkillType.Polearms, 80, 1, "Phalanx Dominance", "Increases polearm damage by 8%.", "ᚹ", CharacterStatType.PolearmsDamageBonus, 0.08f));
            // Three triples, one per stat, all Tier1 at 0.06, showing that MultiStat is not
            // limited to two.
            Register(KeystoneDefinition.MultiStat("polearm_100_gungnir", SkillType.Polearms, 100, 0, "Gungnir's Sweep", "Increases polearm damage by 6%, attack speed by 6%, and stamina efficiency by 6%.", "ᚺ",
                (CharacterStatType.PolearmsDamageBonus, 0.06f, ModifierTier.Tier1),
                (CharacterStatType.MeleeAttackSpeed, 0.06f, ModifierTier.Tier1),
                (CharacterStatType.PolearmStaminaUseBonus, 0.06f, ModifierTier.Tier1)));
            Register(KeystoneDefinition.MultiStat("polearm_100_crit", SkillType.Polearms, 100, 1, "Valkyrie Impaler", "Increases critical strike chance by 6% and critical damage by 10%.", "ᚾ",
                (CharacterStatType.CriticalStrikeChance, 0.06f, ModifierTier.Tier1),
                (CharacterStatType.CriticalStrikeDamage, 0.1f, ModifierTier.Tier1)));

            // Spears (5)
            Register(KeystoneDefinition.Stat("spear_20_eff", SkillType.Spears, 20, 0, "Light Haft", "Reduces spear stamina drain by 10%.", "ᚠ", CharacterStatType.SpearStaminaUseBonus, 0.1f));
            Register(KeystoneDefinition.Stat("spear_20_pierce", SkillType.Spears, 20, 1, "Barbed Tip", "Increases piercing damage by 6%.", "ᚢ", CharacterStatType.PierceDamageMultiplier, 0.06f));
            Register(KeystoneDefinition.Stat("spear_40_speed", SkillType.Spears, 40, 0, "Rapid Thrust", "Increases spear attack speed by 8%.", "ᚦ", CharacterStatType.MeleeAttackSpeed, 0.08f));
            Register(KeystoneDefinition.Stat("spear_40_ranged", SkillType.Spears, 40, 1, "Javelin Force", "Increases ranged projectile damage by 6%.", "ᚨ", CharacterStatType.RangedDamageMultiplier, 0.06f));
            // Two movement stats at 0.08 each. dodge_40_speed registers the same pair of stats
            // with the same values under Dodge.
            Register(KeystoneDefinition.MultiStat("spear_60_swift", SkillType.Spears, 60, 0, "Skirmisher", "Increases jog and sprint speed by 8% while wielding a spear.", "ᚱ",
                (CharacterStatType.JogSpeed, 0.08f, ModifierTier.Tier1),
                (CharacterStatType.RunSpeed, 0.08f, ModifierTier.Tier1)));
            // HighHealthEnemyDamage at 0.12; knife_100_assassin reuses this stat at 0.1 inside a
            // MultiStat.
            Register(KeystoneDefinition.Stat("spear_60_first", SkillType.Spears, 60, 1, "Viper Strike", "Increases damage by 12% against enemies above 90% health.", "ᚲ", CharacterStatType.HighHealthEnemyDamage, 0.12f));
            Register(KeystoneDefinition.MultiStat("spear_80_throw", SkillType.Spears, 80, 0, "Harpooner", "Increases thrown spear secondary damage by 10% and reduces throw stamina by 15%.", "ᚷ",
                (CharacterStatType.SecondaryDamageBonus, 0.1f, ModifierTier.Tier1),
                (CharacterStatType.SecondaryStaminaCostMultiplier, 0.15f, ModifierTier.Tier1)));
            Register(KeystoneDefinition.Stat("spear_80_melee", SkillType.Spears, 80, 1, "Martial Prowess", "Increases all melee damage by 6%.", "ᚹ", CharacterStatType.MeleeDamageMultiplier, 0.06f));
            Register(KeystoneDefinition.MultiStat("spear_100_harpoon", SkillType.Spears, 100, 0, "Odin's Harpoon", "Increases spear damage by 10% and spear stamina efficiency by 15%.", "ᚺ",
                (CharacterStatType.SpearsDamageBonus, 0.1f, ModifierTier.Tier1),
                (CharacterStatType.SpearStaminaUseBonus, 0.15f, ModifierTier.Tier1)));
            // Same stat and value as sword_40_speed (MeleeAttackSpeed, 0.08). Equal effects under
            // different ids stay separate, because the registry never merges definitions.
            Register(KeystoneDefinition.Stat("spear_100_speed", SkillType.Spears, 100, 1, "Lightning Flurry", "Increases attack speed across all weapons by 8%.", "ᚾ", CharacterStatType.MeleeAttackSpeed, 0.08f));
            
            // Knives (2)
            Register(KeystoneDefinition.Stat("knife_20_eff", SkillType.Knives, 20, 0, "Silent Grip", "Reduces knife stamina drain by 12%.", "ᚠ", CharacterStatType.KnifeStaminaUseBonus, 0.12f));
            Register(KeystoneDefinition.Stat("knife_20_sneak", SkillType.Knives, 20, 1, "Backstab Stalker", "Increases sneak ambush damage by 10%.", "ᚢ", CharacterStatType.SneakDamageBonus, 0.1f));
            // A single definition can combine a movement stat (CrouchSpeedModifier, 0.15) with a
            // damage stat (KnivesDamageBonus, 0.04); each triple is independent.
            Register(KeystoneDefinition.MultiStat("knife_40_crouch", SkillType.Knives, 40, 0, "Prowler's Stride", "Increases crouch movement speed by 15% and knife damage by 4%.", "ᚦ",
                (CharacterStatType.CrouchSpeedModifier, 0.15f, ModifierTier.Tier1),
                (CharacterStatType.KnivesDamageBonus, 0.04f, ModifierTier.Tier1)));
            Register(KeystoneDefinition.Stat("knife_40_crit", SkillType.Knives, 40, 1, "Throat Slicer", "Increases critical strike chance by 6%.", "ᚨ", CharacterStatType.CriticalStrikeChance, 0.06f));
            Register(KeystoneDefinition.MultiStat("knife_60_tempo", SkillType.Knives, 60, 0, "Flashing Daggers", "Increases attack speed by 6% and melee damage by 4%.", "ᚱ",
                (CharacterStatType.MeleeAttackSpeed, 0.06f, ModifierTier.Tier1),
                (CharacterStatType.MeleeDamageMultiplier, 0.04f, ModifierTier.Tier1)));
            // Three Tier1 triples at 0.05 each: ConcealRating, JogSpeed and RunSpeed.
            Register(KeystoneDefinition.MultiStat("knife_60_mobility", SkillType.Knives, 60, 1, "Shadow Step", "Increases concealment, jog speed, and run speed by 5%.", "ᚲ",
                (CharacterStatType.ConcealRating, 0.05f, ModifierTier.Tier1),
                (CharacterStatType.JogSpeed, 0.05f, ModifierTier.Tier1),
                (CharacterStatType.RunSpeed, 0.05f, ModifierTier.Tier1)));
            Register(KeystoneDefinition.Stat("knife_80_bleed", SkillType.Knives, 80, 0, "Arterial Slice", "Increases slash bleed damage by 12%.", "ᚷ", CharacterStatType.SlashBleedMultiplier, 0.12f));
            Register(KeystoneDefinition.Stat("knife_80_ambush", SkillType.Knives, 80, 1, "Predator's Eye", "Increases sneak ambush damage by 12%.", "ᚹ", CharacterStatType.SneakDamageBonus, 0.12f));
            // Plain constructor: the Flurry figures in the text (+15%, +10%, 8s) exist here only
            // as description; no stat carries them.
            Register(new KeystoneDefinition("knife_100_flurry", SkillType.Knives, 100, 0, "Blood Flurry", "Slaying an enemy grants Flurry (+15% attack speed, +10% move speed for 8s).", "ᚺ"));
            Register(KeystoneDefinition.MultiStat("knife_100_assassin", SkillType.Knives, 100, 1, "Master Assassin", "Increases sneak attack damage by 15% and first-strike damage by 10%.", "ᚾ",
                (CharacterStatType.SneakDamageBonus, 0.15f, ModifierTier.Tier1),
                (CharacterStatType.HighHealthEnemyDamage, 0.1f, ModifierTier.Tier1)));

            // Unarmed (11)
            Register(KeystoneDefinition.Stat("unarmed_20_eff", SkillType.Unarmed, 20, 0, "Iron Knuckles", "Reduces unarmed stamina drain by 12%.", "ᚠ", CharacterStatType.HandToHandStaminaUseBonus, 0.12f));
            Register(KeystoneDefinition.Stat("unarmed_20_stagger", SkillType.Unarmed, 20, 1, "Haymaker", "Increases stagger damage by 10%.", "ᚢ", CharacterStatType.StaggerDamage, 0.1f));
            Register(KeystoneDefinition.Stat("unarmed_40_speed", SkillType.Unarmed, 40, 0, "Feral Claws", "Increases unarmed attack speed by 10%.", "ᚦ", CharacterStatType.MeleeAttackSpeed, 0.1f));
            Register(KeystoneDefinition.Stat("unarmed_40_kick", SkillType.Unarmed, 40, 1, "Brutal Kick", "Increases secondary kick damage by 15%.", "ᚨ", CharacterStatType.SecondaryDamageBonus, 0.15f));
            // Flat 8f health, the same stat axe_60_kill sets to a Flat 5f.
            Register(KeystoneDefinition.Stat("unarmed_60_life", SkillType.Unarmed, 60, 0, "Brawler's Feast", "Restores +8 Health on barehanded or claw kills.", "ᚱ", CharacterStatType.HealthOnKill, 8f, ModifierTier.Flat));
            Register(KeystoneDefinition.Stat("unarmed_60_stam", SkillType.Unarmed, 60, 1, "Second Wind", "Increases stamina regeneration rate by 6%.", "ᚲ", CharacterStatType.StaminaRegen, 0.06f));
            Register(KeystoneDefinition.Stat("unarmed_80_stagger", SkillType.Unarmed, 80, 0, "Poise Shatter", "Increases stagger damage by 12%.", "ᚷ", CharacterStatType.StaggerDamage, 0.12f));
            Register(KeystoneDefinition.Stat("unarmed_80_dmg", SkillType.Unarmed, 80, 1, "Feral Might", "Increases unarmed damage by 8%.", "ᚹ", CharacterStatType.UnarmedDamageBonus, 0.08f));
            Register(KeystoneDefinition.MultiStat("unarmed_100_fenrir", SkillType.Unarmed, 100, 0, "Fenrir's Bound", "Increases dodge stamina efficiency by 15% and unarmed damage by 10%.", "ᚺ",
                (CharacterStatType.DodgeStaminaReduction, 0.15f, ModifierTier.Tier1),
                (CharacterStatType.UnarmedDamageBonus, 0.1f, ModifierTier.Tier1)));
            // Plain-constructor entry in slot 1. Either slot at a level may be either kind of
            // definition.
            Register(new KeystoneDefinition("unarmed_100_adren", SkillType.Unarmed, 100, 1, "Adrenaline Surge", "Taking damage grants Adrenaline Surge (+15% melee damage, +25% stamina regen for 5s).", "ᚾ"));
        
            // Bows (8)
            Register(KeystoneDefinition.Stat("bow_20_draw", SkillType.Bows, 20, 0, "Snap String", "Increases bow draw speed by 15%.", "ᚠ", CharacterStatType.DrawSpeed, 0.15f));
            // BowMaxPullStaminaUseMultiplier appears at 20 (0.15) and 80 (0.3); the 30% in
            // bow_80_stamina's text is 0.3f.
            Register(KeystoneDefinition.Stat("bow_20_hold", SkillType.Bows, 20, 1, "Hunter's Stance", "Reduces bow draw hold stamina drain by 15%.", "ᚢ", CharacterStatType.BowMaxPullStaminaUseMultiplier, 0.15f));
            Register(KeystoneDefinition.Stat("bow_40_dmg", SkillType.Bows, 40, 0, "Barbed Flight", "Increases bow damage by 10%.", "ᚦ", CharacterStatType.BowDamageMultiplier, 0.1f));
            // 0.25f is the 25% in the text; the parenthesised detail is description only.
            Register(KeystoneDefinition.Stat("bow_40_prec", SkillType.Bows, 40, 1, "Eagle Eye", "Increases arrow precision by 25% (tighter spread and flatter trajectory).", "ᚨ", CharacterStatType.Precision, 0.25f));
            // Repeats bow_20_draw's stat and value (DrawSpeed, 0.15) under a different id, level
            // and name.
            Register(KeystoneDefinition.Stat("bow_60_draw", SkillType.Bows, 60, 0, "Rapid Quiver", "Increases bow draw speed by 15%.", "ᚱ", CharacterStatType.DrawSpeed, 0.15f));
            Register(KeystoneDefinition.Stat("bow_60_sneak", SkillType.Bows, 60, 1, "Silent Marksman", "Increases sneak ambush damage with bows by 15%.", "ᚲ", CharacterStatType.SneakDamageBonus, 0.15f));
            Register(KeystoneDefinition.Stat("bow_80_stamina", SkillType.Bows, 80, 0, "Iron Arm", "Reduces aiming hold stamina drain by 30%.", "ᚷ", CharacterStatType.BowMaxPullStaminaUseMultiplier, 0.3f));
            Register(KeystoneDefinition.Stat("bow_80_dmg", SkillType.Bows, 80, 1, "Heavy Arrows", "Increases bow damage by 8%.", "ᚹ", CharacterStatType.BowDamageMultiplier, 0.08f));
            Register(KeystoneDefinition.MultiStat("bow_100_sniper", SkillType.Bows, 100, 0, "Ullr's Precision", "Increases bow damage by 12% and draw speed by 15%.", "ᚺ",
                (CharacterStatType.BowDamageMultiplier, 0.12f, ModifierTier.Tier1),
                (CharacterStatType.DrawSpeed, 0.15f, ModifierTier.Tier1)));
            // Plain constructor; the Crippled figures in the text are description only.
            Register(new KeystoneDefinition("bow_100_cripple", SkillType.Bows, 100, 1, "Pinning Arrow", "Arrow hits inflict Crippled (reduces target movement speed by 15% for 6s).", "ᚾ"));

            // Crossbows (14)
            Register(KeystoneDefinition.Stat("crossbow_20_reload", SkillType.Crossbows, 20, 0, "Greased Windlass", "Increases crossbow reload speed by 15%.", "ᚠ", CharacterStatType.ReloadSpeed, 0.15f));
            // 0.10f and 0.1f are the same float, so the extra digit changes nothing.
            Register(KeystoneDefinition.MultiStat("crossbow_20_endure", SkillType.Crossbows, 20, 1, "Scout's Agility", "Increases sprint efficiency by 10% and stamina regen by 4%.", "ᚢ",
                (CharacterStatType.RunStaminaDrain, 0.10f, ModifierTier.Tier1),
                (CharacterStatType.StaminaRegen, 0.04f, ModifierTier.Tier1)));
            Register(KeystoneDefinition.Stat("crossbow_40_mobile", SkillType.Crossbows, 40, 0, "Mobile Loader", "Increases walk speed while reloading by 15%.", "ᚦ", CharacterStatType.WalkSpeed, 0.15f));
            Register(new KeystoneDefinition("crossbow_40_bleed", SkillType.Crossbows, 40, 1, "Barbed Quarrel", "Crossbow critical hits inflict bleeding wounds over 8s.", "ᚨ"));
            Register(KeystoneDefinition.Stat("crossbow_60_dmg", SkillType.Crossbows, 60, 0, "Arbalest Power", "Increases crossbow damage by 10%.", "ᚱ", CharacterStatType.CrossbowDamageMultiplier, 0.1f));
            Register(KeystoneDefinition.Stat("crossbow_60_ranged", SkillType.Crossbows, 60, 1, "Heavy Ballistics", "Increases all ranged damage by 8%.", "ᚲ", CharacterStatType.RangedDamageMultiplier, 0.08f));
            Register(KeystoneDefinition.Stat("crossbow_80_eff", SkillType.Crossbows, 80, 0, "Clockwork Crank", "Reduces reload stamina cost by 25%.", "ᚷ", CharacterStatType.CrossbowReloadStaminaUseMultiplier, 0.25f));
            Register(KeystoneDefinition.Stat("crossbow_80_dmg", SkillType.Crossbows, 80, 1, "Dwarven Mechanism", "Increases crossbow damage by 8%.", "ᚹ", CharacterStatType.CrossbowDamageMultiplier, 0.08f));
            // 0.35f on KnockBackBonus is the largest fraction in this method; axe_40_stagger sets
            // the same stat at 0.05 inside a MultiStat.
            Register(KeystoneDefinition.Stat("crossbow_100_siege", SkillType.Crossbows, 100, 0, "Siege Ballista", "Increases bolt knockback force by 35%.", "ᚺ", CharacterStatType.KnockBackBonus, 0.35f));
            Register(KeystoneDefinition.Stat("crossbow_100_haste", SkillType.Crossbows, 100, 1, "Rapid Ratchet", "Increases general weapon attack speed by 6%.", "ᚾ", CharacterStatType.MeleeAttackSpeed, 0.06f));
        }

        /// <summary>
        /// Registers ten definitions each for Blocking and Dodge, in the same level-then-slot order
        /// as the weapon skills.
        /// </summary>
        private static void RegisterDefense()
        {
            Register(KeystoneDefinition.Stat("block_20_eff", SkillType.Blocking, 20, 0, "Solid Stance", "Reduces stamina consumed when blocking by 15%.", "ᚠ", CharacterStatType.BlockStaminaReduction, 0.15f));
            Register(KeystoneDefinition.Stat("block_20_armor", SkillType.Blocking, 20, 1, "Reinforced Rim", "Increases physical armor efficiency by 5%.", "ᚢ", CharacterStatType.PhysicalArmorMultiplier, 0.05f));
            // Plain constructor; the +25% in the text is not passed as a value.
            Register(new KeystoneDefinition("block_40_riposte", SkillType.Blocking, 40, 0, "Riposte Stance", "A successful parry empowers your next melee attack by +25% damage.", "ᚦ"));
            // Flat 0.025f is the 25ms in the text when read as seconds; the second triple is a
            // Tier1 fraction, 0.12.
            Register(KeystoneDefinition.MultiStat("block_40_window", SkillType.Blocking, 40, 1, "Perfect Timing", "Extends parry window by 25ms and increases parry bonus by 12%.", "ᚨ",
                (CharacterStatType.PerfectBlockWindowModifier, 0.025f, ModifierTier.Flat),
                (CharacterStatType.ParryBonusMultiplier, 0.12f, ModifierTier.Tier1)));
            // BlockPowerMultiplier appears at 60 (0.12), 80 (0.1) and again inside
            // block_100_bastion (0.12).
            Register(KeystoneDefinition.Stat("block_60_power", SkillType.Blocking, 60, 0, "Iron Bulwark", "Increases block power by 12%.", "ᚱ", CharacterStatType.BlockPowerMultiplier, 0.12f));
            Register(new KeystoneDefinition("block_60_fort", SkillType.Blocking, 60, 1, "Fortified Guard", "Blocking an attack grants Fortified (+20% armor efficiency on next hit taken).", "ᚲ"));
            Register(KeystoneDefinition.Stat("block_80_eff", SkillType.Blocking, 80, 0, "Unyielding Stance", "Reduces block stamina cost by 20%.", "ᚷ", CharacterStatType.BlockStaminaReduction, 0.2f));
            Register(KeystoneDefinition.Stat("block_80_power", SkillType.Blocking, 80, 1, "Tower Aegis", "Increases block power by 10%.", "ᚹ", CharacterStatType.BlockPowerMultiplier, 0.1f));
            Register(KeystoneDefinition.MultiStat("block_100_bastion", SkillType.Blocking, 100, 0, "Titan's Bastion", "Increases block power by 12% and block stamina efficiency by 12%.", "ᚺ",
                (CharacterStatType.BlockPowerMultiplier, 0.12f, ModifierTier.Tier1),
                (CharacterStatType.BlockStaminaReduction, 0.12f, ModifierTier.Tier1)));
            // Flat 10f is an absolute amount of maximum health, matching the +10 in the text.
            Register(KeystoneDefinition.Stat("block_100_vitality", SkillType.Blocking, 100, 1, "Heart of Stone", "Increases maximum health by +10.", "ᚾ", CharacterStatType.MaxHealth, 10f, ModifierTier.Flat));

            // Slot 0 here is a plain-constructor entry and slot 1 a stat entry, the reverse of the
            // level-40 pair under Blocking.
            Register(new KeystoneDefinition("dodge_20_counter", SkillType.Dodge, 20, 0, "Counter Roll", "Dodging through an attack empowers your next attack by +15% damage.", "ᚠ"));
            Register(KeystoneDefinition.Stat("dodge_20_eff", SkillType.Dodge, 20, 1, "Nimble Form", "Reduces dodge stamina cost by 12%.", "ᚢ", CharacterStatType.DodgeStaminaReduction, 0.12f));
            Register(new KeystoneDefinition("dodge_40_wind", SkillType.Dodge, 40, 0, "Windrunner", "Dodging an attack grants Windrunner (+15% movement speed for 6s).", "ᚦ"));
            Register(KeystoneDefinition.MultiStat("dodge_40_speed", SkillType.Dodge, 40, 1, "Evasive Agility", "Increases jog speed and sprint speed by 8%.", "ᚨ",
                (CharacterStatType.JogSpeed, 0.08f, ModifierTier.Tier1),
                (CharacterStatType.RunSpeed, 0.08f, ModifierTier.Tier1)));
            // Flat 10f stamina on StaminaOnDamageTaken, an absolute amount rather than a fraction.
            Register(KeystoneDefinition.Stat("dodge_60_stam", SkillType.Dodge, 60, 0, "Adrenaline Recovery", "Restores +10 stamina when taking damage.", "ᚱ", CharacterStatType.StaminaOnDamageTaken, 10f, ModifierTier.Flat));
            // dodge_60_eff and dodge_80_eff carry the same stat and value, 0.15; they differ only
            // in id, level, slot, name and glyph.
            Register(KeystoneDefinition.Stat("dodge_60_eff", SkillType.Dodge, 60, 1, "Fluid Leap", "Reduces dodge stamina cost by 15%.", "ᚲ", CharacterStatType.DodgeStaminaReduction, 0.15f));
            Register(KeystoneDefinition.Stat("dodge_80_eff", SkillType.Dodge, 80, 0, "Acrobat's Grace", "Reduces dodge stamina cost by 15%.", "ᚷ", CharacterStatType.DodgeStaminaReduction, 0.15f));
            Register(KeystoneDefinition.Stat("dodge_80_speed", SkillType.Dodge, 80, 1, "Fleet of Foot", "Increases sprint speed by 5%.", "ᚹ", CharacterStatType.RunSpeed, 0.05f));
            Register(new KeystoneDefinition("dodge_100_stone", SkillType.Dodge, 100, 0, "Stone Guard", "Dodging grants Stone Guard (+15% physical damage resistance for 4s).", "ᚺ"));
            Register(KeystoneDefinition.Stat("dodge_100_master", SkillType.Dodge, 100, 1, "Mirage Dancer", "Reduces dodge stamina cost by 25%.", "ᚾ", CharacterStatType.DodgeStaminaReduction, 0.25f));
        }

        /// <summary>
        /// Registers ten definitions each for ElementalMagic and BloodMagic.
        /// </summary>
        private static void RegisterMagic()
        {
            // ElementMagicCost takes a positive 0.12 for a 12% cost reduction; elemental_80_eff
            // and elemental_100_archmage use the same stat at 0.15 and 0.1.
            Register(KeystoneDefinition.Stat("elemental_20_eff", SkillType.ElementalMagic, 20, 0, "Eitr Flow", "Reduces elemental spell Eitr cost by 12%.", "ᚠ", CharacterStatType.ElementMagicCost, 0.12f));
            Register(KeystoneDefinition.MultiStat("elemental_20_spark", SkillType.ElementalMagic, 20, 1, "Primal Spark", "Increases fire and frost damage by 5%.", "ᚢ",
                (CharacterStatType.FireDamageMultiplier, 0.05f, ModifierTier.Tier1),
                (CharacterStatType.FrostDamageMultiplier, 0.05f, ModifierTier.Tier1)));
            Register(KeystoneDefinition.Stat("elemental_40_dmg", SkillType.ElementalMagic, 40, 0, "Spellweaver", "Increases elemental spell damage by 10%.", "ᚦ", CharacterStatType.ElementalMagicDamageBonus, 0.1f));
            // Flat 8f maximum health, a smaller absolute amount than the 10 in block_100_vitality.
            Register(KeystoneDefinition.Stat("elemental_40_health", SkillType.ElementalMagic, 40, 1, "Arcane Vitality", "Increases maximum health by +8.", "ᚨ", CharacterStatType.MaxHealth, 8f, ModifierTier.Flat));
            Register(KeystoneDefinition.Stat("elemental_60_dmg", SkillType.ElementalMagic, 60, 0, "Astral Surge", "Increases elemental spell damage by 10%.", "ᚱ", CharacterStatType.ElementalMagicDamageBonus, 0.1f));
            Register(KeystoneDefinition.Stat("elemental_60_regen", SkillType.ElementalMagic, 60, 1, "Deep Well", "Increases Eitr regeneration rate by 6%.", "ᚲ", CharacterStatType.EitrRegen, 0.06f));
            Register(KeystoneDefinition.Stat("elemental_80_eff", SkillType.ElementalMagic, 80, 0, "Conduit Mastery", "Reduces elemental spell Eitr cost by 15%.", "ᚷ", CharacterStatType.ElementMagicCost, 0.15f));
            Register(KeystoneDefinition.Stat("elemental_80_speed", SkillType.ElementalMagic, 80, 1, "Spellstride", "Increases jog speed by 5%.", "ᚹ", CharacterStatType.JogSpeed, 0.05f));
            Register(KeystoneDefinition.MultiStat("elemental_100_archmage", SkillType.ElementalMagic, 100, 0, "Archmage Ascendance", "Increases elemental spell damage by 12% and Eitr efficiency by 10%.", "ᚺ",
                (CharacterStatType.ElementalMagicDamageBonus, 0.12f, ModifierTier.Tier1),
                (CharacterStatType.ElementMagicCost, 0.1f, ModifierTier.Tier1)));
            // CriticalStrikeChance is also used by weapon entries; the text limits it to spells,
            // but no extra argument is passed here.
            Register(KeystoneDefinition.Stat("elemental_100_crit", SkillType.ElementalMagic, 100, 1, "Arcane Overload", "Increases critical strike chance with magic spells by 8%.", "ᚾ", CharacterStatType.CriticalStrikeChance, 0.08f));

            // BloodMagicHealthCost appears at 20 (0.12), 60 (0.12) and 80 (0.15).
            Register(KeystoneDefinition.Stat("blood_20_health", SkillType.BloodMagic, 20, 0, "Vital Spark", "Reduces health cost of blood spells by 12%.", "ᚠ", CharacterStatType.BloodMagicHealthCost, 0.12f));
            Register(KeystoneDefinition.Stat("blood_20_eitr", SkillType.BloodMagic, 20, 1, "Blood Channeling", "Reduces Eitr cost of blood spells by 10%.", "ᚢ", CharacterStatType.BloodMagicEitrCost, 0.1f));
            Register(KeystoneDefinition.Stat("blood_40_dmg", SkillType.BloodMagic, 40, 0, "Sanguine Pact", "Increases blood spell damage by 10%.", "ᚦ", CharacterStatType.BloodMagicDamageBonus, 0.1f));
            Register(KeystoneDefinition.Stat("blood_40_magic", SkillType.BloodMagic, 40, 1, "Universal Arcana", "Increases all magic damage by 10%.", "ᚨ", CharacterStatType.MagicDamageMultiplier, 0.1f));
            Register(KeystoneDefinition.Stat("blood_60_health", SkillType.BloodMagic, 60, 0, "Grim Bargain", "Reduces health cost of blood spells by 12%.", "ᚱ", CharacterStatType.BloodMagicHealthCost, 0.12f));
            Register(KeystoneDefinition.Stat("blood_60_regen", SkillType.BloodMagic, 60, 1, "Vampiric Pulse", "Increases health regeneration rate by 5%.", "ᚲ", CharacterStatType.HealthRegen, 0.05f));
            Register(KeystoneDefinition.Stat("blood_80_health", SkillType.BloodMagic, 80, 0, "Blood Tithe", "Reduces health cost of blood spells by 15%.", "ᚷ", CharacterStatType.BloodMagicHealthCost, 0.15f));
            // Tier2 with 0.95f: the value is the remaining fraction, 1 − 0.05, while the text
            // states the 5%. A Tier1 entry would write that 5% as 0.05f instead.
            Register(KeystoneDefinition.Stat("blood_80_armor", SkillType.BloodMagic, 80, 1, "Bone Fortitude", "Increases physical damage resistance by 5%.", "ᚹ", CharacterStatType.PhysicalArmor, 0.95f, ModifierTier.Tier2));
            // Flat 8f health, the same absolute amount as unarmed_60_life but on
            // HealthOnDamageTaken.
            Register(KeystoneDefinition.Stat("blood_100_sanguine", SkillType.BloodMagic, 100, 0, "Sanguine Ward", "Restores +8 Health whenever you take damage.", "ᚺ", CharacterStatType.HealthOnDamageTaken, 8f, ModifierTier.Flat));
            // Mixed tiers again: a Tier1 fraction (0.12) and a Flat +10 maximum Eitr.
            Register(KeystoneDefinition.MultiStat("blood_100_pool", SkillType.BloodMagic, 100, 1, "Deep Bloodwell", "Increases blood magic Eitr efficiency by 12% and maximum Eitr by +10.", "ᚾ",
                (CharacterStatType.BloodMagicEitrCost, 0.12f, ModifierTier.Tier1),
                (CharacterStatType.MaxEitr, 10f, ModifierTier.Flat)));
        }

        /// <summary>
        /// Registers ten definitions each for Run, Jump, Sneak, Swim and Ride, in the same
        /// level-then-slot order.
        /// </summary>
        private static void RegisterMobility()
        {
            // RunStaminaDrain is set at 20 (0.12), 40, 60 and 80 (0.15 each) and inside
            // run_100_apex (0.15); crossbow_20_endure also uses it.
            Register(KeystoneDefinition.Stat("run_20_eff", SkillType.Run, 20, 0, "Fleetfoot", "Reduces sprint stamina drain by 12%.", "ᚠ", CharacterStatType.RunStaminaDrain, 0.12f));
            Register(KeystoneDefinition.Stat("run_20_speed", SkillType.Run, 20, 1, "Long Stride", "Increases sprint movement speed by 4%.", "ᚢ", CharacterStatType.RunSpeed, 0.04f));
            Register(KeystoneDefinition.Stat("run_40_eff", SkillType.Run, 40, 0, "Marathoner", "Reduces sprint stamina drain by 15%.", "ᚦ", CharacterStatType.RunStaminaDrain, 0.15f));
            Register(KeystoneDefinition.Stat("run_40_speed", SkillType.Run, 40, 1, "Windrunner", "Increases sprint movement speed by 5%.", "ᚨ", CharacterStatType.RunSpeed, 0.05f));
            Register(KeystoneDefinition.Stat("run_60_eff", SkillType.Run, 60, 0, "Endurance Pace", "Reduces sprint stamina drain by 15%.", "ᚱ", CharacterStatType.RunStaminaDrain, 0.15f));
            // The only negative value in the registry: -0.15f on StaminaRegenDelay, paired with
            // text that describes regeneration starting 15% sooner.
            Register(KeystoneDefinition.Stat("run_60_delay", SkillType.Run, 60, 1, "Quick Recovery", "Stamina begins regenerating 15% faster after sprinting.", "ᚲ", CharacterStatType.StaminaRegenDelay, -0.15f));
            Register(KeystoneDefinition.Stat("run_80_eff", SkillType.Run, 80, 0, "Unstoppable Gale", "Reduces sprint stamina drain by 15%.", "ᚷ", CharacterStatType.RunStaminaDrain, 0.15f));
            Register(KeystoneDefinition.MultiStat("run_80_speed", SkillType.Run, 80, 1, "Athletic Gait", "Increases jog speed and walk speed by 5%.", "ᚹ",
                (CharacterStatType.JogSpeed, 0.05f, ModifierTier.Tier1),
                (CharacterStatType.WalkSpeed, 0.05f, ModifierTier.Tier1)));
            Register(KeystoneDefinition.MultiStat("run_100_apex", SkillType.Run, 100, 0, "Apex Strider", "Increases sprint speed by 8% and sprint stamina efficiency by 15%.", "ᚺ",
                (CharacterStatType.RunSpeed, 0.08f, ModifierTier.Tier1),
                (CharacterStatType.RunStaminaDrain, 0.15f, ModifierTier.Tier1)));
            Register(KeystoneDefinition.Stat("run_100_regen", SkillType.Run, 100, 1, "Hermod's Vigor", "Increases general stamina regeneration rate by 8%.", "ᚾ", CharacterStatType.StaminaRegen, 0.08f));

            Register(KeystoneDefinition.Stat("jump_20_eff", SkillType.Jump, 20, 0, "Spring Step", "Reduces jump stamina cost by 12%.", "ᚠ", CharacterStatType.JumpStaminaUse, 0.12f));
            // Every JumpHeight entry is Flat, and its text reads the value as metres: 0.12, 0.10,
            // 0.15, 0.15 and 0.20 across the five levels.
            Register(KeystoneDefinition.Stat("jump_20_height", SkillType.Jump, 20, 1, "High Vault", "Increases jump apex height by 0.12m.", "ᚢ", CharacterStatType.JumpHeight, 0.12f, ModifierTier.Flat));
            // Tier2 with 0.85f, the remaining fraction 1 − 0.15 for the 15% in the text.
            Register(KeystoneDefinition.Stat("jump_40_fall", SkillType.Jump, 40, 0, "Feather Landing", "Reduces fall damage received by 15%.", "ᚦ", CharacterStatType.FallDamageMultiplier, 0.85f, ModifierTier.Tier2));
            Register(KeystoneDefinition.Stat("jump_40_height", SkillType.Jump, 40, 1, "Acrobatic Leap", "Increases jump apex height by 0.10m.", "ᚨ", CharacterStatType.JumpHeight, 0.10f, ModifierTier.Flat));
            Register(KeystoneDefinition.Stat("jump_60_height", SkillType.Jump, 60, 0, "Sky Strider", "Increases jump apex height by 0.15m.", "ᚱ", CharacterStatType.JumpHeight, 0.15f, ModifierTier.Flat));
            // Tier2 again: 0.80f is 1 − 0.20 for the 20% in the text.
            Register(KeystoneDefinition.Stat("jump_60_fall", SkillType.Jump, 60, 1, "Cat's Grace", "Reduces fall damage received by 20%.", "ᚲ", CharacterStatType.FallDamageMultiplier, 0.80f, ModifierTier.Tier2));
            Register(KeystoneDefinition.Stat("jump_80_eff", SkillType.Jump, 80, 0, "Effortless Bound", "Reduces jump stamina cost by 15%.", "ᚷ", CharacterStatType.JumpStaminaUse, 0.15f));
            Register(KeystoneDefinition.Stat("jump_80_height", SkillType.Jump, 80, 1, "Soaring Vault", "Increases jump apex height by 0.15m.", "ᚹ", CharacterStatType.JumpHeight, 0.15f, ModifierTier.Flat));
            // Mixes a Flat height (0.20) with a Tier1 stamina fraction (0.15) in one definition.
            Register(KeystoneDefinition.MultiStat("jump_100_bound", SkillType.Jump, 100, 0, "Valkyrie Flight", "Increases jump apex height by 0.20m and cuts jump stamina by 15%.", "ᚺ",
                (CharacterStatType.JumpHeight, 0.20f, ModifierTier.Flat),
                (CharacterStatType.JumpStaminaUse, 0.15f, ModifierTier.Tier1)));
            Register(KeystoneDefinition.Stat("jump_100_stagger", SkillType.Jump, 100, 1, "Comet Impact", "Increases weapon stagger damage dealt by 10%.", "ᚾ", CharacterStatType.StaggerDamage, 0.1f));

            Register(KeystoneDefinition.Stat("sneak_20_eff", SkillType.Sneak, 20, 0, "Quiet Footsteps", "Reduces sneak stamina cost by 12%.", "ᚠ", CharacterStatType.SneakStaminaUseBonus, 0.12f));
            // ConcealRating is used by Sneak at 20 (0.1), 60 and 80 (0.15 each), and by
            // knife_60_mobility at 0.05.
            Register(KeystoneDefinition.Stat("sneak_20_conc", SkillType.Sneak, 20, 1, "Dark Camouflage", "Reduces enemy detection visibility by 10%.", "ᚢ", CharacterStatType.ConcealRating, 0.1f));
            Register(KeystoneDefinition.Stat("sneak_40_crouch", SkillType.Sneak, 40, 0, "Prowling Stride", "Increases crouch movement speed by 15%.", "ᚦ", CharacterStatType.CrouchSpeedModifier, 0.15f));
            Register(KeystoneDefinition.Stat("sneak_40_dmg", SkillType.Sneak, 40, 1, "Stalker's Eye", "Increases sneak ambush damage by 12%.", "ᚨ", CharacterStatType.SneakDamageBonus, 0.12f));
            Register(KeystoneDefinition.Stat("sneak_60_eff", SkillType.Sneak, 60, 0, "Ghost Tread", "Reduces sneak stamina cost by 15%.", "ᚱ", CharacterStatType.SneakStaminaUseBonus, 0.15f));
            Register(KeystoneDefinition.Stat("sneak_60_conc", SkillType.Sneak, 60, 1, "Silent Shadow", "Increases concealment rating by 15%.", "ᚲ", CharacterStatType.ConcealRating, 0.15f));
            Register(KeystoneDefinition.Stat("sneak_80_conc", SkillType.Sneak, 80, 0, "Veil of Shadows", "Increases concealment rating by 15%.", "ᚷ", CharacterStatType.ConcealRating, 0.15f));
            Register(KeystoneDefinition.Stat("sneak_80_dmg", SkillType.Sneak, 80, 1, "Lethal Strike", "Increases sneak ambush damage by 15%.", "ᚹ", CharacterStatType.SneakDamageBonus, 0.15f));
            // Plain constructor; the Shadowveil figures exist only in the text.
            Register(new KeystoneDefinition("sneak_100_shadow", SkillType.Sneak, 100, 0, "Shadowveil", "Slaying an enemy from sneak grants Shadowveil (+40% concealment, +25% crouch speed for 8s).", "ᚺ"));
            Register(KeystoneDefinition.Stat("sneak_100_assassin", SkillType.Sneak, 100, 1, "Master Executioner", "Increases sneak attack bonus damage by 20%.", "ᚾ", CharacterStatType.SneakDamageBonus, 0.20f));

            // SwimStaminaReduction is used by Swim and also by fish_20_swim.
            Register(KeystoneDefinition.Stat("swim_20_eff", SkillType.Swim, 20, 0, "Aquatic Form", "Reduces swim stamina drain by 15%.", "ᚠ", CharacterStatType.SwimStaminaReduction, 0.15f));
            Register(KeystoneDefinition.Stat("swim_20_speed", SkillType.Swim, 20, 1, "Strong Stroke", "Increases swimming speed by 8%.", "ᚢ", CharacterStatType.SwimSpeedIncrease, 0.08f));
            Register(KeystoneDefinition.Stat("swim_40_speed", SkillType.Swim, 40, 0, "Tide Rider", "Increases swimming speed by 10%.", "ᚦ", CharacterStatType.SwimSpeedIncrease, 0.10f));
            Register(KeystoneDefinition.Stat("swim_40_eff", SkillType.Swim, 40, 1, "Deep Lungs", "Reduces swim stamina drain by 15%.", "ᚨ", CharacterStatType.SwimStaminaReduction, 0.15f));
            Register(KeystoneDefinition.Stat("swim_60_eff", SkillType.Swim, 60, 0, "Ocean's Kin", "Reduces swim stamina drain by 20%.", "ᚱ", CharacterStatType.SwimStaminaReduction, 0.20f));
            Register(KeystoneDefinition.Stat("swim_60_speed", SkillType.Swim, 60, 1, "Tidal Surge", "Increases swimming speed by 10%.", "ᚲ", CharacterStatType.SwimSpeedIncrease, 0.10f));
            Register(KeystoneDefinition.Stat("swim_80_eff", SkillType.Swim, 80, 0, "Buoyancy Mastery", "Reduces swim stamina drain by 20%.", "ᚷ", CharacterStatType.SwimStaminaReduction, 0.20f));
            Register(KeystoneDefinition.Stat("swim_80_speed", SkillType.Swim, 80, 1, "Wave Crest", "Increases swimming speed by 10%.", "ᚹ", CharacterStatType.SwimSpeedIncrease, 0.10f));
            // Both triples are Tier1: 0.25 and 0.12, matching the 25% and 12% in the text.
            Register(KeystoneDefinition.MultiStat("swim_100_aegir", SkillType.Swim, 100, 0, "Aegir's Blessing", "Reduces swim stamina drain by 25% and boosts swim speed by 12%.", "ᚺ",
                (CharacterStatType.SwimStaminaReduction, 0.25f, ModifierTier.Tier1),
                (CharacterStatType.SwimSpeedIncrease, 0.12f, ModifierTier.Tier1)));
            Register(KeystoneDefinition.Stat("swim_100_vital", SkillType.Swim, 100, 1, "Sea Serpent Grace", "Increases natural health regeneration rate by 8%.", "ᚾ", CharacterStatType.HealthRegen, 0.08f));

            // MountStaminaDrainBonus appears at 20, 40, 60 and inside ride_100_cavalry.
            Register(KeystoneDefinition.Stat("ride_20_eff", SkillType.Ride, 20, 0, "Comfortable Saddle", "Reduces mount sprint stamina drain by 15%.", "ᚠ", CharacterStatType.MountStaminaDrainBonus, 0.15f));
            Register(KeystoneDefinition.Stat("ride_20_speed", SkillType.Ride, 20, 1, "Spur of Speed", "Increases mount sprint speed by 6%.", "ᚢ", CharacterStatType.MountSprintSpeed, 0.06f));
            Register(KeystoneDefinition.Stat("ride_40_control", SkillType.Ride, 40, 0, "Obedient Reins", "Increases mount turning and acceleration responsiveness by 10%.", "ᚦ", CharacterStatType.MountAcceleration, 0.10f));
            Register(KeystoneDefinition.Stat("ride_40_eff", SkillType.Ride, 40, 1, "Symbiotic Bond", "Reduces mount stamina drain by 10%.", "ᚨ", CharacterStatType.MountStaminaDrainBonus, 0.10f));
            Register(KeystoneDefinition.Stat("ride_60_eff", SkillType.Ride, 60, 0, "War Charger", "Reduces mount sprint stamina drain by 15%.", "ᚱ", CharacterStatType.MountStaminaDrainBonus, 0.15f));
            // OneHandedDamageMultiplier at 0.08 belongs to Ride here; club_60_twohand sets the
            // two-handed counterpart at the same value.
            Register(KeystoneDefinition.Stat("ride_60_dmg", SkillType.Ride, 60, 1, "Cavalier Strike", "Increases weapon damage with one-handed weapons by 8%.", "ᚲ", CharacterStatType.OneHandedDamageMultiplier, 0.08f));
            Register(KeystoneDefinition.Stat("ride_80_control", SkillType.Ride, 80, 0, "Equestrian Mastery", "Increases mount handling control by 10%.", "ᚷ", CharacterStatType.MountAcceleration, 0.10f));
            Register(KeystoneDefinition.Stat("ride_80_speed", SkillType.Ride, 80, 1, "Swift Gallop", "Increases mount sprint speed by 6%.", "ᚹ", CharacterStatType.MountSprintSpeed, 0.06f));
            Register(KeystoneDefinition.MultiStat("ride_100_cavalry", SkillType.Ride, 100, 0, "Sleipnir's Kin", "Increases mount sprint speed by 10% and cuts mount stamina drain by 15%.", "ᚺ",
                (CharacterStatType.MountSprintSpeed, 0.10f, ModifierTier.Tier1),
                (CharacterStatType.MountStaminaDrainBonus, 0.15f, ModifierTier.Tier1)));
            // PhysicalArmorMultiplier at 0.1; block_20_armor sets the same stat at 0.05.
            Register(KeystoneDefinition.Stat("ride_100_armor", SkillType.Ride, 100, 1, "Armored Barding", "Increases physical armor efficiency by 10%.", "ᚾ", CharacterStatType.PhysicalArmorMultiplier, 0.10f));
        }

        /// <summary>
        /// Registers ten definitions each for WoodCutting, Pickaxes, Farming, Fishing, Cooking and
        /// Crafting.
        /// </summary>
        private static void RegisterResources()
        {
            // ResourceAxeTreeBonus is also set by axe_80_chop, so an Axes entry and these
            // WoodCutting entries name one stat type.
            Register(KeystoneDefinition.Stat("wood_20_eff", SkillType.WoodCutting, 20, 0, "Deep Bite", "Increases chop damage against trees by 8%.", "ᚠ", CharacterStatType.ResourceAxeTreeBonus, 0.08f));
            Register(KeystoneDefinition.Stat("wood_20_yield", SkillType.WoodCutting, 20, 1, "Clean Cut", "Increases woodcutting duplicate drop yield by 5%.", "ᚢ", CharacterStatType.AxeDropMultiplier, 0.05f));
            Register(KeystoneDefinition.Stat("wood_40_chop", SkillType.WoodCutting, 40, 0, "Rapid Chop", "Increases chop damage against trees by 10%.", "ᚦ", CharacterStatType.ResourceAxeTreeBonus, 0.1f));
            // ToolDurabilityLossReduction is shared across WoodCutting, Pickaxes, Farming and
            // Crafting entries, at 0.12 or 0.15.
            Register(KeystoneDefinition.Stat("wood_40_dur", SkillType.WoodCutting, 40, 1, "Hardened Axe", "Reduces axe tool durability decay by 12%.", "ᚨ", CharacterStatType.ToolDurabilityLossReduction, 0.12f));
            Register(KeystoneDefinition.Stat("wood_60_yield", SkillType.WoodCutting, 60, 0, "Bountiful Timber", "Increases woodcutting drop yield by 6%.", "ᚱ", CharacterStatType.AxeDropMultiplier, 0.06f));
            Register(KeystoneDefinition.Stat("wood_60_chop", SkillType.WoodCutting, 60, 1, "Log Splitter", "Increases chop damage against logs by 15%.", "ᚲ", CharacterStatType.ResourceAxeTreeBonus, 0.15f));
            Register(KeystoneDefinition.Stat("wood_80_eff", SkillType.WoodCutting, 80, 0, "Heartwood Cleaver", "Increases chop damage by 12%.", "ᚷ", CharacterStatType.ResourceAxeTreeBonus, 0.12f));
            Register(KeystoneDefinition.Stat("wood_80_dur", SkillType.WoodCutting, 80, 1, "Reinforced Edge", "Reduces tool durability loss by 12%.", "ᚹ", CharacterStatType.ToolDurabilityLossReduction, 0.12f));
            Register(KeystoneDefinition.MultiStat("wood_100_master", SkillType.WoodCutting, 100, 0, "Yggdrasil's Forester", "Increases wood yield by 10% and durability efficiency by 15%.", "ᚺ",
                (CharacterStatType.AxeDropMultiplier, 0.1f, ModifierTier.Tier1),
                (CharacterStatType.ToolDurabilityLossReduction, 0.15f, ModifierTier.Tier1)));
            Register(KeystoneDefinition.Stat("wood_100_chop", SkillType.WoodCutting, 100, 1, "Felling Strike", "Increases chop damage by 15%.", "ᚾ", CharacterStatType.ResourceAxeTreeBonus, 0.15f));

            // ResourcePickaxeDepositBonus appears at 20 (0.08), 40 (0.1), 60 (0.15), 80 (0.12) and
            // 100 (0.15).
            Register(KeystoneDefinition.Stat("pick_20_eff", SkillType.Pickaxes, 20, 0, "Pointed Impact", "Increases pickaxe damage against deposits by 8%.", "ᚠ", CharacterStatType.ResourcePickaxeDepositBonus, 0.08f));
            Register(KeystoneDefinition.Stat("pick_20_yield", SkillType.Pickaxes, 20, 1, "Ore Seeker", "Increases mining duplicate drop yield by 5%.", "ᚢ", CharacterStatType.PickaxeDropMultiplier, 0.05f));
            Register(KeystoneDefinition.Stat("pick_40_pick", SkillType.Pickaxes, 40, 0, "Heavy Pick", "Increases pickaxe damage against deposits by 10%.", "ᚦ", CharacterStatType.ResourcePickaxeDepositBonus, 0.1f));
            Register(KeystoneDefinition.Stat("pick_40_dur", SkillType.Pickaxes, 40, 1, "Reinforced Tip", "Reduces pickaxe durability decay by 12%.", "ᚨ", CharacterStatType.ToolDurabilityLossReduction, 0.12f));
            Register(KeystoneDefinition.Stat("pick_60_yield", SkillType.Pickaxes, 60, 0, "Rich Vein", "Increases mining drop yield by 6%.", "ᚱ", CharacterStatType.PickaxeDropMultiplier, 0.06f));
            Register(KeystoneDefinition.Stat("pick_60_pick", SkillType.Pickaxes, 60, 1, "Fracture Point", "Increases pickaxe damage by 15%.", "ᚲ", CharacterStatType.ResourcePickaxeDepositBonus, 0.15f));
            Register(KeystoneDefinition.Stat("pick_80_eff", SkillType.Pickaxes, 80, 0, "Mountain Sunderer", "Increases pickaxe damage by 12%.", "ᚷ", CharacterStatType.ResourcePickaxeDepositBonus, 0.12f));
            Register(KeystoneDefinition.Stat("pick_80_dur", SkillType.Pickaxes, 80, 1, "Tempered Steel", "Reduces tool durability decay by 12%.", "ᚹ", CharacterStatType.ToolDurabilityLossReduction, 0.12f));
            Register(KeystoneDefinition.MultiStat("pick_100_master", SkillType.Pickaxes, 100, 0, "Dwarven Delver", "Increases mining yield by 10% and durability efficiency by 15%.", "ᚺ",
                (CharacterStatType.PickaxeDropMultiplier, 0.1f, ModifierTier.Tier1),
                (CharacterStatType.ToolDurabilityLossReduction, 0.15f, ModifierTier.Tier1)));
            Register(KeystoneDefinition.Stat("pick_100_pick", SkillType.Pickaxes, 100, 1, "Bedrock Breaker", "Increases pickaxe damage by 15%.", "ᚾ", CharacterStatType.ResourcePickaxeDepositBonus, 0.15f));

            // ResourceFarmStaminaUseBonus is the stat named by these Farming entries and by the
            // craft_*_eff entries below.
            Register(KeystoneDefinition.Stat("farm_20_eff", SkillType.Farming, 20, 0, "Swift Cultivator", "Reduces cultivator stamina cost by 12%.", "ᚠ", CharacterStatType.ResourceFarmStaminaUseBonus, 0.12f));
            Register(KeystoneDefinition.Stat("farm_20_yield", SkillType.Farming, 20, 1, "Abundant Soil", "Increases harvested crop duplicate yield by 5%.", "ᚢ", CharacterStatType.FarmingDropMultiplier, 0.05f));
            Register(KeystoneDefinition.Stat("farm_40_rad", SkillType.Farming, 40, 0, "Wide Scythe", "Increases scythe and cultivator harvesting radius by 15%.", "ᚦ", CharacterStatType.ScytheRadiusBonus, 0.15f));
            Register(KeystoneDefinition.Stat("farm_40_dur", SkillType.Farming, 40, 1, "Sturdy Cultivator", "Reduces farming tool durability loss by 12%.", "ᚨ", CharacterStatType.ToolDurabilityLossReduction, 0.12f));
            Register(KeystoneDefinition.Stat("farm_60_yield", SkillType.Farming, 60, 0, "Golden Sheaf", "Increases harvested crop yield by 6%.", "ᚱ", CharacterStatType.FarmingDropMultiplier, 0.06f));
            Register(KeystoneDefinition.Stat("farm_60_eff", SkillType.Farming, 60, 1, "Effortless Fieldwork", "Reduces cultivator stamina drain by 10%.", "ᚲ", CharacterStatType.ResourceFarmStaminaUseBonus, 0.1f));
            Register(KeystoneDefinition.Stat("farm_80_eff", SkillType.Farming, 80, 0, "Harvester's Cadence", "Reduces cultivator stamina cost by 15%.", "ᚷ", CharacterStatType.ResourceFarmStaminaUseBonus, 0.15f));
            Register(KeystoneDefinition.Stat("farm_80_rad", SkillType.Farming, 80, 1, "Reaping Sweep", "Increases crop harvesting radius by 15%.", "ᚹ", CharacterStatType.ScytheRadiusBonus, 0.15f));
            Register(KeystoneDefinition.MultiStat("farm_100_freyr", SkillType.Farming, 100, 0, "Freyr's Abundance", "Increases crop yield by 10% and harvest radius by 15%.", "ᚺ",
                (CharacterStatType.FarmingDropMultiplier, 0.1f, ModifierTier.Tier1),
                (CharacterStatType.ScytheRadiusBonus, 0.15f, ModifierTier.Tier1)));
            Register(KeystoneDefinition.Stat("farm_100_dur", SkillType.Farming, 100, 1, "Indestructible Hoe", "Reduces farming tool durability loss by 15%.", "ᚾ", CharacterStatType.ToolDurabilityLossReduction, 0.15f));

            // FishingReelStaminaDrain is set at every Fishing level in slot 0, from 0.15 up to
            // 0.25.
            Register(KeystoneDefinition.Stat("fish_20_eff", SkillType.Fishing, 20, 0, "Smooth Reel", "Reduces fishing rod reeling stamina drain by 15%.", "ᚠ", CharacterStatType.FishingReelStaminaDrain, 0.15f));
            Register(KeystoneDefinition.Stat("fish_20_swim", SkillType.Fishing, 20, 1, "Wader's Agility", "Reduces swimming stamina drain by 5%.", "ᚢ", CharacterStatType.SwimStaminaReduction, 0.05f));
            Register(KeystoneDefinition.Stat("fish_40_eff", SkillType.Fishing, 40, 0, "Deep Angler", "Reduces reeling stamina drain by 15%.", "ᚦ", CharacterStatType.FishingReelStaminaDrain, 0.15f));
            Register(KeystoneDefinition.Stat("fish_40_speed", SkillType.Fishing, 40, 1, "Water Strider", "Increases swimming speed by 5%.", "ᚨ", CharacterStatType.SwimSpeedIncrease, 0.05f));
            Register(KeystoneDefinition.Stat("fish_60_eff", SkillType.Fishing, 60, 0, "Master of Tides", "Reduces reeling stamina drain by 15%.", "ᚱ", CharacterStatType.FishingReelStaminaDrain, 0.15f));
            Register(KeystoneDefinition.Stat("fish_60_regen", SkillType.Fishing, 60, 1, "Angler's Rest", "Increases stamina regeneration rate by 8%.", "ᚲ", CharacterStatType.StaminaRegen, 0.08f));
            Register(KeystoneDefinition.Stat("fish_80_eff", SkillType.Fishing, 80, 0, "Braided Line", "Reduces reeling stamina drain by 20%.", "ᚷ", CharacterStatType.FishingReelStaminaDrain, 0.20f));
            // Flat 10f maximum stamina, an absolute amount.
            Register(KeystoneDefinition.Stat("fish_80_stam", SkillType.Fishing, 80, 1, "Deep Reserves", "Increases maximum stamina by +10.", "ᚹ", CharacterStatType.MaxStamina, 10f, ModifierTier.Flat));
            Register(KeystoneDefinition.Stat("fish_100_njord", SkillType.Fishing, 100, 0, "Njord's Catch", "Reduces fishing reeling stamina drain by 25%.", "ᚺ", CharacterStatType.FishingReelStaminaDrain, 0.25f));
            // Flat 15f carry weight; craft_80_weight registers the same stat and amount under
            // Crafting.
            Register(KeystoneDefinition.Stat("fish_100_weight", SkillType.Fishing, 100, 1, "Ocean Hauler", "Increases maximum carry weight by +15kg.", "ᚾ", CharacterStatType.CarryWeight, 15f, ModifierTier.Flat));

            // CookingDropMultiplier appears at 20 (0.06), 60 and 80 (0.08 each) and inside
            // cook_100_feast (0.06).
            Register(KeystoneDefinition.Stat("cook_20_yield", SkillType.Cooking, 20, 0, "Thrifty Chef", "Increases cooked food duplicate yield by 6%.", "ᚠ", CharacterStatType.CookingDropMultiplier, 0.06f));
            Register(KeystoneDefinition.Stat("cook_20_dur", SkillType.Cooking, 20, 1, "Hearty Meal", "Increases food duration by 5% (food burns slower).", "ᚢ", CharacterStatType.FoodDurationMultiplier, 0.05f));
            Register(KeystoneDefinition.Stat("cook_40_health", SkillType.Cooking, 40, 0, "Savory Stews", "Increases food health effectiveness by 6%.", "ᚦ", CharacterStatType.FoodHealthEffectivenessMultiplier, 0.06f));
            Register(KeystoneDefinition.Stat("cook_40_dur", SkillType.Cooking, 40, 1, "Slow Roasted", "Increases food duration by 5%.", "ᚨ", CharacterStatType.FoodDurationMultiplier, 0.05f));
            Register(KeystoneDefinition.Stat("cook_60_yield", SkillType.Cooking, 60, 0, "Master Feast", "Increases cooked food duplicate yield by 8%.", "ᚱ", CharacterStatType.CookingDropMultiplier, 0.08f));
            Register(KeystoneDefinition.Stat("cook_60_stam", SkillType.Cooking, 60, 1, "Energizing Diet", "Increases food stamina effectiveness by 6%.", "ᚲ", CharacterStatType.FoodStaminaEffectivenessMultiplier, 0.06f));
            Register(KeystoneDefinition.Stat("cook_80_dur", SkillType.Cooking, 80, 0, "Sustained Vitality", "Increases food duration by 8%.", "ᚷ", CharacterStatType.FoodDurationMultiplier, 0.08f));
            Register(KeystoneDefinition.Stat("cook_80_yield", SkillType.Cooking, 80, 1, "Bountiful Skillet", "Increases cooked food duplicate yield by 8%.", "ᚹ", CharacterStatType.CookingDropMultiplier, 0.08f));
            Register(KeystoneDefinition.MultiStat("cook_100_feast", SkillType.Cooking, 100, 0, "Feast of Valhalla", "Increases food duration by 10% and food cooking yield by 6%.", "ᚺ",
                (CharacterStatType.FoodDurationMultiplier, 0.10f, ModifierTier.Tier1),
                (CharacterStatType.CookingDropMultiplier, 0.06f, ModifierTier.Tier1)));
            // Two regeneration stats at 0.05 each in one definition.
            Register(KeystoneDefinition.MultiStat("cook_100_regen", SkillType.Cooking, 100, 1, "Nourished Body", "Increases health and stamina regeneration rates by 5%.", "ᚾ",
                (CharacterStatType.HealthRegen, 0.05f, ModifierTier.Tier1),
                (CharacterStatType.StaminaRegen, 0.05f, ModifierTier.Tier1)));

            // Uses ResourceFarmStaminaUseBonus, the stat the farm_*_eff entries use, so
            // definitions from both skills name that one stat type.
            Register(KeystoneDefinition.Stat("craft_20_eff", SkillType.Crafting, 20, 0, "Efficient Hammer", "Reduces building hammer stamina cost by 12%.", "ᚠ", CharacterStatType.ResourceFarmStaminaUseBonus, 0.12f));
            Register(KeystoneDefinition.Stat("craft_20_yield", SkillType.Crafting, 20, 1, "Apprentice Smith", "Increases crafting duplicate yield for ammo and consumables by 5%.", "ᚢ", CharacterStatType.CraftingDropMultiplier, 0.05f));
            Register(KeystoneDefinition.Stat("craft_40_dur", SkillType.Crafting, 40, 0, "Master Smith", "Reduces equipment durability wear by 12%.", "ᚦ", CharacterStatType.ToolDurabilityLossReduction, 0.12f));
            Register(KeystoneDefinition.Stat("craft_40_yield", SkillType.Crafting, 40, 1, "Resourceful Artisan", "Increases crafting duplicate yield by 5%.", "ᚨ", CharacterStatType.CraftingDropMultiplier, 0.05f));
            Register(KeystoneDefinition.Stat("craft_60_eff", SkillType.Crafting, 60, 0, "Agile Builder", "Reduces building hammer stamina cost by 12%.", "ᚱ", CharacterStatType.ResourceFarmStaminaUseBonus, 0.12f));
            Register(KeystoneDefinition.Stat("craft_60_yield", SkillType.Crafting, 60, 1, "Efficient Workshop", "Increases crafting duplicate yield by 6%.", "ᚲ", CharacterStatType.CraftingDropMultiplier, 0.06f));
            Register(KeystoneDefinition.Stat("craft_80_dur", SkillType.Crafting, 80, 0, "Tempered Alloy", "Reduces equipment durability decay by 12%.", "ᚷ", CharacterStatType.ToolDurabilityLossReduction, 0.12f));
            Register(KeystoneDefinition.Stat("craft_80_weight", SkillType.Crafting, 80, 1, "Pack Mule", "Increases maximum carry weight by +15kg.", "ᚹ", CharacterStatType.CarryWeight, 15f, ModifierTier.Flat));
            Register(KeystoneDefinition.MultiStat("craft_100_master", SkillType.Crafting, 100, 0, "Wayland's Art", "Increases crafting yield by 10% and durability efficiency by 15%.", "ᚺ",
                (CharacterStatType.CraftingDropMultiplier, 0.1f, ModifierTier.Tier1),
                (CharacterStatType.ToolDurabilityLossReduction, 0.15f, ModifierTier.Tier1)));
            Register(KeystoneDefinition.Stat("craft_100_eff", SkillType.Crafting, 100, 1, "Grand Architect", "Reduces building hammer stamina cost by 10%.", "ᚾ", CharacterStatType.ResourceFarmStaminaUseBonus, 0.1f));
        }

        /// <summary>
        /// Builds two generic definitions for a skill and level with nothing registered. Ids come
        /// from the lower-cased enum name, the level and a letter: a SkillType named Swords at
        /// level 50 gives swords_50_a and swords_50_b, named Rite of Mastery 50 and Rite of Power
        /// 50. Slot 0 sets StaminaUseReduction to 0.1 and slot 1 MeleeDamageMultiplier to 0.05,
        /// whatever the skill.
        /// </summary>
        private static List<KeystoneDefinition> GenerateFallbackKeystones(SkillType skillType, int milestone)
        {
            // ToLower uses the current culture's casing rules, so the generated id text follows
            // that culture.
            var skillName = skillType.ToString().ToLower();
            // Slots 0 and 1 and the first two glyphs of the registered sequence are reused, so a
            // fallback list has the same shape as a stored one: two entries with slot 0 first.
            return new List<KeystoneDefinition>
            {
                KeystoneDefinition.Stat($"{skillName}_{milestone}_a", skillType, milestone, 0, $"Rite of Mastery {milestone}", $"Increases mastery efficiency for {skillType} by 10%.", "ᚠ", CharacterStatType.StaminaUseReduction, 0.1f),
                KeystoneDefinition.Stat($"{skillName}_{milestone}_b", skillType, milestone, 1, $"Rite of Power {milestone}", "Increases melee damage by 5%.", "ᚢ", CharacterStatType.MeleeDamageMultiplier, 0.05f)
            };
        }
    }
}
