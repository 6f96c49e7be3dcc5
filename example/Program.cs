using System;
using System.IO;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using VikingSkills.UI;

namespace VikingSkills.Example
{
    /// <summary>
    /// Loads the plug-in, spawns a player with a few trained skills, opens the skills window the
    /// way the inventory's Skills button does and prints what the window shows.
    /// </summary>
    public static class Program
    {
        public static int Main()
        {
            string configFolder = Path.Combine(Path.GetTempPath(), "VikingSkillsExample", "config");
            using (ExampleHost host = ExampleHost.Load(configFolder, ExampleHost.VikingLibGuid, ExampleHost.JotunnGuid))
            {
                host.SpawnPlayer(
                    (Skills.SkillType.Swords, 16f),
                    (Skills.SkillType.Blocking, 12f),
                    (Skills.SkillType.Run, 45.5f),
                    (Skills.SkillType.WoodCutting, 8f));

                host.Inventory.OnOpenSkills();

                Console.WriteLine();
                Console.WriteLine($"Skills window open: {host.Inventory.IsSkillsPanelOpen}");
                Print(PanoramicSkillsDialog.Instance.transform, 0);
            }
            return 0;
        }

        /// <summary>Prints each active UI object, indented by depth, with its text if it has one.</summary>
        private static void Print(Transform node, int depth)
        {
            if (!node.gameObject.activeSelf) return;
            TMP_Text text = node.GetComponent<TMP_Text>();
            string shown = text != null ? ": " + Regex.Replace(text.text, "<[^>]+>", string.Empty).Replace("\n", " | ") : string.Empty;
            Console.WriteLine($"{new string(' ', depth * 2)}{node.gameObject.name}{shown}");
            for (int i = 0; i < node.childCount; i++)
            {
                Print(node.GetChild(i), depth + 1);
            }
        }
    }
}
