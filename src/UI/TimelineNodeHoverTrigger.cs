/*
 * Relays pointer hover on a timeline level circle to the skill-tree drawer. Init stores the level,
 * unlock state and drawer; entering shows the drawer's incremental tooltip at this object's
 * position, and leaving hides the hover tooltip. Until Init runs, the null drawer makes both
 * handlers do nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace VikingSkills.UI
{
    /// <summary>
    /// Attached to hoverable incremental skill level circles on the timeline.
    /// Shows clean incremental tooltip.
    /// </summary>
    public class TimelineNodeHoverTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        private int _level;
        private bool _isUnlocked;
        private SkillTreeDrawerUI? _drawer;

        public void Init(int level, bool isUnlocked, SkillTreeDrawerUI drawer)
        {
            _level = level;
            _isUnlocked = isUnlocked;
            _drawer = drawer;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            _drawer?.ShowIncrementalTooltip(_level, _isUnlocked, transform.position);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            _drawer?.HideHoverTooltip();
        }
    }
}
