// Stand-in for Auga, an interface overhaul whose player panel has its own skills tab: just the two
// types the mod reaches by name, the panel's tab controller and the skills tab's controller.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace AugaUnity
{
    public class AugaTabController : MonoBehaviour
    {
        public List<GameObject> TabContents = new List<GameObject>();
        public int SelectedIndex = -1;

        /// <summary>Shows the chosen tab's content and hides the others.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SelectTab(int index)
        {
            SelectedIndex = index;
            for (int i = 0; i < TabContents.Count; i++)
            {
                TabContents[i].SetActive(i == index);
            }
        }
    }

    /// <summary>On the skills tab's content; Auga calls UpdateSkills about once a second while the tab shows.</summary>
    public class SkillsPanelController : MonoBehaviour
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateSkills(Player player)
        {
        }
    }
}
