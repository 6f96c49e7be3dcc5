using System.Collections;
using BepInEx.Bootstrap;
using HarmonyLib;
using UnityEngine;
using VikingSkills.Configuration;
using VikingSkills.UI;

namespace VikingSkills.Compat
{
    /// <summary>
    /// Auga replaces the game's interface, and its player panel has its own skills tab where the
    /// game's OnOpenSkills never runs. The panoramic view is embedded in that tab instead. Auga is
    /// a soft dependency, so its types are found by name and never referenced at compile time.
    /// </summary>
    public static class AugaCompat
    {
        private static PanoramicSkillsDialog _view;
        private static bool _viewShown;

        public static bool IsAugaLoaded =>
            Chainloader.PluginInfos.ContainsKey("randyknapp.mods.auga") || Chainloader.PluginInfos.ContainsKey("org.bepinex.plugins.auga");

        /// <summary>
        /// Patches through the plug-in's Harmony instance, so its UnpatchSelf removes these patches
        /// too.
        /// </summary>
        public static void Initialize(Harmony harmony)
        {
            var skillsPanelType = AccessTools.TypeByName("AugaUnity.SkillsPanelController");
            var tabControllerType = AccessTools.TypeByName("AugaUnity.AugaTabController");
            if (skillsPanelType == null || tabControllerType == null)
            {
                VikingSkillsPlugin.Log.LogWarning("Auga is loaded but its skills panel was not found; the panoramic skills view stays in the game's own window.");
                return;
            }

            harmony.Patch(AccessTools.Method(skillsPanelType, "UpdateSkills"), postfix: new HarmonyMethod(typeof(AugaCompat), nameof(UpdateSkillsPostfix)));
            harmony.Patch(AccessTools.Method(tabControllerType, "SelectTab"), postfix: new HarmonyMethod(typeof(AugaCompat), nameof(SelectTabPostfix)));
        }

        /// <summary>
        /// Auga calls UpdateSkills about once a second while its skills tab shows: the first call
        /// builds the view in the panel, a call that finds it hidden shows it again, the rest
        /// refresh it.
        /// </summary>
        private static void UpdateSkillsPostfix(MonoBehaviour __instance)
        {
            if (!ModConfig.ModEnabled.Value) return;

            if (_view == null)
            {
                _view = PanoramicSkillsDialog.CreateEmbedded((RectTransform)__instance.transform);
                _viewShown = false;
            }

            if (!_viewShown || !_view.gameObject.activeSelf)
            {
                _view.gameObject.SetActive(true);
                _view.OnTabShow();
                _viewShown = true;
            }
            else
            {
                _view.OnTabRefresh();
            }
        }

        /// <summary>Hides the view once the tab that holds it is no longer the selected one.</summary>
        private static void SelectTabPostfix(MonoBehaviour __instance)
        {
            if (_view == null || !_viewShown) return;

            var traverse = Traverse.Create(__instance);
            var contents = traverse.Field("TabContents").GetValue<IList>();
            int selected = traverse.Field("SelectedIndex").GetValue<int>();
            for (int i = 0; contents != null && i < contents.Count; i++)
            {
                if (contents[i] is GameObject content && IsInside(_view.transform, content.transform) && i != selected)
                {
                    _view.OnTabHide();
                    _viewShown = false;
                    return;
                }
            }
        }

        private static bool IsInside(Transform child, Transform ancestor)
        {
            for (Transform t = child; t != null; t = t.parent)
            {
                if (t == ancestor) return true;
            }
            return false;
        }
    }
}
