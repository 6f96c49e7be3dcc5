/*
 * Covers attunement rules, skill gain and death loss for a player with Swords 41, Axes 19 and Run
 * 70. Each refusal from SelectKeystone is compared word for word. Required comfort grows with each
 * milestone, and rest, comfort and the hearth switch each change the reason given. The gain and
 * death tests also check the game's own behaviour with ModEnabled off.
 */
using System.Linq;
using UnityEngine;
using VikingLib.Stats;
using VikingSkills.Configuration;
using VikingSkills.Keystones;
using VikingSkills.Services;
using Xunit;

namespace VikingSkills.Tests
{
    public class ProgressionRulesTests : PluginTest
    {
        private readonly Player _player;

        public ProgressionRulesTests()
        {
            _player = Host.SpawnPlayer(
                (Skills.SkillType.Swords, 41f),
                (Skills.SkillType.Axes, 19f),
                (Skills.SkillType.Run, 70f));
        }

        private float Level(Skills.SkillType skill) => _player.GetSkills().GetSkillLevel(skill);

        /// <summary>
        /// Wraps the out-parameter overload so that success returns "ok" and a refusal returns its
        /// reason, letting each assert compare a single string.
        /// </summary>
        private string Select(int milestone, string id)
        {
            bool ok = KeystoneManager.SelectKeystone(_player, Skills.SkillType.Swords, milestone, id, out string reason);
            return ok ? "ok" : reason;
        }

        [Fact]
        public void AttuningAtTheHearthNeedsRestAndComfortPerMilestone()
        {
            Assert.Equal("Requires Rested (Comfort 1+) by a hearth to attune.", Select(20, "sword_20_eff"));

            _player.GetSEMan().AddStatusEffect(SEMan.s_statusEffectResting);
            // Resting alone reports Comfort 1, short of the 2 that the level 40 milestone needs by
            // default. A piece with comfort 1 nearby then meets the requirement.
            Assert.Equal("Requires Comfort 2+ by a hearth to attune (current: Comfort 1).", Select(40, "sword_40_speed"));

            var bench = new GameObject("piece_bench").AddComponent<Piece>();
            bench.m_comfort = 1;
            Assert.Equal("ok", Select(40, "sword_40_speed"));
            Object.Destroy(bench.gameObject);
        }

        [Fact]
        public void EachAttunementRefusalSaysWhyAndHearthOffAllowsAnywhere()
        {
            Assert.Equal("Requires Rested & Comfort 2+ by a hearth (current: Comfort 1).", Select(40, "sword_40_speed"));

            // With zero comfort per milestone only rest matters, and the message accepts either
            // Rested or Resting.
            ModConfig.ComfortPerMilestone.Value = 0;
            Assert.Equal("Requires Rested or Resting by a hearth to attune.", Select(20, "sword_20_eff"));

            ModConfig.ComfortPerMilestone.Value = 3;
            // At 3 per milestone, level 100 needs 15 and level 30, which is not a milestone, needs
            // 0. Level 20 needs 3, as the next refusal shows.
            Assert.Equal(15, ModConfig.GetRequiredComfort(100));
            Assert.Equal(0, ModConfig.GetRequiredComfort(30));
            ModConfig.RequireRestedStatus.Value = false;
            Assert.Equal("Requires Comfort 3+ by a hearth to attune (current: Comfort 1).", Select(20, "sword_20_eff"));

            // With hearth attunement off only the skill level is checked, so milestone 40 succeeds
            // at level 41 and milestone 60 is refused.
            ModConfig.EnableHearthsideAttunement.Value = false;
            Assert.Equal("ok", Select(40, "sword_40_speed"));
            Assert.Equal("Requires Skill Level 60.", Select(60, "sword_60_dmg"));
        }

        [Fact]
        public void RaisedSkillGainIsGlobalTimesCategoryOverTheGameRate()
        {
            // The expected accumulator of 3 equals global 2 × weapons 1.5, so the game rate of 1.5
            // is not multiplied in again. With the mod off, the raise gives the plain game rate of
            // 1.5.
            Game.m_skillGainRate = 1.5f;
            ModConfig.GlobalSkillGainMultiplier.Value = 2f;
            ModConfig.WeaponsGainMultiplier.Value = 1.5f;
            _player.GetSkills().RaiseSkill(Skills.SkillType.Swords);
            Assert.Equal(3f, _player.GetSkills().GetSkill(Skills.SkillType.Swords).m_accumulator, 4);

            ModConfig.ModEnabled.Value = false;
            _player.GetSkills().RaiseSkill(Skills.SkillType.Axes);
            Assert.Equal(1.5f, _player.GetSkills().GetSkill(Skills.SkillType.Axes).m_accumulator, 4);
        }

        [Fact]
        public void NoGameRateGivesNoGain()
        {
            Game.m_skillGainRate = 0f;
            // With the game rate at 0 the multiplier is 0, so skills gain nothing.
            Assert.Equal(0f, SkillProgressionManager.CalculateSkillGainMultiplier(Skills.SkillType.Swords));
        }

        [Fact]
        public void DeathLowersByPercentageHeldAtTheMilestoneFloorAndResyncs()
        {
            // A non-zero accumulator is set so the test can show that death clears it.
            _player.GetSkills().GetSkill(Skills.SkillType.Run).m_accumulator = 0.5f;
            _player.OnDeath();

            // Percentage loss here is 5%. Swords 41 would fall to 38.95 but is held at its reached
            // milestone 40. Axes 19 has no milestone and drops to 18.05. Run 70 drops to 66.5,
            // still above its 60 floor.
            Assert.Equal(40f, Level(Skills.SkillType.Swords));
            Assert.Equal(18.05f, Level(Skills.SkillType.Axes), 3);
            Assert.Equal(66.5f, Level(Skills.SkillType.Run), 3);
            Assert.Equal(0f, _player.GetSkills().GetSkill(Skills.SkillType.Run).m_accumulator);
            Assert.Equal("Skills lowered", _player.m_shownMessages.Last());
            StatModifier swordDamage = CharacterStatManager.GetModifiersByOwner(_player, KeystoneStatAdapter.OwnerKey)
                .Single(m => m.StatType == CharacterStatType.SwordDamagePercent);
            // The keystone modifier is resynced to level 40: 0.2 + 4 × 0.02 = 0.28.
            Assert.Equal(40f * 0.005f + 4 * 0.02f, swordDamage.Value, 4);
        }

        [Fact]
        public void DeathModesNoneAndFlatLevelsWithAndWithoutTheFloorAndModOffLeavesTheGamesLoss()
        {
            // None mode leaves every level unchanged and shows no message.
            ModConfig.DeathSkillLossMode.Value = SkillLossMode.None;
            _player.OnDeath();
            Assert.Equal(41f, Level(Skills.SkillType.Swords));
            Assert.Empty(_player.m_shownMessages);

            ModConfig.DeathSkillLossMode.Value = SkillLossMode.FlatLevels;
            // Five flat levels take Swords from 41 to 36, which is then held at 40, and take Axes
            // from 19 to 14.
            ModConfig.DeathSkillLossFlatLevels.Value = 5f;
            _player.OnDeath();
            Assert.Equal(40f, Level(Skills.SkillType.Swords));
            Assert.Equal(14f, Level(Skills.SkillType.Axes));

            // Without milestone protection Swords drops from 40 to 35.
            ModConfig.ProtectUnlockedMilestones.Value = false;
            _player.OnDeath();
            Assert.Equal(35f, Level(Skills.SkillType.Swords));

            // With the mod off, the game's own loss takes Swords from 35 to 33.25, which is 5%.
            ModConfig.ModEnabled.Value = false;
            _player.OnDeath();
            Assert.Equal(33.25f, Level(Skills.SkillType.Swords), 3);
        }
    }
}
