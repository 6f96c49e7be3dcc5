/*
 * Exercises keystone effects for a player spawned with Swords 85 and Jump 70. Stat modifiers owned
 * by the keystone adapter must follow spawn, keystone selection and level-ups. Proc keystones must
 * apply status effects on kill, parry, dodge, critical hit, stagger and hits taken, and each proc
 * keeps its own cooldown measured against Time.time. Item tooltips and the stat glossary must list
 * the chosen keystones. Most tests store choices straight into the player's custom data, which
 * skips the hearth and level checks, so choices above the current skill level can exist.
 */
using System.Linq;
using UnityEngine;
using VikingLib.Combat;
using VikingLib.Stats;
using VikingLib.StatusEffects;
using VikingLib.UI;
using VikingLib.UI.Tooltip;
using VikingSkills.Configuration;
using VikingSkills.Keystones;
using VikingSkills.Services;
using Xunit;

namespace VikingSkills.Tests
{
    public class KeystoneEffectsTests : PluginTest
    {
        private readonly Player _player;
        /// <summary>
        /// Plain Character used as the party opposite the player in every raised damage event.
        /// </summary>
        private readonly Character _enemy = new GameObject("Greyling").AddComponent<Character>();

        public KeystoneEffectsTests()
        {
            _player = Host.SpawnPlayer((Skills.SkillType.Swords, 85f), (Skills.SkillType.Jump, 70f));
        }

        /// <summary>
        /// Writes the keystone id under the key KeystoneManager uses. It does no level or hearth
        /// check and no stat resync, so tests that need modifiers call SyncPlayer themselves.
        /// </summary>
        private void Choose(Skills.SkillType skill, int milestone, string id) =>
            _player.m_customData[KeystoneManager.GetKey(skill, milestone)] = id;

        /// <summary>
        /// Returns the single modifier the keystone adapter owns for the stat, or null when there
        /// is none. SingleOrDefault throws if two exist, so this also checks that per-stat values
        /// are merged.
        /// </summary>
        private StatModifier Modifier(CharacterStatType stat) =>
            CharacterStatManager.GetModifiersByOwner(_player, KeystoneStatAdapter.OwnerKey).SingleOrDefault(m => m.StatType == stat);

        /// <summary>
        /// Returns the active effect of that name on the character, or null when none is active.
        /// </summary>
        private ActiveStatusEffect Effect(Character character, string name) => StatusEffectRegistry.GetActive(character, name);

        [Fact]
        public void StatsSyncOnSpawnKeystoneChangeAndLevelUp()
        {
            StatModifier runes = Modifier(CharacterStatType.SwordDamagePercent);
            Assert.Equal(ModifierTier.Increased, runes.Tier);
            // At level 85 the expected value is 0.5% per level plus 2% for each of 8 tenth levels:
            // 0.425 + 0.16 = 0.585.
            Assert.Equal(85f * 0.005f + 8 * 0.02f, runes.Value, 4);
            Assert.Equal("Swords - VikingSkills", runes.SourceName);

            // Hearth attunement is switched off so that SelectKeystone succeeds without rest or
            // comfort.
            ModConfig.EnableHearthsideAttunement.Value = false;
            KeystoneManager.SelectKeystone(_player, Skills.SkillType.Swords, 60, "sword_60_dmg");
            Assert.Equal(0.1f, Modifier(CharacterStatType.SwordsDamageBonus).Value, 4);

            // With the accumulator set high, one RaiseSkill takes Swords to 86. The per-level part
            // grows to 0.43 while the 8 tenth levels stay, giving 0.59.
            _player.GetSkills().GetSkill(Skills.SkillType.Swords).m_accumulator = 85.5f;
            _player.GetSkills().RaiseSkill(Skills.SkillType.Swords);
            Assert.Equal(86f * 0.005f + 8 * 0.02f, Modifier(CharacterStatType.SwordDamagePercent).Value, 4);
        }

        [Fact]
        public void ModifiersAddUpPerSkillStatAndTierAndLeaveOutUnreachedChoices()
        {
            Choose(Skills.SkillType.Swords, 60, "sword_60_dmg");
            Choose(Skills.SkillType.Swords, 80, "sword_80_master");
            Choose(Skills.SkillType.Swords, 100, "sword_100_apex");
            Choose(Skills.SkillType.Jump, 40, "jump_40_fall");
            Choose(Skills.SkillType.Jump, 60, "jump_60_fall");
            Choose(Skills.SkillType.Axes, 60, "axe_60_kill");
            // Axes is set to 60 after the choice is stored so that the 60 choice counts as
            // reached. SyncPlayer then picks up every stored choice at once.
            _player.GetSkills().GetSkill(Skills.SkillType.Axes).m_level = 60f;
            KeystoneStatAdapter.SyncPlayer(_player);

            // Only the reached sword choices, 60 and 80, add up to 0.18, and the 60 one alone
            // gives 0.1 as the test above shows. sword_100_apex is left out at level 85.
            Assert.Equal(0.18f, Modifier(CharacterStatType.SwordsDamageBonus).Value, 4);
            Assert.Null(Modifier(CharacterStatType.MeleeAttackSpeed));
            // Both jump choices feed one multiplier-tier fall damage modifier of 0.68 rather than
            // producing two modifiers.
            StatModifier fall = Modifier(CharacterStatType.FallDamageMultiplier);
            Assert.Equal(ModifierTier.Multiplier, fall.Tier);
            Assert.Equal(0.68f, fall.Value, 4);
            StatModifier onKill = Modifier(CharacterStatType.HealthOnKill);
            Assert.Equal(ModifierTier.Base, onKill.Tier);
            Assert.Equal(5f, onKill.Value);
        }

        [Fact]
        public void ProcsApplyTheirEffectsForTheLocalPlayerWithTheKeystone()
        {
            Choose(Skills.SkillType.Knives, 100, "knife_100_flurry");
            Choose(Skills.SkillType.Sneak, 100, "sneak_100_shadow");
            Choose(Skills.SkillType.Blocking, 40, "block_40_riposte");
            Choose(Skills.SkillType.Dodge, 40, "dodge_40_wind");
            Choose(Skills.SkillType.Dodge, 100, "dodge_100_stone");
            Choose(Skills.SkillType.Clubs, 40, "club_40_sunder");
            Choose(Skills.SkillType.Swords, 40, "sword_40_bleed");
            Choose(Skills.SkillType.Unarmed, 100, "unarmed_100_adren");

            DamagePipeline.RaiseKill(new DamageContext { Attacker = _player, Target = _enemy });
            Assert.Equal(8f, Effect(_player, "SE_VS_Flurry").ExpiresAt);
            // A plain kill leaves Shadowveil off. Only a kill flagged SneakAttack grants it.
            Assert.Null(Effect(_player, "SE_VS_Shadowveil"));
            DamagePipeline.RaiseKill(new DamageContext { Attacker = _player, Target = _enemy, Flags = DamageFlags.SneakAttack });
            Assert.Equal(8f, Effect(_player, "SE_VS_Shadowveil").ExpiresAt);

            DamagePipeline.RaiseParry(_player, _enemy, new HitData());
            Assert.NotNull(Effect(_player, "SE_EmpoweredStrike"));
            // A single dodge triggers both dodge keystones, and each effect gets its own expiry.
            DamagePipeline.RaiseDodge(_player, _enemy, new HitData());
            Assert.Equal(6f, Effect(_player, "SE_VS_Windrunner").ExpiresAt);
            Assert.Equal(4f, Effect(_player, "SE_VS_StoneGuard").ExpiresAt);

            DamagePipeline.RaiseCriticalHit(new DamageContext { Attacker = _player, Target = _enemy });
            // A critical hit with sword_40_bleed puts Bleed on the target with power 25, expiring
            // at 10. A stagger then marks the target Vulnerable at 0.10.
            Assert.Equal(25f, Effect(_enemy, "SE_Bleed").Power);
            Assert.Equal(10f, Effect(_enemy, "SE_Bleed").ExpiresAt);
            DamagePipeline.RaiseCauseStagger(new DamageContext { Attacker = _player, Target = _enemy });
            Assert.Equal(0.10f, Effect(_enemy, "SE_Vulnerable").Power);
            DamagePipeline.RaiseHitTaken(new DamageContext { Attacker = _enemy, Target = _player });
            Assert.Equal(5f, Effect(_player, "SE_VS_Adrenaline").ExpiresAt);
            // No Fortified keystone is chosen here, so only Adrenaline fires on the hit taken.
            Assert.Null(Effect(_player, "SE_Fortified"));

            // A player created directly rather than through the host gets no Flurry even with the
            // keystone stored, so procs fire only for the spawned player.
            Player other = new GameObject("Other").AddComponent<Player>();
            other.m_customData[KeystoneManager.GetKey(Skills.SkillType.Knives, 100)] = "knife_100_flurry";
            DamagePipeline.RaiseKill(new DamageContext { Attacker = other, Target = _enemy });
            Assert.Null(Effect(other, "SE_VS_Flurry"));
        }

        [Fact]
        public void ProcCooldownsHoldEachProcBackSeparately()
        {
            Choose(Skills.SkillType.Dodge, 20, "dodge_20_counter");
            Choose(Skills.SkillType.Unarmed, 100, "unarmed_100_adren");
            Choose(Skills.SkillType.Blocking, 60, "block_60_fort");
            Choose(Skills.SkillType.Crossbows, 40, "crossbow_40_bleed");

            DamagePipeline.RaiseDodge(_player, _enemy, new HitData());
            // The first hit taken starts the hit-taken cooldowns, while the first dodge gave an
            // EmpoweredStrike expiring at 5.
            DamagePipeline.RaiseHitTaken(new DamageContext { Attacker = _enemy, Target = _player });
            // At 2.9 the dodge counter is still cooling down and its expiry stays 5. At 3 it fires
            // again and expires at 3 + 5 = 8, so its cooldown ends between 2.9 and 3.
            Time.time = 2.9f;
            DamagePipeline.RaiseDodge(_player, _enemy, new HitData());
            Assert.Equal(5f, Effect(_player, "SE_EmpoweredStrike").ExpiresAt);
            Time.time = 3f;
            DamagePipeline.RaiseDodge(_player, _enemy, new HitData());
            Assert.Equal(8f, Effect(_player, "SE_EmpoweredStrike").ExpiresAt);

            // At 10 Fortified fires (expiring at 15) but Adrenaline does not, which shows each
            // proc runs on its own timer. Adrenaline fires again at 15 and expires at 20.
            Time.time = 10f;
            DamagePipeline.RaiseHitTaken(new DamageContext { Attacker = _enemy, Target = _player });
            Assert.Equal(15f, Effect(_player, "SE_Fortified").ExpiresAt);
            Assert.Null(Effect(_player, "SE_VS_Adrenaline"));
            Time.time = 15f;
            DamagePipeline.RaiseHitTaken(new DamageContext { Attacker = _enemy, Target = _player });
            Assert.Equal(20f, Effect(_player, "SE_VS_Adrenaline").ExpiresAt);

            // Bleed from crossbow_40_bleed has power 20 and lasts 8 seconds, so 15 + 8 = 23. This
            // differs from the sword bleed's 25 and 10.
            DamagePipeline.RaiseCriticalHit(new DamageContext { Attacker = _player, Target = _enemy });
            Assert.Equal(20f, Effect(_enemy, "SE_Bleed").Power);
            Assert.Equal(23f, Effect(_enemy, "SE_Bleed").ExpiresAt);
        }

        [Fact]
        public void ItemTooltipAndGlossaryListTheChosenKeystones()
        {
            Choose(Skills.SkillType.Swords, 20, "sword_20_eff");
            Choose(Skills.SkillType.Swords, 40, "sword_40_bleed");
            var sword = new ItemDrop.ItemData();
            sword.m_shared.m_skillType = Skills.SkillType.Swords;

            // Only the Severing Gash line appears for a sword, even though two sword keystones are
            // stored. An axe gets no lines because no axe keystone is chosen.
            Assert.Equal(new[] { "<color=#FFD700>Severing Gash</color>: <color=#CCCCCC>Critical hits with swords inflict bleeding wounds over 10s.</color>" },
                TooltipEngine.GetLines(sword, _player));
            var axe = new ItemDrop.ItemData();
            axe.m_shared.m_skillType = Skills.SkillType.Axes;
            Assert.Empty(TooltipEngine.GetLines(axe, _player));

            // The glossary category gives a heading line naming Swords, then one line per chosen
            // keystone, with the level 40 keystone last and its level shown.
            var lines = CharacterStatsGlossaryPanel.GetCategoryLines("Socketed Runic Keystones", _player);
            Assert.Equal(3, lines.Count);
            Assert.Contains("Swords", lines[0]);
            Assert.Contains("Severing Gash</color> <color=#888888>(Lv 40)</color>", lines[2]);
        }
    }
}
