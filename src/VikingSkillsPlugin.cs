/*
 * Boots the plugin under BepInEx, with Awake running the steps in a fixed order: config, then
 * vanilla skill scaling on or off, then the keystone and progression services, the hub tab,
 * Harmony patches, and Auga and Jotunn hooks when those plugins are detected. The hub tab follows
 * the ModEnabled setting at startup and again on every change of that setting, both through
 * SyncHubTabRegistration. OnDestroy removes the event handler, the tab and the patches. A postfix
 * on player spawn pushes keystone stats onto the local player.
 */
using System;
using HarmonyLib;
using BepInEx;
using BepInEx.Bootstrap;
using VikingLib.UI.Hub;
using VikingSkills.Configuration;
using VikingSkills.UI;
using UnityEngine;
using VikingSkills.Services;
using VikingSkills.Compat;
using Jotunn.Managers;
using VikingLib.SkillSystem;

namespace VikingSkills
{
    [BepInPlugin(ModGuid, ModName, ModVersion)]
    [BepInDependency("com.jotunn.jotunn", BepInDependency.DependencyFlags.SoftDependency)]
    [BepInDependency("randyknapp.mods.auga", BepInDependency.DependencyFlags.SoftDependency)]
    [BepInDependency("org.bepinex.plugins.auga", BepInDependency.DependencyFlags.SoftDependency)]
    [BepInDependency("com.vallerex.vikinglib", BepInDependency.DependencyFlags.HardDependency)]
    public class VikingSkillsPlugin : BaseUnityPlugin
    {
        public const string ModGuid = "com.vallerex.vikingskills";
        public const string ModName = "VikingSkills";
        public const string ModVersion = "0.2.0";

        /// <summary>
        /// Static so that patch classes and other types can log. It is assigned at the start of
        /// Awake and is null before then.
        /// </summary>
        internal static BepInEx.Logging.ManualLogSource Log;
        private Harmony _harmony;
        private SkillsHubTab _skillsHubTab;

        private void Awake()
        {
            Log = Logger;
            Log.LogInfo($"VikingSkills v{ModVersion} initializing...");

            // Initialize config before services, hub registration and patches
            ModConfig.Init(Config);

            // Apply vanilla skill integration configuration
            if (!ModConfig.EnableVanillaSkillScaling.Value)
            {
                VanillaSkillIntegration.DisableAll();
                Log.LogInfo("Vanilla skill scaling neutralized. Pure milestone & Keystone progression active.");
            }
            else
            {
                VanillaSkillIntegration.ResetToDefaults();
                Log.LogInfo("Vanilla skill scaling active alongside Keystones.");
            }

            // Initialize services
            KeystoneStatAdapter.Init();
            SkillProgressionManager.Init();

            // Create Skills Hub Tab and register/unregister it according to config
            _skillsHubTab = new SkillsHubTab();
            SyncHubTabRegistration();

            // Listen to config changes to register/unregister Hub tab
            ModConfig.ModEnabled.SettingChanged += OnModEnabledChanged;

            // Patches are applied after the services are initialized, so patched methods that
            // reach them find them ready. The same Harmony instance is handed to the Auga
            // compatibility code, so any patches it makes under this id are also removed by
            // UnpatchSelf.
            _harmony = new Harmony(ModGuid);
            _harmony.PatchAll();

            // Initialize Auga compatibility when Auga is loaded
            if (AugaCompat.IsAugaLoaded)
            {
                AugaCompat.Initialize(_harmony);
            }

            Log.LogInfo($"VikingSkills v{ModVersion} loaded successfully.");
            
            if (Chainloader.PluginInfos.ContainsKey("com.jotunn.jotunn"))
            {
                HookJotunnSync();
            }
        }

        private void OnModEnabledChanged(object sender, EventArgs args)
        {
            SyncHubTabRegistration();
        }

        private void SyncHubTabRegistration()
        {
            // The tab is created before the first call and before the event is subscribed, so this
            // check only matters if that order changes.
            if (_skillsHubTab == null) return;

            if (ModConfig.ModEnabled.Value)
            {
                VikingHubRegistry.RegisterTab(_skillsHubTab);
            }
            else
            {
                VikingHubRegistry.UnregisterTab(SkillsHubTab.TabId);
            }
        }

        /// <summary>
        /// NoInlining keeps the reference to the Jotunn type inside this method, so Awake can be
        /// compiled and run when Jotunn is absent. The Chainloader check in Awake decides whether
        /// this method is called.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void HookJotunnSync()
        {
            SynchronizationManager.OnConfigurationSynchronized += (sender, args) =>
            {
                Log.LogInfo("Server configuration synchronized successfully.");
            };
        }

        private void OnDestroy()
        {
            if (ModConfig.ModEnabled != null)
            {
                ModConfig.ModEnabled.SettingChanged -= OnModEnabledChanged;
            }
            // The tab is unregistered whatever the config value, so a tab that is still registered
            // is always removed.
            VikingHubRegistry.UnregisterTab(SkillsHubTab.TabId);
            _harmony?.UnpatchSelf();
        }
    }

    [HarmonyPatch(typeof(Player), "OnSpawned")]
    public static class PlayerSpawnPatch
    {
        [HarmonyPostfix]
        private static void OnPlayerSpawned(Player __instance)
        {
            // The comparison limits stat syncing to the local player's instance.
            if (__instance == Player.m_localPlayer)
            {
                KeystoneStatAdapter.SyncPlayer(__instance);
            }
        }
    }
}
