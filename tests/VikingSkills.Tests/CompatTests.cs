/*
 * Checks how the skills view behaves when other mods are present. With Auga loaded, a tab
 * controller holding a skills tab and a second tab must embed one panoramic view when the skills
 * tab is selected and refreshed. Picking the other tab must close the dialog and its drawer, and a
 * later refresh must add columns for newly trained skills while reusing the same view object. With
 * Jotunn loaded but not Auga, a server configuration sync must be logged, the skills panel refresh
 * must carry no postfix, and a second host without Jotunn must add no sync handler.
 */
using System;
using System.Reflection;
using AugaUnity;
using HarmonyLib;
using Jotunn.Managers;
using UnityEngine;
using VikingSkills.Example;
using VikingSkills.UI;
using Xunit;

namespace VikingSkills.Tests
{
    public class AugaCompatTests : PluginTest
    {
        public AugaCompatTests() : base(ExampleHost.VikingLibGuid, "randyknapp.mods.auga") { }

        [Fact]
        public void AugaSkillsTabShowsHidesAndRefreshesTheEmbeddedView()
        {
            Player player = Host.SpawnPlayer((Skills.SkillType.Axes, 30f));
            var panel = new GameObject("AugaPlayerPanel", typeof(RectTransform)).AddComponent<AugaTabController>();
            var skillsTab = new GameObject("SkillsTab", typeof(RectTransform)).AddComponent<SkillsPanelController>();
            var otherTab = new GameObject("CraftingTab", typeof(RectTransform));
            skillsTab.transform.SetParent(panel.transform, false);
            otherTab.transform.SetParent(panel.transform, false);
            panel.TabContents.Add(skillsTab.gameObject);
            panel.TabContents.Add(otherTab);
            try
            {
                panel.SelectTab(0);
                skillsTab.UpdateSkills(player);
                Transform view = Find(skillsTab.transform, "VikingSkills_PanoramicView").transform;
                Assert.NotNull(Find(view, "RuneColumn_Axes"));
                Assert.True(PanoramicSkillsDialog.IsOpen);

                // The drawer is opened first so that the tab switch can be shown to close the
                // drawer as well as the dialog.
                PanoramicSkillsDialog.OpenSkillTree(Skills.SkillType.Axes);
                panel.SelectTab(1);
                Assert.False(PanoramicSkillsDialog.IsOpen);
                Assert.False(PanoramicSkillsDialog.Instance.IsDrawerOpen);

                // Run was not given a level at spawn, so setting it to 12 makes the next refresh
                // add a RuneColumn_Run to the existing view.
                player.GetSkills().GetSkill(Skills.SkillType.Run).m_level = 12f;
                panel.SelectTab(0);
                skillsTab.UpdateSkills(player);
                Assert.True(PanoramicSkillsDialog.IsOpen);
                Assert.NotNull(Find(view, "RuneColumn_Run"));
                Assert.Same(view, Find(skillsTab.transform, "VikingSkills_PanoramicView").transform);
            }
            finally
            {
                // Destroying the panel in finally removes it and its child tabs even when an
                // assertion fails.
                UnityEngine.Object.Destroy(panel.gameObject);
            }
        }
    }

    public class JotunnAndNoAugaTests : PluginTest
    {
        public JotunnAndNoAugaTests() : base(ExampleHost.VikingLibGuid, ExampleHost.JotunnGuid) { }

        /// <summary>
        /// Reads the non-public static backing field of the sync event and counts its subscribers.
        /// A null field means nobody is subscribed and counts as 0.
        /// </summary>
        private static int SyncHandlers() =>
            (typeof(SynchronizationManager).GetField(nameof(SynchronizationManager.OnConfigurationSynchronized), BindingFlags.NonPublic | BindingFlags.Static)
                .GetValue(null) as Delegate)?.GetInvocationList().Length ?? 0;

        [Fact]
        public void ServerConfigurationSyncIsLoggedWhenJotunnIsPresent()
        {
            SynchronizationManager.ReceiveServerConfiguration(true);
            Assert.Contains("Server configuration synchronized successfully.", Log.ToString());
        }

        [Fact]
        public void WithoutJotunnOrAugaNeitherIsHooked()
        {
            HarmonyLib.Patches patches = Harmony.GetPatchInfo(AccessTools.Method(typeof(SkillsPanelController), "UpdateSkills"));
            Assert.True(patches == null || patches.Postfixes.Count == 0);
            // The count is taken after this host's plugin is destroyed, so the comparison measures
            // only what the second host, loaded with VikingLib alone, adds.
            UnityEngine.Object.Destroy(Host.Plugin.gameObject);
            int before = SyncHandlers();
            using (ExampleHost.Load(System.IO.Path.Combine(ConfigFolder, "second"), ExampleHost.VikingLibGuid))
            {
                Assert.Equal(before, SyncHandlers());
            }
        }
    }
}
