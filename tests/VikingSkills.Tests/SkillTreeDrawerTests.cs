/*
 * Tests the skill tree drawer and keystone shelf inside the panoramic dialog, for a Rested player
 * with Axes 30 whose skills window is opened in the constructor. Clicking a rune column opens the
 * drawer with a per-level timeline and tooltips. Clicking a socket opens a shelf whose cards
 * attune, unbind or refuse. Close steps back one layer per call.
 */
using UnityEngine;
using UnityEngine.UI;
using VikingSkills.Keystones;
using VikingSkills.UI;
using Xunit;

namespace VikingSkills.Tests
{
    public class SkillTreeDrawerTests : PluginTest
    {
        private readonly Player _player;

        public SkillTreeDrawerTests()
        {
            _player = Host.SpawnPlayer((Skills.SkillType.Axes, 30f));
            _player.GetSEMan().AddStatusEffect(SEMan.s_statusEffectRested);
            Host.Inventory.OnOpenSkills();
        }

        private Transform Window => PanoramicSkillsDialog.Instance.transform;
        private Transform Drawer => Find(Window, "SkillTreeDrawer").transform;

        [Fact]
        public void ColumnClickOpensTimelineWithIncrementalBonusTooltips()
        {
            // The click handler is called directly, with no pointer event data.
            Find(Window, "RuneColumn_Axes").GetComponent<RuneColumnUI>().OnPointerClick(null);

            Assert.True(Drawer.gameObject.activeSelf);
            // The timeline has one node per level up to 100. Node_30 and Node_31 differ in colour,
            // setting the last reached level apart from the first unreached one.
            Assert.Equal(100, Find(Drawer, "TimelineContent").transform.childCount);
            Assert.NotEqual(Find(Drawer, "Node_30").GetComponent<Image>().color, Find(Drawer, "Node_31").GetComponent<Image>().color);
            Assert.Contains("Lv 30", Text(Find(Drawer, "HeaderLevel")));

            Hover(Find(Drawer, "Node_10"));
            string decade = Text(Find(Find(Drawer, "DrawerTooltip").transform, "Content"));
            Hover(Find(Drawer, "Node_11"));
            string single = Text(Find(Find(Drawer, "DrawerTooltip").transform, "Content"));
            // Each level adds 0.5% weapon damage and each tenth level adds 2% more, so Node_10
            // shows 2.5% while Node_11 shows 0.5%.
            Assert.Contains("+2.5% Weapon Damage", decade);
            Assert.Contains("+0.5% Weapon Damage", single);
            // Being Rested at level 30, the player can attune the level 20 milestone.
            Assert.Contains("Ready to attune the Level 20 keystone.", Text(Find(Drawer, "LiveStatus")));

            // Hovering an unreached drawer socket hides the drawer's own tooltip and shows the
            // unlock level in the window's hover tooltip instead.
            Hover(Find(Drawer, "DrawerSocket_40"));
            Assert.False(Find(Drawer, "DrawerTooltip").activeSelf);
            Assert.Contains("Unlocks at Skill Level 40.", Text(Find(Find(Window, "HoverTooltip").transform, "Content")));
        }

        [Fact]
        public void ShelfChoiceAttunesUnbindsAndRefusesBelowTheMilestone()
        {
            Click(Find(Find(Window, "RuneColumn_Axes").transform, "KeystoneSocket_20"));
            GameObject shelf = Find(Drawer, "SelectionShelf");
            Assert.True(shelf.activeSelf);

            Click(Find(shelf.transform, "KeystoneCard_axe_20_eff"));
            Assert.Equal("axe_20_eff", _player.m_customData[KeystoneManager.GetKey(Skills.SkillType.Axes, 20)]);
            Assert.Equal("Attuned Woodman's Grip at the hearth", _player.m_shownMessages[^1]);
            // After attuning, the column socket's icon is the same sprite the keystone gives for
            // this player.
            Sprite icon = Find(Find(Find(Window, "RuneColumn_Axes").transform, "KeystoneSocket_20").transform, "Icon").GetComponent<Image>().sprite;
            Assert.Same(KeystoneRegistry.GetById("axe_20_eff").GetIcon(_player), icon);
            Assert.Contains("Equipped", Text(Find(Find(shelf.transform, "KeystoneCard_axe_20_eff").transform, "State")));

            // Clicking the equipped card again unbinds it and removes the custom data key
            // altogether.
            Click(Find(shelf.transform, "KeystoneCard_axe_20_eff"));
            Assert.Equal("Unbound Woodman's Grip", _player.m_shownMessages[^1]);
            Assert.False(_player.m_customData.ContainsKey(KeystoneManager.GetKey(Skills.SkillType.Axes, 20)));

            // The level 40 socket's card is refused at level 30, and nothing is stored.
            Click(Find(Drawer, "DrawerSocket_40"));
            Click(Find(shelf.transform, "KeystoneCard_axe_40_dmg"));
            Assert.Equal("Requires Skill Level 40.", _player.m_shownMessages[^1]);
            Assert.False(_player.m_customData.ContainsKey(KeystoneManager.GetKey(Skills.SkillType.Axes, 40)));

            SkillTreeDrawerUI drawer = Drawer.GetComponent<SkillTreeDrawerUI>();
            // The first Close only hides the shelf and leaves the drawer open; the second Close
            // shuts the drawer.
            drawer.Close();
            Assert.False(shelf.activeSelf);
            Assert.True(drawer.IsOpen);
            drawer.Close();
            Assert.False(drawer.IsOpen);
        }
    }
}
