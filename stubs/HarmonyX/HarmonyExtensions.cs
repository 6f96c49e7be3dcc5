// Stand-in for HarmonyX, BepInEx's Harmony: its UnpatchSelf extension, which the real Lib.Harmony
// lacks, handing on to Lib.Harmony's UnpatchAll for the instance's own id.
namespace HarmonyLib
{
    public static class HarmonyExtensions
    {
        public static void UnpatchSelf(this Harmony harmony)
        {
            harmony.UnpatchAll(harmony.Id);
        }
    }
}
