/*
 * Relays pointer hover on a keystone icon to the skill-tree drawer. Init stores the keystone,
 * milestone, unlock state and drawer; entering the icon asks the drawer for a keystone tooltip at
 * this object's position, and leaving it hides the hover tooltip. Before Init runs, the null
 * drawer makes both handlers do nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using VikingSkills.Keystones;

namespace VikingSkills.UI
{
    /// <summary>
    /// Attached to canvas keystone icons to show tooltips on hover.
    /// </summary>
    public class KeystoneIconHoverTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        private KeystoneDefinition? _keystone;
        private int _milestone;
        private bool _isUnlocked;
        private SkillTreeDrawerUI? _drawer;

        public void Init(KeystoneDefinition keystone, int milestone, bool isUnlocked, SkillTreeDrawerUI drawer)
        {
            _keystone = keystone;
            _milestone = milestone;
            _isUnlocked = isUnlocked;
            _drawer = drawer;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            _drawer?.ShowKeystoneTooltip(_keystone, _milestone, _isUnlocked, transform.position);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            _drawer?.HideHoverTooltip();
        }
    }
}
