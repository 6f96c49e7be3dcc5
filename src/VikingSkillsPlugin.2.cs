using BepInEx;
using HarmonyLib;

namespace VikingSkills
{
    [BepInPlugin(ModGuid, ModName, ModVersion)]
    [BepInDependency("com.jotunn.jotunn", BepInDependency.DependencyFlags.HardDependency)]
    [BepInDependency("com.vallerex.vikinglib", BepInDependency.DependencyFlags.SoftDependency)]
    public class VikingSkillsPlugin : BaseUnityPlugin
    {
        public const string ModGuid = "com.vallerex.vikingskills";
        public const string ModName = "VikingSkills";
        public const string ModVersion = "0.1.1";

        internal static BepInEx.Logging.ManualLogSource Log;
        private Harmony _harmony;

        private void Awake()
        {
            Log = Logger;
            Log.LogInfo($"{ModName} v{ModVersion} initializing...");

            // Bind configurations
            Configuration.ModConfig.Init(Config);

            // Conditional Vanilla Skill integration
            if (!Configuration.ModConfig.EnableVanillaSkillScaling.Value)
            {
                // With scaling turned off, the base game's skill bonuses are removed and
                // progression comes from milestones and keystones alone.
                VikingLib.SkillSystem.VanillaSkillIntegration.DisableAll();
                Log.LogInfo("Vanilla skill scaling neutralized. Pure milestone & Keystone progression active.");
            }
            else
            {
                // Scaling is reset explicitly rather than left as found, so the base game's values
                // hold whichever way the setting points.
                VikingLib.SkillSystem.VanillaSkillIntegration.ResetToDefaults();
                Log.LogInfo("Vanilla skill scaling active alongside Keystones.");
            }

            // Register Keystone Stat Adapter
            Services.KeystoneStatAdapter.Init();

            // Harmony patching
            _harmony = new Harmony(ModGuid);
            // Runs after settings are bound and the stat adapter is initialised, so patched
            // methods find both ready.
            _harmony.PatchAll();

            Log.LogInfo($"{ModName} v{ModVersion} loaded successfully.");

            // Register Jotunn configuration sync hook
            if (BepInEx.Bootstrap.Chainloader.PluginInfos.ContainsKey("com.jotunn.jotunn"))
            {
                HookJotunnSync();
            }
        }

        /// <summary>
        /// Kept out of line so the Jotunn types are only resolved when this method runs, which
        /// happens only after the Jotunn plugin is confirmed loaded.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void HookJotunnSync()
        {
            Jotunn.Managers.SynchronizationManager.OnConfigurationSynchronized += (sender, args) =>
            {
                Log.LogInfo("Server configuration synchronized successfully.");
            };
        }

        private void OnDestroy()
        {
            // Null when Awake did not reach patching.
            _harmony?.UnpatchSelf();
        }
    }

    [HarmonyPatch(typeof(Player), nameof(Player.OnSpawned))]
    public static class PlayerSpawnPatch
    {
        [HarmonyPostfix]
        private static void OnPlayerSpawned(Player __instance)
        {
            // OnSpawned fires for every player; only the local player's stats are synced here.
            if (__instance == Player.m_localPlayer)
            {
                Services.KeystoneStatAdapter.SyncPlayer(__instance);
            }
        }
    }
}
