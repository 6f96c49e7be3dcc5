/*
 * Tests the skills tab in the VikingLib hub. Its portal summary averages levels per category and
 * counts reached milestones that have no keystone chosen. Its view lists skills with a category
 * filter, shows a hero header for the selected skill, and offers keystone cards whose clicks
 * attune, unbind or show the refusal reason. A remembered category with no trained skills falls
 * back to all.
 */
using System.Linq;
using VikingLib.UI.Hub;
using VikingLib.UI.Hub.Core;
using VikingLib.UI.Hub.Rendering;
using Xunit;

namespace VikingSkills.Tests
{
    public class SkillsHubTabTests : PluginTest
    {
        private IStructuredHubTab Tab => VikingHubRegistry.GetTab("skills");

        /// <summary>
        /// Five skills over four categories: two weapons and one each of defense, mobility and
        /// resources.
        /// </summary>
        private Player SpawnTrained() => Host.SpawnPlayer(
            (Skills.SkillType.Swords, 30f),
            (Skills.SkillType.Axes, 10f),
            (Skills.SkillType.Blocking, 45f),
            (Skills.SkillType.Run, 60f),
            (Skills.SkillType.WoodCutting, 20f));

        [Fact]
        public void PortalCardSummarisesCategoryAveragesAndReadyMilestones()
        {
            Player player = SpawnTrained();
            HubPortalSummary summary = Tab.GetPortalSummary();
            // Weapons averages Swords 30 and Axes 10 to 20. Each other category holds a single
            // skill.
            Assert.Equal("Weapons 20 • Defense 45\nMobility 60 • Resources 20", summary.Content);
            // Counting milestones every 20 levels gives Swords 1, Blocking 2, Run 3, WoodCutting 1
            // and Axes 0, which is 7. Choosing Run's 60 keystone leaves 6.
            Assert.Equal("7 Ready", summary.Secondary);

            player.m_customData[Keystones.KeystoneManager.GetKey(Skills.SkillType.Run, 60)] = "run_60_eff";
            Assert.Equal("6 Ready", Tab.GetPortalSummary().Secondary);
        }

        [Fact]
        public void PortalCardWithoutPlayerOrTrainingAndWithFewCategories()
        {
            Assert.Equal("No active character", Tab.GetPortalSummary().Content);

            Host.SpawnPlayer();
            Assert.Equal("Train skills to unlock keystones", Tab.GetPortalSummary().Content);

            // Only weapons are trained, so the single-category form is shown, and (10 + 15) / 2 =
            // 12.5 appears as 12. No skill has reached 20, so there is no ready count.
            Host.SpawnPlayer((Skills.SkillType.Swords, 10f), (Skills.SkillType.Axes, 15f));
            HubPortalSummary summary = Tab.GetPortalSummary();
            Assert.Equal("Avg: Weapons 12", summary.Content);
            Assert.Null(summary.Secondary);
        }

        [Fact]
        public void ViewListsSkillsAndItsClicksSelectAttuneUnbindAndRefuse()
        {
            Player player = SpawnTrained();
            player.GetSEMan().AddStatusEffect(SEMan.s_statusEffectRested);
            Assert.Equal(64, Tab.HubIcon.texture.width);

            HubViewContext ctx = VikingHubRegistry.OpenTab("skills");
            HubNode root = ctx.CurrentView.Root;
            Assert.Equal(new[] { "all", "weapons", "defense", "mobility", "resources" }, root.Find<FilterBarNode>("SkillsFilterBar").Chips.Select(c => c.Id));
            Assert.Equal("Lv 30", root.Find<SelectableCardNode>("SkillItem_Swords").AlertBadge);
            Assert.Equal("Axes — Lv 10", root.Find<HeroHeaderNode>("SkillHero_Axes").Title);
            Assert.NotNull(HubSpriteAtlas.GetSprite("vs_skill_Axes"));

            root.Find<SelectableCardNode>("SkillItem_Swords").OnClick();
            HeroHeaderNode hero = ctx.CurrentView.Root.Find<HeroHeaderNode>("SkillHero_Swords");
            // At Swords 30 the damage badge is 30 × 0.5% + 3 × 2% = 21.0%.
            Assert.Contains("Damage: +21.0%", hero.PassiveBadges.Select(b => b.Text));

            ctx.CurrentView.Root.Find<SelectableCardNode>("Keystone_Swords_20_sword_20_eff").OnClick();
            Assert.Equal("Attuned Fluid Form at the hearth", player.m_shownMessages.Last());
            // The card is fetched again from the current view after the click, and it now reads
            // Equipped.
            SelectableCardNode tile = ctx.CurrentView.Root.Find<SelectableCardNode>("Keystone_Swords_20_sword_20_eff");
            Assert.Equal("Equipped", tile.AlertBadge);

            tile.OnClick();
            Assert.Equal("Unbound Fluid Form", player.m_shownMessages.Last());

            ctx.CurrentView.Root.Find<SelectableCardNode>("Keystone_Swords_40_sword_40_speed").OnClick();
            Assert.Equal("Requires Skill Level 40.", player.m_shownMessages.Last());

            // Without Rested, the card click shows the refusal and the card keeps its select
            // badge.
            player.GetSEMan().RemoveStatusEffect(SEMan.s_statusEffectRested);
            ctx.CurrentView.Root.Find<SelectableCardNode>("Keystone_Swords_20_sword_20_melee").OnClick();
            Assert.Equal("Requires Rested (Comfort 1+) by a hearth to attune.", player.m_shownMessages.Last());
            Assert.Equal("Lv 20 • Select", ctx.CurrentView.Root.Find<SelectableCardNode>("Keystone_Swords_20_sword_20_melee").AlertBadge);
        }

        [Fact]
        public void RememberedCategoryWithoutTrainedSkillsFallsBackToAll()
        {
            SpawnTrained();
            HubViewContext ctx = VikingHubRegistry.OpenTab("skills");
            // RequestRebuild applies the new category, and under defense only Blocking gets a hero
            // header.
            ctx.ActiveCategory = "defense";
            ctx.RequestRebuild();
            Assert.Equal("SkillHero_Blocking", ctx.CurrentView.Root.Descendants().OfType<HeroHeaderNode>().Single().Id);

            // No trained skill here is in magic, so the filter falls back to all and writes all
            // back into ActiveCategory.
            ctx.ActiveCategory = "magic";
            ctx.RequestRebuild();
            Assert.Equal("all", ctx.CurrentView.Root.Find<FilterBarNode>("SkillsFilterBar").Chips.Single(c => c.IsActive).Id);
            Assert.Equal("all", ctx.ActiveCategory);
        }
    }
}
