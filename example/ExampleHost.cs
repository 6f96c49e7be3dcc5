/*
 * Stands up just enough of BepInEx and the game for the plug-in to run outside it. Load clears the
 * chain loader's plug-in table and registers the requested guids and the plug-in itself. It then
 * creates the inventory GUI with its skills dialog, a net scene holding the UI sound prefabs, an
 * object database and the localization words. SpawnPlayer adds a local player who knows every
 * skill. Every root object goes through Add into _world, so Dispose can destroy them all and clear
 * the static instances, giving the next Load a fresh start.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BepInEx;
using BepInEx.Bootstrap;
using TMPro;
using UnityEngine;

namespace VikingSkills.Example
{
    /// <summary>
    /// Does the host's part: BepInEx loading the plug-in, and the game building its inventory,
    /// prefabs and localization and spawning the local player. Dispose unloads the plug-in and
    /// tears the world down again.
    /// </summary>
    public sealed class ExampleHost : IDisposable
    {
        /// <summary>
        /// Guid strings a caller can pass to Load as otherPlugins, which registers each one as a
        /// plug-in that is present.
        /// </summary>
        public const string VikingLibGuid = "com.vallerex.vikinglib";
        public const string JotunnGuid = "com.jotunn.jotunn";
        /// <summary>
        /// The sound names the drawer and the dialog pass to UIHelper.PlaySfx; Load registers an
        /// inactive prefab under each.
        /// </summary>
        public static readonly string[] UiSounds = { "sfx_gui_button", "sfx_gui_moveitem", "sfx_gui_craftitem_forge_end" };

        /// <summary>
        /// Every root object this host created, all destroyed by Dispose.
        /// </summary>
        private readonly List<GameObject> _world = new List<GameObject>();

        public VikingSkillsPlugin Plugin { get; private set; }
        public InventoryGui Inventory { get; private set; }

        /// <summary>
        /// Loads the plug-in as BepInEx does, with the named plug-ins present beside it and its
        /// settings file in the given folder, then builds the game's UI, prefabs and words.
        /// </summary>
        public static ExampleHost Load(string configFolder, params string[] otherPlugins)
        {
            var host = new ExampleHost();
            // Set before the plug-in component is added, because adding a component runs its Awake
            // at once, and its settings file must land in configFolder.
            Paths.ConfigPath = configFolder;
            // The table is static, so entries left by an earlier host are cleared first; each
            // requested guid then gets an entry with no instance.
            Chainloader.PluginInfos.Clear();
            foreach (string guid in otherPlugins)
            {
                Chainloader.PluginInfos[guid] = new PluginInfo();
            }

            host.Plugin = host.Add(new GameObject("BepInEx_Manager")).AddComponent<VikingSkillsPlugin>();
            // Unlike the others, the plug-in's own entry points at the live component.
            Chainloader.PluginInfos[VikingSkillsPlugin.ModGuid] = new PluginInfo { Instance = host.Plugin };

            new TMP_FontAsset("AveriaSerifLibre-Bold SDF");

            GameObject gui = host.Add(new GameObject("InventoryGui", typeof(RectTransform)));
            host.Inventory = gui.AddComponent<InventoryGui>();
            // The skills dialog starts inactive under the inventory GUI and is linked through
            // m_skillsDialog, with its total skill text as a child.
            var dialog = new GameObject("SkillsDialog", typeof(RectTransform)).AddComponent<SkillsDialog>();
            dialog.transform.SetParent(gui.transform, false);
            dialog.m_totalSkillText = new GameObject("TotalSkillText", typeof(RectTransform), typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            dialog.m_totalSkillText.transform.SetParent(dialog.transform, false);
            dialog.gameObject.SetActive(false);
            host.Inventory.m_skillsDialog = dialog;

            ZNetScene scene = host.Add(new GameObject("_NetScene")).AddComponent<ZNetScene>();
            // Each sound prefab is kept inactive, so it never runs in the scene itself.
            foreach (string sound in UiSounds)
            {
                var prefab = new GameObject(sound);
                prefab.SetActive(false);
                scene.m_prefabs.Add(prefab);
            }
            host.Add(new GameObject("ObjectDB")).AddComponent<ObjectDB>();

            Localization.instance = new Localization();
            Localization.instance.AddWord("inventory_skills", "Skills");
            Localization.instance.AddWord("msg_skills_lowered", "Skills lowered");
            foreach (Skills.SkillType type in Enum.GetValues(typeof(Skills.SkillType)))
            {
                // Keys are skill_ plus the lower-case enum name, the same form
                // GetLocalizedSkillName builds, so WoodCutting is stored as skill_woodcutting with
                // the text Wood Cutting.
                Localization.instance.AddWord($"skill_{type.ToString().ToLower()}", SkillDisplayName(type));
            }
            return host;
        }

        /// <summary>
        /// Splits the three two-word skill names; every other skill shows its enum name as it is.
        /// </summary>
        private static string SkillDisplayName(Skills.SkillType type) => type switch
        {
            Skills.SkillType.WoodCutting => "Wood Cutting",
            Skills.SkillType.ElementalMagic => "Elemental Magic",
            Skills.SkillType.BloodMagic => "Blood Magic",
            _ => type.ToString()
        };

        /// <summary>Spawns the local player with the given skill levels; every skill of the game is known.</summary>
        public Player SpawnPlayer(params (Skills.SkillType Skill, float Level)[] trained)
        {
            Player player = Add(new GameObject("Player")).AddComponent<Player>();
            Skills skills = player.GetSkills();
            foreach (Skills.SkillType type in Enum.GetValues(typeof(Skills.SkillType)))
            {
                // None and All get no definition, so the player's skill list holds only the real
                // skills.
                if (type == Skills.SkillType.None || type == Skills.SkillType.All) continue;
                var icon = Sprite.Create(new Texture2D(32, 32) { name = $"icon_{type}" }, new Rect(0, 0, 32, 32), new Vector2(0.5f, 0.5f));
                skills.m_skills.Add(new Skills.SkillDef { m_skill = type, m_icon = icon });
            }
            // Levels are set only after every definition exists and before OnSpawned, so the
            // spawned player already carries them.
            foreach (var (skill, level) in trained)
            {
                skills.GetSkill(skill).m_level = level;
            }
            player.OnSpawned();
            return player;
        }

        private GameObject Add(GameObject go)
        {
            _world.Add(go);
            return go;
        }

        public void Dispose()
        {
            foreach (GameObject go in _world)
            {
                // Destroy is deferred by the engine, while the static instances below are cleared
                // at once.
                UnityEngine.Object.Destroy(go);
            }
            Player.m_localPlayer = null;
            InventoryGui.instance = null;
            ZNetScene.instance = null;
            ObjectDB.instance = null;
            Localization.instance = null;
            // Leaves the plug-in table empty for the next Load.
            Chainloader.PluginInfos.Clear();
        }
    }
}
