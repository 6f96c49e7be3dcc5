using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using VikingSkills.Example;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace VikingSkills.Tests
{
    /// <summary>
    /// Loads the plug-in as BepInEx does, through the example's host, with its own settings file
    /// and console; unloads it and tears the world down after each test.
    /// </summary>
    public abstract class PluginTest : IDisposable
    {
        protected readonly string ConfigFolder = Path.Combine(Path.GetTempPath(), "VikingSkillsTests", Guid.NewGuid().ToString("N"));
        private readonly TextWriter _console = Console.Out;
        protected readonly StringWriter Log = new StringWriter();
        protected readonly ExampleHost Host;

        protected PluginTest() : this(ExampleHost.VikingLibGuid) { }

        protected PluginTest(params string[] plugins)
        {
            Console.SetOut(Log);
            Time.time = 0f;
            Game.m_skillGainRate = 1f;
            Host = ExampleHost.Load(ConfigFolder, plugins);
        }

        public void Dispose()
        {
            Host.Dispose();
            Console.SetOut(_console);
            if (Directory.Exists(ConfigFolder)) Directory.Delete(ConfigFolder, true);
        }

        /// <summary>The first object of that name under the root, active or not.</summary>
        protected static GameObject Find(Transform root, string name)
        {
            if (root.gameObject.name == name) return root.gameObject;
            for (int i = 0; i < root.childCount; i++)
            {
                GameObject found = Find(root.GetChild(i), name);
                if (found != null) return found;
            }
            return null;
        }

        protected static void Click(GameObject go) => go.GetComponent<Button>().onClick.Invoke();

        protected static void Hover(GameObject go) => go.GetComponents<IPointerEnterHandler>().Single().OnPointerEnter(new PointerEventData());

        protected static string Text(GameObject go) => go.GetComponent<TMPro.TMP_Text>().text;
    }
}
