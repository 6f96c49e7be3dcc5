/*
 * Turns skill levels and active keystones into stat modifiers and keystone-triggered status
 * effects for the local player. Init wires everything once: keystone and skill-level changes call
 * SyncPlayer, DamagePipeline combat events apply status effects when the player holds matching
 * keystones, and two UI providers list keystones in item tooltips and on the character sheet.
 * SyncPlayer walks every skill type, gathers level-based minor rune modifiers plus each keystone's
 * own modifiers, and merges them per stat and tier in AccumulateAndAddModifiers. It then hands the
 * combined list to CharacterStatManager under OwnerKey in a single call, so each sync rebuilds the
 * full set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using UnityEngine;
using VikingLib.Combat;
using VikingLib.SkillSystem;
using VikingLib.StatusEffects;
using VikingLib.Stats;
using VikingLib.UI;
using VikingLib.UI.Tooltip;
using VikingSkills.Configuration;
using VikingSkills.Keystones;
using VikingSkills.StatusEffects;

namespace VikingSkills.Services
{
    public static class KeystoneStatAdapter
    {
        /// <summary>
        /// Owner tag put on every modifier built here. It is also passed to each keystone's
        /// Modifiers delegate and to ReplaceModifiersByOwner at the end of SyncPlayer.
        /// </summary>
        public const string OwnerKey = "VikingSkills";
        /// <summary>
        /// Makes Init idempotent. A second call returns at once, so the handlers below are
        /// subscribed only once and each event applies its effects once.
        /// </summary>
        private static bool _initialized;

        public static void Init()
        {
            if (_initialized) return;
            _initialized = true;

            // Register keystone status effects on startup
            VikingSkillsStatusEffects.Init();

            // Listen for dynamic state changes to keep the player's keystone modifiers up to date
            KeystoneManager.OnKeystonesChanged += () =>
            {
                // This event carries no player argument, so only the local player is resynced, and
                // only when one exists.
                if (Player.m_localPlayer != null)
                {
                    SyncPlayer(Player.m_localPlayer);
                }
            };

            SkillEvents.OnSkillLevelChanged += (player, skill, level) =>
            {
                // Level changes for any player other than the local one are ignored and trigger no
                // sync.
                if (player != null && player == Player.m_localPlayer)
                {
                    SyncPlayer(player);
                }
            };

            // Event hooks for on-kill effects
            DamagePipeline.OnKill += (attacker, victim, ctx) =>
            {
                // Every combat handler below first checks that the acting player is the local one,
                // so effects are applied only for this client's own player.
                if (attacker is Player player && player == Player.m_localPlayer)
                {
                    // knife-100 Flurry
                    if (KeystoneManager.HasKeystone(player, "knife_100_flurry"))
                    {
                        // Flurry is applied on every kill, with no cooldown. Every Apply call in
                        // this method passes the same 1 and -1f arguments.
                        StatusEffectRegistry.Apply(player, "SE_VS_Flurry", 1, -1f);
                    }

                    // sneak-100 Shadowveil
                    if (KeystoneManager.HasKeystone(player, "sneak_100_shadow") && ctx.Flags.HasFlag(DamageFlags.SneakAttack))
                    {
                        // This is reached only when the killing blow's context carries the
                        // SneakAttack flag. Other kills with this keystone grant nothing.
                        StatusEffectRegistry.Apply(player, "SE_VS_Shadowveil", 1, -1f);
                    }
                }
            };

            // Event hooks for on-parry effects
            DamagePipeline.OnParry += (defender, attacker, hit) =>
            {
                if (defender is Player player && player == Player.m_localPlayer)
                {
                    // block-40 Riposte
                    if (KeystoneManager.HasKeystone(player, "block_40_riposte"))
                    {
                        // A parry applies the same SE_EmpoweredStrike as the dodge Counter below,
                        // but here there is no cooldown gate.
                        StatusEffectRegistry.Apply(player, "SE_EmpoweredStrike", 1, -1f);
                    }
                }
            };

            // Event hooks for on-dodge effects
            DamagePipeline.OnDodge += (defender, attacker, hit) =>
            {
                if (defender is Player player && player == Player.m_localPlayer)
                {
                    // dodge-20 Counter
                    if (KeystoneManager.HasKeystone(player, "dodge_20_counter"))
                    {
                        // TryTrigger gates this proc under the key VS_DodgeCounter with 3f. When
                        // it returns false, the dodge gives no empowered strike, but Windrunner
                        // and Stoneguard below are still checked independently.
                        if (ProcCooldownManager.TryTrigger(player, "VS_DodgeCounter", 3f))
                        {
                            StatusEffectRegistry.Apply(player, "SE_EmpoweredStrike", 1, -1f);
                        }
                    }

                    // dodge-40 Windrunner
                    if (KeystoneManager.HasKeystone(player, "dodge_40_wind"))
                    {
                        // The three dodge keystone checks do not exclude each other, so a single
                        // dodge can grant Counter, Windrunner and Stoneguard together.
                        StatusEffectRegistry.Apply(player, "SE_VS_Windrunner", 1, -1f);
                    }

                    // dodge-100 Stoneguard
                    if (KeystoneManager.HasKeystone(player, "dodge_100_stone"))
                    {
                        StatusEffectRegistry.Apply(player, "SE_VS_StoneGuard", 1, -1f);
                    }
                }
            };

            // Event hooks for on-crit effects
            DamagePipeline.OnCriticalHit += (attacker, target, ctx) =>
            {
                if (attacker is Player player && player == Player.m_localPlayer)
                {
                    // sword-40 Severing Gash
                    if (KeystoneManager.HasKeystone(player, "sword_40_bleed"))
                    {
                        // The sword and crossbow bleed checks are separate. A player holding both
                        // applies SE_Bleed twice on one crit, once with 25f and 10f and once with
                        // 20f and 8f.
                        DamagePipeline.ApplyOnHitStatus(attacker, target, "SE_Bleed", 25f, 10f);
                    }
                    // crossbow-40 Barbed Quarrel
                    if (KeystoneManager.HasKeystone(player, "crossbow_40_bleed"))
                    {
                        DamagePipeline.ApplyOnHitStatus(attacker, target, "SE_Bleed", 20f, 8f);
                    }
                }
            };

            // Event hooks for on-stagger effects
            DamagePipeline.OnCauseStagger += (attacker, target, ctx) =>
            {
                if (attacker is Player player && player == Player.m_localPlayer)
                {
                    // club-40 Concussive Sunder
                    if (KeystoneManager.HasKeystone(player, "club_40_sunder"))
                    {
                        // This runs on every stagger the local player causes, with no cooldown
                        // gate.
                        DamagePipeline.ApplyOnHitStatus(attacker, target, "SE_Vulnerable", 0.10f, 6f);
                    }
                }
            };

            // Event hooks for on-hit taken effects
            DamagePipeline.OnHitTaken += (ctx) =>
            {
                // Here the player is taken from ctx.Target, the one being hit, rather than from an
                // attacker argument as in the handlers above.
                if (ctx.Target is Player player && player == Player.m_localPlayer)
                {
                    // unarmed-100 Adrenaline
                    if (KeystoneManager.HasKeystone(player, "unarmed_100_adren"))
                    {
                        // Adrenaline and Fortress use separate cooldown keys, 15f and 10f, so one
                        // hit can trigger both when both are ready.
                        if (ProcCooldownManager.TryTrigger(player, "VS_AdrenalineSurge", 15f))
                        {
                            StatusEffectRegistry.Apply(player, "SE_VS_Adrenaline", 1, -1f);
                        }
                    }

                    // block-60 Fortress
                    if (KeystoneManager.HasKeystone(player, "block_60_fort"))
                    {
                        if (ProcCooldownManager.TryTrigger(player, "VS_FortressGuard", 10f))
                        {
                            StatusEffectRegistry.Apply(player, "SE_Fortified", 1, -1f);
                        }
                    }
                }
            };

            // Register global tooltip line provider listing the active special keystones for an item's skill
            TooltipEngine.RegisterLineProvider((ItemDrop.ItemData item, Player player) =>
            {
                // Returning null means this provider adds no lines. That happens for missing item
                // data or a null player, and for the two empty cases below. The 10 after the
                // lambda is passed to RegisterLineProvider with it.
                if (item?.m_shared == null || player == null) return null;

                // Narrow to keystones whose skill matches this specific item type
                Skills.SkillType skillType = item.m_shared.m_skillType;
                // Keystones are chosen by the item's m_skillType, so, for example, a sword tooltip
                // shows only sword keystones.
                var activeKeystones = KeystoneManager.GetActiveKeystones(player, skillType);
                if (activeKeystones.Count == 0) return null;

                // Only keystones flagged IsSpecialMechanic are listed; any other active keystone
                // is left out of the tooltip.
                var specialKeystones = activeKeystones.FindAll(k => k.IsSpecialMechanic);
                if (specialKeystones.Count == 0) return null;

                var lines = new List<string>(specialKeystones.Count);
                foreach (var k in specialKeystones)
                {
                    // Each line shows the keystone name in gold and its description in grey, using
                    // rich-text color tags.
                    lines.Add($"<color=#FFD700>{k.Name}</color>: <color=#CCCCCC>{k.Description}</color>");
                }

                return lines;
            }, 10);

            // Register custom category to character sheet glossary panel
            CharacterStatsGlossaryPanel.RegisterCustomCategory("Socketed Runic Keystones", (player) =>
            {
                // The player's entries are built skill by skill. The category title and the 25
                // after this lambda are both passed to RegisterCustomCategory.
                var entries = new List<string>();
                // Used to leave the leading line break off the first skill header, so only headers
                // after the first begin with an extra break.
                bool first = true;
                // This loop walks every enum value, including None and All, which SyncPlayer
                // skips. Any skill with no active keystones produces no header or lines.
                foreach (Skills.SkillType skillType in Enum.GetValues(typeof(Skills.SkillType)))
                {
                    var keystones = KeystoneManager.GetActiveKeystones(player, skillType);
                    if (keystones.Count == 0) continue;

                    string prefix = first ? "" : "\n";
                    entries.Add($"{prefix}• <color=#E0E0E0><b>{GetSkillDisplayName(skillType)}</b>:</color>");
                    first = false;

                    foreach (var k in keystones)
                    {
                        // An empty or whitespace description drops the colon and text, leaving
                        // only the name and milestone level, e.g. a name followed by "(Lv 40)".
                        string desc = string.IsNullOrWhiteSpace(k.Description) ? string.Empty : $": <color=#CCCCCC>{k.Description}</color>";
                        entries.Add($"    <color=#FFD700>{k.Name}</color> <color=#888888>(Lv {k.MilestoneLevel})</color>{desc}");
                    }
                }
                // When no skill has an active keystone, the list is returned empty.
                return entries;
            }, 25);
        }

        /// <summary>
        /// Gives spaced names for three skill types. Every other value falls back to its enum name,
        /// so Swords stays "Swords". The result is used for the character-sheet headers and for
        /// each modifier source name in SyncPlayer.
        /// </summary>
        public static string GetSkillDisplayName(Skills.SkillType skill)
        {
            return skill switch
            {
                Skills.SkillType.ElementalMagic => "Elemental Magic",
                Skills.SkillType.BloodMagic     => "Blood Magic",
                Skills.SkillType.WoodCutting    => "Woodcutting",
                _                               => skill.ToString(),
            };
        }

        /// <summary>
        /// Builds the player's complete modifier list from scratch and submits it in one call at
        /// the end. It returns early, submitting nothing, when the player is null, the mod is
        /// disabled, or the skills object or its skill list is null.
        /// </summary>
        public static void SyncPlayer(Player player)
        {
            if (player == null || !ModConfig.ModEnabled.Value) return;

            // 64 is only the starting capacity; the list grows as skills add modifiers.
            var allModifiers = new List<StatModifier>(64);
            var skills = player.GetSkills();
            if (skills == null) return;

            var skillDefList = skills.GetSkillList();
            if (skillDefList == null) return;

            foreach (Skills.SkillType skill in Enum.GetValues(typeof(Skills.SkillType)))
            {
                // Skip sentinel values and values without a registered skill definition.
                if (skill == Skills.SkillType.None || skill == Skills.SkillType.All)
                    continue;
                // Enum values with no matching entry in the player's skill list contribute
                // nothing, even if keystones exist for them.
                if (skillDefList.Find(sd => sd.m_info != null && sd.m_info.m_skill == skill) == null)
                    continue;

                float effectiveLevel = skills.GetSkillLevel(skill);
                var activeKeystones = KeystoneManager.GetActiveKeystones(player, skill);

                // A skill is processed only if its level is above 0.001 or it has at least one
                // active keystone. A keystone-only skill at level 0 adds its keystone modifiers
                // but no minor runes.
                if (effectiveLevel <= 0.001f && activeKeystones.Count == 0)
                    continue;

                // Collect all raw modifiers for this skill into a list before accumulating per tier
                var rawModifiers = new List<StatModifier>();

                // Automatic Tick Minor Rune independent linear formula
                if (effectiveLevel > 0.001f)
                {
                    // Counts completed tens of levels for the step bonus. For example, level 37.5
                    // gives floor(3.75) = 3, which is added as 3 times the per-ten rate on top of
                    // the linear part.
                    int autoTenTicks = Mathf.FloorToInt(effectiveLevel / 10f);
                    CollectMinorRunes(skill, effectiveLevel, autoTenTicks, rawModifiers);
                }

                // A keystone with a null Modifiers delegate, or one whose delegate returns null,
                // adds nothing. The delegate receives the player and OwnerKey.
                foreach (var k in activeKeystones)
                {
                    if (k.Modifiers != null)
                    {
                        var mods = k.Modifiers(player, OwnerKey);
                        if (mods != null)
                        {
                            rawModifiers.AddRange(mods);
                        }
                    }
                }

                // For example, BloodMagic gives "Blood Magic - VikingSkills". Every merged
                // modifier for this skill carries that source name instead of "Minor Runes" or a
                // keystone's own name.
                string sourceName = GetSkillDisplayName(skill) + " - VikingSkills";
                // Merging happens per skill, not across skills. Farming and Crafting both add
                // MaterialRefundPercent, and they end up as two separate modifiers with different
                // source names.
                AccumulateAndAddModifiers(rawModifiers, sourceName, allModifiers);
            }

            // This is called once, after every skill is processed, with the combined list and
            // OwnerKey. When no skill qualified, the list passed is empty.
            CharacterStatManager.ReplaceModifiersByOwner(player, OwnerKey, allModifiers);
        }

        /// <summary>
        /// Groups raw modifiers by (StatType, Tier), sums/multiplies their values,
        /// then emits one consolidated StatModifier per group, preserving tier semantics.
        /// </summary>
        private static void AccumulateAndAddModifiers(List<StatModifier> rawModifiers, string sourceName, List<StatModifier> outputList)
        {
            // With no raw modifiers, nothing is appended to outputList.
            if (rawModifiers.Count == 0) return;

            // Group by (StatType, Tier)
            var grouped = new Dictionary<(CharacterStatType, ModifierTier), float>();
            foreach (var mod in rawModifiers)
            {
                var key = (mod.StatType, mod.Tier);
                // A new group starts from its tier's identity value: 1 for Multiplier, so products
                // work, and 0 for every other tier, so sums work.
                if (!grouped.TryGetValue(key, out float current))
                    current = mod.Tier == ModifierTier.Multiplier ? 1.0f : 0.0f;

                // For example, Multiplier values 1.2 and 1.1 give 1.2 × 1.1 = 1.32, while
                // Increased values 0.05 and 0.02 give 0.07.
                if (mod.Tier == ModifierTier.Multiplier)
                    current *= mod.Value;
                else
                    current += mod.Value;

                grouped[key] = current;
            }

            // Emit one StatModifier per consolidated group
            foreach (var kvp in grouped)
            {
                var (statType, tier) = kvp.Key;
                float total = kvp.Value;

                // Groups that net to no change are dropped: multipliers within 0.0001 of 1, and
                // other tiers within 0.0001 of 0. For example, +0.05 and -0.05 on the same stat
                // and tier cancel and emit nothing.
                if (tier == ModifierTier.Multiplier && Mathf.Abs(total - 1.0f) <= 0.0001f)
                    continue;
                if (tier != ModifierTier.Multiplier && Mathf.Abs(total) <= 0.0001f)
                    continue;

                // Base is built with the constructor directly. Any tier other than Base, Increased
                // or Multiplier is emitted as Increased, carrying its already-summed value.
                StatModifier result = tier switch
                {
                    ModifierTier.Base       => new StatModifier(statType, ModifierTier.Base, total, sourceName, null, OwnerKey),
                    ModifierTier.Increased  => StatModifier.Increased(statType, total, sourceName, null, OwnerKey),
                    ModifierTier.Multiplier => StatModifier.Multiplier(statType, total, sourceName, null, OwnerKey),
                    _                       => StatModifier.Increased(statType, total, sourceName, null, OwnerKey),
                };
                outputList.Add(result);
            }
        }

        /// <summary>
        /// Appends the level-driven modifiers for one skill. All of them are Increased tier except
        /// the Base JumpForce entry. Most movement and combat stats use level × rate plus
        /// autoTenTicks × bonus. For example, Swords at level 50 gives damage 50 × 0.005 + 5 × 0.02
        /// = 0.35 and attack speed 50 × 0.002 + 5 × 0.02 = 0.20. Skill types with no case add
        /// nothing.
        /// </summary>
        private static void CollectMinorRunes(Skills.SkillType skill, float level, int autoTenTicks, List<StatModifier> modifiers)
        {
            switch (skill)
            {
                case Skills.SkillType.Swords:
                    modifiers.Add(StatModifier.Increased(CharacterStatType.SwordDamagePercent, (level * 0.005f) + (autoTenTicks * 0.02f), "Minor Runes", null, OwnerKey));
                    modifiers.Add(StatModifier.Increased(CharacterStatType.SwordAttackSpeedPercent, (level * 0.002f) + (autoTenTicks * 0.02f), "Minor Runes", null, OwnerKey));
                    break;
                case Skills.SkillType.Axes:
                    modifiers.Add(StatModifier.Increased(CharacterStatType.AxeDamagePercent, (level * 0.005f) + (autoTenTicks * 0.02f), "Minor Runes", null, OwnerKey));
                    modifiers.Add(StatModifier.Increased(CharacterStatType.AxeAttackSpeedPercent, (level * 0.002f) + (autoTenTicks * 0.02f), "Minor Runes", null, OwnerKey));
                    break;
                case Skills.SkillType.Spears:
                    modifiers.Add(StatModifier.Increased(CharacterStatType.SpearDamagePercent, (level * 0.005f) + (autoTenTicks * 0.02f), "Minor Runes", null, OwnerKey));
                    modifiers.Add(StatModifier.Increased(CharacterStatType.SpearAttackSpeedPercent, (level * 0.002f) + (autoTenTicks * 0.02f), "Minor Runes", null, OwnerKey));
                    break;
                case Skills.SkillType.Knives:
                    modifiers.Add(StatModifier.Increased(CharacterStatType.KnifeDamagePercent, (level * 0.005f) + (autoTenTicks * 0.02f), "Minor Runes", null, OwnerKey));
                    modifiers.Add(StatModifier.Increased(CharacterStatType.KnifeAttackSpeedPercent, (level * 0.002f) + (autoTenTicks * 0.02f), "Minor Runes", null, OwnerKey));
                    break;
                case Skills.SkillType.Polearms:
                    modifiers.Add(StatModifier.Increased(CharacterStatType.PolearmDamagePercent, (level * 0.005f) + (autoTenTicks * 0.02f), "Minor Runes", null, OwnerKey));
                    modifiers.Add(StatModifier.Increased(CharacterStatType.PolearmAttackSpeedPercent, (level * 0.002f) + (autoTenTicks * 0.02f), "Minor Runes", null, OwnerKey));
                    break;
                case Skills.SkillType.Bows:
                    modifiers.Add(StatModifier.Increased(CharacterStatType.BowDamagePercent, (level * 0.005f) + (autoTenTicks * 0.02f), "Minor Runes", null, OwnerKey));
                    modifiers.Add(StatModifier.Increased(CharacterStatType.BowAttackSpeedPercent, (level * 0.002f) + (autoTenTicks * 0.02f), "Minor Runes", null, OwnerKey));
                    // Draw speed has no per-ten term, so level 40 gives 40 × 0.003 = 0.12.
                    modifiers.Add(StatModifier.Increased(CharacterStatType.BowDrawSpeedPercent, level * 0.003f, "Minor Runes", null, OwnerKey));
                    break;
                case Skills.SkillType.Crossbows:
                    modifiers.Add(StatModifier.Increased(CharacterStatType.CrossbowDamagePercent, (level * 0.005f) + (autoTenTicks * 0.02f), "Minor Runes", null, OwnerKey));
                    modifiers.Add(StatModifier.Increased(CharacterStatType.CrossbowAttackSpeedPercent, (level * 0.002f) + (autoTenTicks * 0.02f), "Minor Runes", null, OwnerKey));
                    modifiers.Add(StatModifier.Increased(CharacterStatType.CrossbowReloadSpeedPercent, level * 0.003f, "Minor Runes", null, OwnerKey));
                    break;
                case Skills.SkillType.Unarmed:
                    modifiers.Add(StatModifier.Increased(CharacterStatType.UnarmedDamagePercent, (level * 0.005f) + (autoTenTicks * 0.02f), "Minor Runes", null, OwnerKey));
                    modifiers.Add(StatModifier.Increased(CharacterStatType.UnarmedAttackSpeedPercent, (level * 0.002f) + (autoTenTicks * 0.02f), "Minor Runes", null, OwnerKey));
                    break;
                case Skills.SkillType.Clubs:
                    modifiers.Add(StatModifier.Increased(CharacterStatType.ClubDamagePercent, (level * 0.005f) + (autoTenTicks * 0.02f), "Minor Runes", null, OwnerKey));
                    modifiers.Add(StatModifier.Increased(CharacterStatType.ClubAttackSpeedPercent, (level * 0.002f) + (autoTenTicks * 0.02f), "Minor Runes", null, OwnerKey));
                    break;
                case Skills.SkillType.Blocking:
                    // Blocking uses smaller rates on both terms. Level 30 gives 30 × 0.002 + 3 ×
                    // 0.01 = 0.09 for each of its two stats.
                    modifiers.Add(StatModifier.Increased(CharacterStatType.BlockPowerPercent, (level * 0.002f) + (autoTenTicks * 0.01f), "Minor Runes", null, OwnerKey));
                    modifiers.Add(StatModifier.Increased(CharacterStatType.StaminaRegenPercent, (level * 0.002f) + (autoTenTicks * 0.01f), "Minor Runes", null, OwnerKey));
                    break;
                case Skills.SkillType.Run:
                    // Stamina-drain stats here, like the Swim and Ride ones, are linear only;
                    // level 100 gives 100 × 0.001 = 0.1.
                    modifiers.Add(StatModifier.Increased(CharacterStatType.RunStaminaDrainPercent, level * 0.001f, "Minor Runes", null, OwnerKey));
                    modifiers.Add(StatModifier.Increased(CharacterStatType.RunSpeedPercent, (level * 0.004f) + (autoTenTicks * 0.02f), "Minor Runes", null, OwnerKey));
                    break;
                case Skills.SkillType.Dodge:
                    modifiers.Add(StatModifier.Increased(CharacterStatType.DodgeDistancePercent, (level * 0.004f) + (autoTenTicks * 0.02f), "Minor Runes", null, OwnerKey));
                    break;
                case Skills.SkillType.ElementalMagic:
                    modifiers.Add(StatModifier.Increased(CharacterStatType.ElementalMagicDamagePercent, (level * 0.005f) + (autoTenTicks * 0.02f), "Minor Runes", null, OwnerKey));
                    modifiers.Add(StatModifier.Increased(CharacterStatType.ManaCostReductionPercent, (level * 0.002f) + (autoTenTicks * 0.02f), "Minor Runes", null, OwnerKey));
                    break;
                case Skills.SkillType.BloodMagic:
                    // BloodMagic damage uses 0.002 per level, where the other damage stats in this
                    // switch use 0.005.
                    modifiers.Add(StatModifier.Increased(CharacterStatType.BloodMagicDamagePercent, (level * 0.002f) + (autoTenTicks * 0.02f), "Minor Runes", null, OwnerKey));
                    modifiers.Add(StatModifier.Increased(CharacterStatType.BloodWoundDotPercent, (level * 0.002f) + (autoTenTicks * 0.02f), "Minor Runes", null, OwnerKey));
                    break;
                case Skills.SkillType.Jump:
                    // JumpForce is the only Base-tier entry here, so AccumulateAndAddModifiers
                    // sums it in its own group as a flat value, apart from the Increased jump
                    // height. Level 20 gives 20 × 0.003 = 0.06.
                    modifiers.Add(new StatModifier(CharacterStatType.JumpForce, ModifierTier.Base, level * 0.003f, "Minor Runes", null, OwnerKey));
                    modifiers.Add(StatModifier.Increased(CharacterStatType.JumpHeightPercent, (level * 0.004f) + (autoTenTicks * 0.02f), "Minor Runes", null, OwnerKey));
                    break;
                case Skills.SkillType.Swim:
                    modifiers.Add(StatModifier.Increased(CharacterStatType.SwimStaminaDrainPercent, level * 0.002f, "Minor Runes", null, OwnerKey));
                    modifiers.Add(StatModifier.Increased(CharacterStatType.SwimSpeedPercent, (level * 0.004f) + (autoTenTicks * 0.02f), "Minor Runes", null, OwnerKey));
                    break;
                case Skills.SkillType.Sneak:
                    modifiers.Add(StatModifier.Increased(CharacterStatType.SneakReducePercent, level * 0.003f, "Minor Runes", null, OwnerKey));
                    modifiers.Add(StatModifier.Increased(CharacterStatType.SneakSpeedPercent, (level * 0.004f) + (autoTenTicks * 0.02f), "Minor Runes", null, OwnerKey));
                    break;
                case Skills.SkillType.Ride:
                    modifiers.Add(StatModifier.Increased(CharacterStatType.HorseStaminaPercent, level * 0.001f, "Minor Runes", null, OwnerKey));
                    modifiers.Add(StatModifier.Increased(CharacterStatType.MountSpeedPercent, (level * 0.004f) + (autoTenTicks * 0.02f), "Minor Runes", null, OwnerKey));
                    break;
                case Skills.SkillType.WoodCutting:
                    // Gathering and crafting skills never use autoTenTicks; their bonuses grow
                    // linearly with level only.
                    modifiers.Add(StatModifier.Increased(CharacterStatType.ChopSpeedPercent, level * 0.003f, "Minor Runes", null, OwnerKey));
                    modifiers.Add(StatModifier.Increased(CharacterStatType.ChopYieldPercent, level * 0.001f, "Minor Runes", null, OwnerKey));
                    break;
                case Skills.SkillType.Pickaxes:
                    modifiers.Add(StatModifier.Increased(CharacterStatType.MineSpeedPercent, level * 0.003f, "Minor Runes", null, OwnerKey));
                    modifiers.Add(StatModifier.Increased(CharacterStatType.MineYieldPercent, level * 0.001f, "Minor Runes", null, OwnerKey));
                    break;
                case Skills.SkillType.Fishing:
                    modifiers.Add(StatModifier.Increased(CharacterStatType.FishYieldPercent, level * 0.004f, "Minor Runes", null, OwnerKey));
                    break;
                case Skills.SkillType.Cooking:
                    modifiers.Add(StatModifier.Increased(CharacterStatType.CookingYieldPercent, level * 0.001f, "Minor Runes", null, OwnerKey));
                    // Cooking adds the same 0.001 per level to both yield and time, so level 100
                    // gives 0.1 to each.
                    modifiers.Add(StatModifier.Increased(CharacterStatType.CookingTimePercent, level * 0.001f, "Minor Runes", null, OwnerKey));
                    break;
                case Skills.SkillType.Farming:
                    modifiers.Add(StatModifier.Increased(CharacterStatType.MaterialRefundPercent, level * 0.002f, "Minor Runes", null, OwnerKey));
                    modifiers.Add(StatModifier.Increased(CharacterStatType.HarvestYieldPercent, level * 0.001f, "Minor Runes", null, OwnerKey));
                    break;
                case Skills.SkillType.Crafting:
                    modifiers.Add(StatModifier.Increased(CharacterStatType.MaterialRefundPercent, level * 0.002f, "Minor Runes", null, OwnerKey));
                    modifiers.Add(StatModifier.Increased(CharacterStatType.CraftingYieldPercent, level * 0.001f, "Minor Runes", null, OwnerKey));
                    break;
            }
        }
    }
}
