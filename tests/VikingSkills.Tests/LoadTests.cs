/*
 * Checks the plugin's load and unload. Loading must log the version, bind default settings,
 * register the skills hub tab and send the inventory's skills button to the panoramic dialog
 * instead of the game's dialog. Destroying the plugin must undo all of this, and flipping
 * ModEnabled at run time must remove and then restore the tab.
 */
using HarmonyLib;
using VikingLib.UI.Hub;
using VikingSkills.Configuration;
using VikingSkills.UI;
using Xunit;

namespace VikingSkills.Tests
{
    public class LoadTests : PluginTest
    {
        [Fact]
        public void LoadBindsSettingsRegistersTabPatchesInventoryAndUnloadUndoesIt()
        {
            Assert.Contains("VikingSkills v0.2.0 loaded successfully.", Log.ToString());
            Assert.True(ModConfig.ModEnabled.Value);
            Assert.Equal(SkillLossMode.Percentage, ModConfig.DeathSkillLossMode.Value);
            Assert.IsType<SkillsHubTab>(VikingHubRegistry.GetTab("skills"));

            Player player = Host.SpawnPlayer((Skills.SkillType.Axes, 30f));
            // The test expects the game's skill factor for Axes to read 0 while the plugin is
            // loaded, even though Axes is at 30.
            Assert.Equal(0f, player.GetSkills().GetSkillFactor(Skills.SkillType.Axes));
            Host.Inventory.OnOpenSkills();
            Assert.True(PanoramicSkillsDialog.IsOpen);
            Assert.True(Host.Inventory.IsSkillsPanelOpen);
            // The game's own skills dialog stays hidden while the panoramic one is open.
            Assert.False(Host.Inventory.m_skillsDialog.gameObject.activeSelf);

            UnityEngine.Object.Destroy(Host.Plugin.gameObject);
            Assert.Null(VikingHubRegistry.GetTab("skills"));
            // No patch is left under the mod's Harmony id once the plugin object is gone.
            Assert.False(Harmony.HasAnyPatches(VikingSkillsPlugin.ModGuid));
            Host.Inventory.OnOpenSkills();
            Assert.True(Host.Inventory.m_skillsDialog.gameObject.activeSelf);
        }

        [Fact]
        public void SwitchingEnabledAtRunTimeTakesTabAwayAndRestoresTheGameWindow()
        {
            Host.SpawnPlayer((Skills.SkillType.Axes, 30f));

            ModConfig.ModEnabled.Value = false;
            Assert.Null(VikingHubRegistry.GetTab("skills"));
            Host.Inventory.OnOpenSkills();
            // With the mod switched off, the skills button opens the game's dialog again and the
            // panoramic dialog stays closed.
            Assert.True(Host.Inventory.m_skillsDialog.gameObject.activeSelf);
            Assert.False(PanoramicSkillsDialog.IsOpen);

            ModConfig.ModEnabled.Value = true;
            Assert.NotNull(VikingHubRegistry.GetTab("skills"));
        }
    }
}
