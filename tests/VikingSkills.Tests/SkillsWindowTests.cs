/*
 * Tests the panoramic skills window from a player spawned with four trained skills and one
 * keystone already chosen. The tests cover opening and closing through the inventory, column
 * order, the category filters, socket tooltips, keystone icon lookup, colour settings and UI
 * sounds. Each test drives the window through the inventory or the dialog's static methods, then
 * reads back the generated object tree by name.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using VikingSkills.Configuration;
using VikingSkills.Data;
using VikingSkills.Keystones;
using VikingSkills.UI;
using Xunit;

namespace VikingSkills.Tests
{
    public class SkillsWindowTests : PluginTest
    {
        private readonly Player _player;

        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts from this same freshly
        /// spawned player.
        /// </summary>
        public SkillsWindowTests()
        {
            _player = Host.SpawnPlayer(
                (Skills.SkillType.Swords, 16f),
                (Skills.SkillType.Axes, 30f),
                (Skills.SkillType.Blocking, 12f),
                (Skills.SkillType.Run, 45.5f));
            // Axes is at 30, which is past the level-20 socket, so storing an id under that
            // socket's key counts as a chosen keystone.
            _player.m_customData[KeystoneManager.GetKey(Skills.SkillType.Axes, 20)] = "axe_20_eff";
        }

        /// <summary>
        /// Read on each access, so it always points at the dialog's current instance, even after
        /// the dialog is shown again.
        /// </summary>
        private Transform Window => PanoramicSkillsDialog.Instance.transform;

        /// <summary>
        /// Names are read in child order, so equality checks on the result also fix the order in
        /// which columns appear on screen.
        /// </summary>
        private string[] Columns() =>
            Enumerable.Range(0, Find(Window, "Content").transform.childCount)
                .Select(i => Find(Window, "Content").transform.GetChild(i).gameObject.name).ToArray();

        [Fact]
        public void OpeningFromInventoryShowsOneColumnPerTrainedSkillAndClosesWithIt()
        {
            Host.Inventory.OnOpenSkills();

            Assert.True(Host.Inventory.IsSkillsPanelOpen);
            Assert.Contains("SKILLS", Text(Find(Window, "TitleText")));
            // Swords was spawned first, yet Axes is expected first, so the window does not keep
            // the spawn order.
            Assert.Equal(new[] { "RuneColumn_Axes", "RuneColumn_Swords", "RuneColumn_Blocking", "RuneColumn_Run" }, Columns());
            Transform swords = Find(Window, "RuneColumn_Swords").transform;
            Assert.Contains("Swords", Text(Find(swords, "SkillName")));
            Assert.Contains("Lv. 16", Text(Find(swords, "LevelText")));
            Assert.Contains("EB5757", Text(Find(swords, "LevelText")));
            Assert.Contains("Damage", Text(Find(swords, "BonusesLabels")));
            Assert.Contains("+10.0%", Text(Find(swords, "BonusesValues")));

            Transform axes = Find(Window, "RuneColumn_Axes").transform;
            Sprite chosen = KeystoneRegistry.GetById("axe_20_eff").GetIcon(_player);
            Assert.Same(chosen, Find(Find(axes, "KeystoneSocket_20").transform, "Icon").GetComponent<Image>().sprite);
            // Run at 45.5 has passed 40, so its empty 40 socket glows amber, while Axes at 30 has
            // not reached it.
            Assert.Equal(UIHelper.AmberGoldGlow, Find(Find(Find(Window, "RuneColumn_Run").transform, "KeystoneSocket_40").transform, "Icon").GetComponent<Image>().color);
            Assert.NotEqual(UIHelper.AmberGoldGlow, Find(Find(axes, "KeystoneSocket_40").transform, "Icon").GetComponent<Image>().color);

            // Closing the inventory closes an open drawer first, then the window.
            PanoramicSkillsDialog.OpenSkillTree(Skills.SkillType.Axes);
            Host.Inventory.Hide();
            // The first Hide leaves the window open, as the comment above describes.
            Assert.True(PanoramicSkillsDialog.IsOpen);
            Host.Inventory.Hide();
            Assert.False(Host.Inventory.IsSkillsPanelOpen);

            Host.Inventory.OnOpenSkills();
            Click(Find(Window, "ReturnButton"));
            Assert.False(PanoramicSkillsDialog.IsOpen);
        }

        [Fact]
        public void FilterShowsOneCategoryAndFallsBackToAllWhenItEmpties()
        {
            Host.Inventory.OnOpenSkills();
            // No magic skill is trained, so that filter button is hidden, while Run keeps Mobility
            // visible.
            Assert.False(Find(Window, "Filter_MAGIC").activeSelf);
            Assert.True(Find(Window, "Filter_MOBILITY").activeSelf);

            Click(Find(Window, "Filter_WEAPONS"));
            Assert.Equal(new[] { "RuneColumn_Axes", "RuneColumn_Swords" }, Columns());

            Click(Find(Window, "Filter_MOBILITY"));
            Assert.Equal(new[] { "RuneColumn_Run" }, Columns());

            _player.GetSkills().GetSkill(Skills.SkillType.Run).m_level = 0f;
            PanoramicSkillsDialog.Show(_player);
            // With Run at 0 the Mobility filter is hidden, and the view falls back to all columns:
            // Axes, Swords and Blocking make 3.
            Assert.False(Find(Window, "Filter_MOBILITY").activeSelf);
            Assert.Equal(3, Columns().Length);
        }

        [Fact]
        public void SocketTooltipShowsChosenOpenAndLockedSockets()
        {
            Host.Inventory.OnOpenSkills();
            GameObject tooltip = Find(Window, "HoverTooltip");
            Transform axes = Find(Window, "RuneColumn_Axes").transform;

            Hover(Find(axes, "KeystoneSocket_20"));
            Assert.True(tooltip.activeSelf);
            Assert.Contains("Woodman's Grip", Text(Find(tooltip.transform, "Title")));
            Assert.Contains("(Artwork In Progress)", Text(Find(tooltip.transform, "Title")));
            Assert.Contains("Reduces axe stamina drain by 10%.", Text(Find(tooltip.transform, "Content")));

            Hover(Find(Find(Window, "RuneColumn_Run").transform, "KeystoneSocket_20"));
            Assert.DoesNotContain("Woodman", Text(Find(tooltip.transform, "Title")));
            Assert.Contains("Talent slot available!", Text(Find(tooltip.transform, "Content")));

            Hover(Find(axes, "KeystoneSocket_40"));
            // Axes at 30 is below this socket's threshold, so it shows the lock message rather
            // than an open slot.
            Assert.Contains("Unlocks at Skill Level 40.", Text(Find(tooltip.transform, "Content")));

            // Passing null shows that the exit handler hides the tooltip without reading the event
            // data.
            Find(axes, "KeystoneSocket_40").GetComponent<OverviewKeystoneHoverTrigger>().OnPointerExit(null);
            Assert.False(tooltip.activeSelf);
        }

        [Fact]
        public void KeystoneIconComesFromItsOwnFileElseThePlaceholder()
        {
            KeystoneDefinition own = KeystoneRegistry.GetById("farm_20_eff");
            KeystoneDefinition none = KeystoneRegistry.GetById("farm_20_yield");
            // The icon is looked up relative to the plugin assembly's folder, so the test writes
            // its file there.
            string dir = Path.Combine(Path.GetDirectoryName(typeof(KeystoneIconManager).Assembly.Location), "assets", "keystones", "farming");
            string file = Path.Combine(dir, "farming_20a.png");
            Directory.CreateDirectory(dir);
            File.Copy(Path.Combine(dir, "..", "keystone_placeholder.png"), file, true);
            byte[] png = File.ReadAllBytes(file);
            // Only the lowest width byte changes, which works because the 128-wide placeholder has
            // zero in the higher width bytes.
            png[19] = 48; // IHDR width 48
            File.WriteAllBytes(file, png);
            try
            {
                Assert.True(KeystoneIconManager.HasDedicatedIcon(own));
                // A width of 48 proves the dedicated file was loaded, not the 128-wide
                // placeholder.
                Assert.Equal(48, KeystoneIconManager.GetIcon(own, _player).texture.width);

                Assert.False(KeystoneIconManager.HasDedicatedIcon(none.Id));
                Assert.False(KeystoneIconManager.HasDedicatedIcon("no_such_keystone"));
                Sprite placeholder = KeystoneIconManager.GetIcon(none, _player);
                Assert.Same(KeystoneIconManager.LoadSprite(KeystoneIconManager.PlaceholderIconName), placeholder);
                Assert.Equal(128, placeholder.texture.width);
            }
            finally
            {
                // Deleting the folder in finally keeps later tests from finding this icon.
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void ColumnColoursComeFromSettingsWithThePaletteForABadHex()
        {
            // A three-digit hex expands each digit, so #123 becomes 112233 in the level markup.
            ModConfig.WeaponsColorHex.Value = "#123";
            Host.Inventory.OnOpenSkills();
            Assert.Contains("112233", Text(Find(Find(Window, "RuneColumn_Swords").transform, "LevelText")));

            // Text that is not a hex colour falls back to the built-in Weapons colour from the
            // palette.
            ModConfig.WeaponsColorHex.Value = "blood red";
            PanoramicSkillsDialog.Show(_player);
            string palette = ColorUtility.ToHtmlStringRGB(SkillCategory.GetCategoryColor(SkillCategoryType.Weapons));
            Assert.Contains(palette, Text(Find(Find(Window, "RuneColumn_Swords").transform, "LevelText")));
        }

        [Fact]
        public void UiSoundsPlayFromNetScenePrefabsOnlyWhenAudioIsOn()
        {
            // FindObjectsOfTypeAll also counts inactive objects, so every spawned sound clone is
            // counted.
            Func<int> sounds = () => Resources.FindObjectsOfTypeAll<GameObject>().Count(g => g.name == "sfx_gui_button(Clone)");
            int before = sounds();
            Host.Inventory.OnOpenSkills();
            Assert.Equal(before + 1, sounds());

            ModConfig.EnableAudioEffects.Value = false;
            Click(Find(Window, "Filter_ALL"));
            // With audio effects off, the click spawns no new clone, so the count stays at one.
            Assert.Equal(before + 1, sounds());
        }
    }
}
