/*
 * Redirects the inventory screen's skills action to PanoramicSkillsDialog while the mod is enabled
 * and a local player exists, closes that dialog whenever the inventory GUI hides, and makes the
 * skills-panel-open getter report true while the dialog is shown.
 */
using HarmonyLib;
using VikingSkills.UI;

namespace VikingSkills.Patches
{
    [HarmonyPatch(typeof(InventoryGui))]
    public static class InventoryGuiPatch
    {
        [HarmonyPatch("OnOpenSkills")]
        [HarmonyPrefix]
        private static bool OnOpenSkillsPrefix(InventoryGui __instance)
        {
            if (!Configuration.ModConfig.ModEnabled.Value)
                return true;

            // With no local player the prefix returns true, so the original OnOpenSkills runs as
            // usual.
            if (Player.m_localPlayer != null)
            {
                PanoramicSkillsDialog.Show(Player.m_localPlayer);
                return false; // Skip vanilla routine!
            }
            return true;
        }

        [HarmonyPatch("Hide")]
        [HarmonyPostfix]
        private static void OnHidePostfix()
        {
            PanoramicSkillsDialog.Hide();
        }

        [HarmonyPatch("IsSkillsPanelOpen", MethodType.Getter)]
        [HarmonyPostfix]
        private static void IsSkillsPanelOpenPostfix(ref bool __result)
        {
            if (PanoramicSkillsDialog.IsOpen)
            {
                // This postfix only ever forces the value to true. When the dialog is closed, the
                // original getter's result passes through unchanged.
                __result = true;
            }
        }
    }

}
