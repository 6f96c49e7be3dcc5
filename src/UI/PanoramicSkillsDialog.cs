/*
 * Builds, at runtime, a panel with a row of category filter buttons above a horizontally scrolling
 * strip that holds one column for each trained skill (level or accumulator above zero) in the
 * chosen category, plus a side drawer and a hover tooltip for keystone sockets. CreateEmbedded
 * builds the widget tree once and registers the static Instance that the static open helpers and
 * the keystone-change event go through. The tab callbacks pass through RefreshIfChanged, which
 * hashes the filter, skill levels and selected keystones and rebuilds only when that hash differs
 * from the one stored after the last Populate. Populate destroys every column, hides filter
 * buttons whose category has no trained skills, then sorts and recreates the columns.
 * UpdateContentLayout then either centres the columns or switches the strip to scrolling. Filter
 * clicks, drawer refresh requests and keystone changes call Populate directly with the cached
 * player.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VikingSkills.Data;
using VikingSkills.Keystones;

namespace VikingSkills.UI
{
    /// <summary>
    /// Client-side single-page interactive Skill View Dialog.
    /// Constructs glassmorphic runic columns, applies category filters, ensures scroll preservation,
    /// and interfaces with choice overlays and milestone shelves.
    /// </summary>
    public partial class PanoramicSkillsDialog : MonoBehaviour
    {
        /// <summary>
        /// Height of the filter bar and of each filter button. The scroll view's top margin of 46
        /// leaves this bar plus a 6-unit gap.
        /// </summary>
        public const float FilterBarHeight = 40f; // Slim height

        // UI structural references
        private ScrollRect _scrollRect;
        /// <summary>
        /// Parent of every rune column and the ScrollRect's content. UpdateContentLayout re-anchors
        /// it between centred and scrolling modes.
        /// </summary>
        private RectTransform _contentTransform;
        /// <summary>
        /// Side drawer built once in BuildEmbeddedInterface. A null drawer makes the open helpers,
        /// IsDrawerOpen and TryHandleBack do nothing.
        /// </summary>
        private SkillTreeDrawerUI _drawer;

        // Filter tracking states
        private SkillCategoryType? _activeCategoryFilter = null; // null == "ALL"
        /// <summary>
        /// Columns created by the last Populate, kept so ClearColumns can destroy them before the
        /// next rebuild.
        /// </summary>
        private readonly List<RuneColumnUI> _activeColumns = new List<RuneColumnUI>();
        /// <summary>
        /// One entry per filter button: root object, background, active indicator bar, label and
        /// category, with null standing for ALL. Populate and UpdateFilterButtonVisuals walk it to
        /// restyle and show or hide the buttons.
        /// </summary>
        private readonly List<(GameObject, Image, Image, TMP_Text, SkillCategoryType?)> _filterBtnList = new List<(GameObject, Image, Image, TMP_Text, SkillCategoryType?)>();

        // Cached player state
        private Player _cachedPlayer;
        /// <summary>
        /// False until a Populate has finished, and reset whenever no local player exists.
        /// OnTabShow reads it to force the first rebuild.
        /// </summary>
        private bool _hasPopulated;
        /// <summary>
        /// Hash from ComputeStateSignature, taken at the end of Populate so that it reflects any
        /// filter reset done there.
        /// </summary>
        private int _lastStateSignature;
        
        // Keystone Hover tooltip UI elements
        private GameObject _hoverTooltip;
        private TMP_Text _tooltipTitle;
        private TMP_Text _tooltipContent;
        
        /// <summary>
        /// The most recently created embedded dialog. The static open helpers and IsOpen read it.
        /// </summary>
        public static PanoramicSkillsDialog Instance { get; private set; }
        /// <summary>
        /// True only when an instance exists and its object is active in the hierarchy, so a hidden
        /// tab counts as closed.
        /// </summary>
        public static bool IsOpen => Instance != null && Instance.gameObject.activeInHierarchy;
        public bool IsDrawerOpen => _drawer != null && _drawer.IsOpen;

        /// <summary>
        /// Self-contained build called by PlayerSkillsPanel tab activation interceptor.
        /// Constructs the root canvas layout, filter bar, scroll area, and drawer UI dynamically.
        /// </summary>
        public static PanoramicSkillsDialog CreateEmbedded(RectTransform container)
        {
            // The object carries its own RectTransform and is parented with worldPositionStays
            // false, so the stretch anchors below apply in the container's space.
            var go = new GameObject("VikingSkills_PanoramicView", typeof(RectTransform));
            go.transform.SetParent(container, false);

            var rect = go.GetComponent<RectTransform>();
            // Zero offsets with 0–1 anchors make the panel fill the whole container.
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.offsetMin = Vector2.zero;
            rect.offsetMax = Vector2.zero;

            var dialog = go.AddComponent<PanoramicSkillsDialog>();
            // Widgets are built before the instance is published, so no static helper can reach a
            // half-built dialog.
            dialog.BuildEmbeddedInterface();
            Instance = dialog;
            // The event is static. OnDestroy removes this handler so a destroyed dialog is not
            // called back.
            KeystoneManager.OnKeystonesChanged += dialog.OnKeystonesChangedHandler;

            return dialog;
        }

        private void OnDestroy()
        {
            KeystoneManager.OnKeystonesChanged -= OnKeystonesChangedHandler;
            // Clears Instance only if it still points at this dialog, so destroying an older
            // dialog never wipes a newer one.
            if (Instance == this)
            {
                Instance = null;
            }
        }

        private void OnKeystonesChangedHandler()
        {
            // Rebuilds only while visible and once a player has been seen. Hidden tabs catch up
            // through RefreshIfChanged when shown again.
            if (gameObject.activeInHierarchy && _cachedPlayer != null)
            {
                Populate(_cachedPlayer, preserveScroll: true);
            }
        }

        /// <summary>
        /// Called by RuneColumnUI when clicking a skill name header.
        /// </summary>
        public static void OpenSkillTree(Skills.SkillType skillType)
        {
            // Needs a live instance, a local player and a drawer. Otherwise the click is ignored.
            if (Instance != null && Player.m_localPlayer != null && Instance._drawer != null)
            {
                // The tooltip is hidden first so it does not stay over the drawer.
                Instance.HideHoverTooltip();
                Instance._drawer.Open(Player.m_localPlayer, skillType);
            }
        }

        /// <summary>
        /// Called by RuneColumnUI when clicking a milestone node.
        /// Opens the side drawer containing Action Bars, Active Sockets, and lazygrid slide panel.
        /// </summary>
        public static void OpenSkillTreeWithShelf(Skills.SkillType skillType, int milestone)
        {
            if (Instance != null && Player.m_localPlayer != null && Instance._drawer != null)
            {
                Instance.HideHoverTooltip();
                // The drawer is opened on the skill before the milestone's selection shelf is
                // opened inside it.
                Instance._drawer.Open(Player.m_localPlayer, skillType);
                Instance._drawer.OpenSelectionShelf(milestone);
            }
        }

        /// <summary>
        /// Invoked when the parent tab handler activates this panel.
        /// Triggers Populate to assemble dynamic skill columns and ensures fluid layout.
        /// </summary>
        public void OnTabShow()
        {
            HideHoverTooltip();
            // With no local player, all columns are cleared and the populated flag reset, so the
            // next show with a player forces a full rebuild.
            Player player = Player.m_localPlayer;
            if (player == null)
            {
                ClearColumns();
                _cachedPlayer = null;
                _hasPopulated = false;
                return;
            }

            // On the first show the rebuild is forced and starts scrolled to the left edge. Later
            // shows rebuild only on a signature change and keep the scroll position.
            RefreshIfChanged(player, force: !_hasPopulated, preserveScroll: _hasPopulated);
        }

        /// <summary>
        /// Invoked when the parent tab handler deactivates this panel.
        /// </summary>
        public void OnTabHide()
        {
            HideHoverTooltip();
            if (_drawer != null && _drawer.IsOpen)
            {
                // Uses CloseSilent, not the Close used by TryHandleBack, when the tab goes away.
                _drawer.CloseSilent();
            }
        }

        /// <summary>
        /// Executed every GetPanel call to update columns without recreating widgets from scratch.
        /// </summary>
        public void OnTabRefresh()
        {
            Player player = Player.m_localPlayer;
            if (player == null)
            {
                // Columns are destroyed only if some exist, so repeated refreshes without a player
                // do no work.
                if (_activeColumns.Count > 0)
                {
                    ClearColumns();
                }
                _cachedPlayer = null;
                _hasPopulated = false;
                return;
            }

            // Cheap when nothing changed: only the signature is computed. The drawer's live status
            // is refreshed on every call either way.
            RefreshIfChanged(player, force: false, preserveScroll: true);
            _drawer?.RefreshLiveStatus();
        }

        /// <summary>
        /// Allows cooperative keyboard and controller back navigation (Escape, Gamepad B / Circle).
        /// Closes the drawer if open, otherwise lets Valheim close the modal itself.
        /// </summary>
        public bool TryHandleBack()
        {
            // Returns true when the back press was used to close the drawer. False tells the
            // caller to handle the press itself.
            HideHoverTooltip();
            if (_drawer != null && _drawer.IsOpen)
            {
                _drawer.Close();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Skips the rebuild only when all of these hold: not forced, already populated, same
        /// player, and an unchanged signature.
        /// </summary>
        private void RefreshIfChanged(Player player, bool force, bool preserveScroll)
        {
            int signature = ComputeStateSignature(player);
            if (!force && _hasPopulated && _cachedPlayer == player && signature == _lastStateSignature)
            {
                return;
            }

            // The scroll position is kept only for the same player. A different player starts at
            // position 0.
            Populate(player, preserveScroll && _cachedPlayer == player);
        }

        /// <summary>
        /// Folds the filter and each trained skill's state into one int with the usual
        /// multiply-by-31 hash. Any change in the filter, a level, level progress or a selected
        /// keystone almost surely changes the result.
        /// </summary>
        private int ComputeStateSignature(Player player)
        {
            // Overflow is expected while multiplying and simply wraps.
            unchecked
            {
                int hash = 17;
                // The filter goes in first, with ALL as -1, so switching filters changes the hash
                // even when the skills do not.
                hash = (hash * 31) + (_activeCategoryFilter.HasValue ? (int)_activeCategoryFilter.Value : -1);

                Skills skills = player.GetSkills();
                if (skills == null)
                {
                    // With no Skills object, only the filter part is hashed.
                    return hash;
                }

                var skillList = skills.GetSkillList();
                for (int i = 0; i < skillList.Count; i++)
                {
                    var skill = skillList[i];
                    if (skill == null || skill.m_info == null) continue;
                    // Uses the same trained test as Populate, so untrained skills never affect the
                    // hash.
                    if (skill.m_level <= 0f && skill.m_accumulator <= 0f) continue;

                    var type = skill.m_info.m_skill;
                    hash = (hash * 31) + (int)type;
                    // The level is scaled by 100 and rounded, so a change of about 0.005 or more
                    // shows up. For example, 12.345 hashes as 1235 and 12.35 also as 1235.
                    hash = (hash * 31) + Mathf.RoundToInt(skill.m_level * 100f);
                    // Progress toward the next level is scaled by 1000, so a change of about
                    // 0.0005 in the percentage triggers a rebuild.
                    hash = (hash * 31) + Mathf.RoundToInt(skill.GetLevelPercentage() * 1000f);

                    for (int m = 0; m < KeystoneRegistry.Milestones.Length; m++)
                    {
                        // Every milestone of every trained skill adds a term: the selected
                        // keystone id's hash, or 0 when none is chosen.
                        var selected = KeystoneManager.GetSelectedKeystone(player, type, KeystoneRegistry.Milestones[m]);
                        hash = (hash * 31) + (selected != null ? selected.Id.GetHashCode() : 0);
                    }
                }

                return hash;
            }
        }

        private void ClearColumns()
        {
            // Null entries, for columns already destroyed elsewhere, are skipped. The list is
            // always emptied afterwards.
            foreach (var col in _activeColumns)
            {
                if (col != null)
                {
                    UnityEngine.Object.Destroy(col.gameObject);
                }
            }
            _activeColumns.Clear();
        }

        private void BuildEmbeddedInterface()
        {
            // The font and white sprite are fetched once and shared by every filter button and the
            // tooltip.
            var font = UIHelper.GetValheimFont();
            var whiteSprite = UIHelper.GetWhiteSprite();

            // Slim Tab-Beside Filter Bar
            var filterBarGo = new GameObject("FilterBar", typeof(RectTransform), typeof(Image));
            filterBarGo.transform.SetParent(transform, false);
            var barRect = filterBarGo.GetComponent<RectTransform>();
            // Anchored across the top edge with a top pivot, so the bar spans the full width and
            // is FilterBarHeight tall.
            barRect.anchorMin = new Vector2(0f, 1f);
            barRect.anchorMax = new Vector2(1f, 1f);
            barRect.pivot = new Vector2(0.5f, 1f);
            barRect.anchoredPosition = Vector2.zero;
            barRect.sizeDelta = new Vector2(0f, FilterBarHeight);
            
            var barImg = filterBarGo.GetComponent<Image>();
            barImg.sprite = whiteSprite;
            barImg.color = new Color(0.08f, 0.06f, 0.05f, 0.72f); // Semi-transparent slim parchment

            // Bottom border rule
            var barBorderGo = new GameObject("BottomRule", typeof(RectTransform), typeof(Image));
            barBorderGo.transform.SetParent(filterBarGo.transform, false);
            var borderRect = barBorderGo.GetComponent<RectTransform>();
            // A 1.5-unit strip along the bar's bottom edge. It ignores raycasts so it never blocks
            // clicks.
            borderRect.anchorMin = new Vector2(0f, 0f);
            borderRect.anchorMax = new Vector2(1f, 0f);
            borderRect.pivot = new Vector2(0.5f, 0f);
            borderRect.anchoredPosition = Vector2.zero;
            borderRect.sizeDelta = new Vector2(0f, 1.5f);
            
            var borderImg = barBorderGo.GetComponent<Image>();
            borderImg.sprite = whiteSprite;
            borderImg.color = new Color(0.42f, 0.32f, 0.20f, 0.50f);
            borderImg.raycastTarget = false;

            // Center horizontal filter row
            var filterRowGo = new GameObject("FilterRow", typeof(RectTransform), typeof(HorizontalLayoutGroup));
            filterRowGo.transform.SetParent(filterBarGo.transform, false);
            var rowRect = filterRowGo.GetComponent<RectTransform>();
            // A centre-anchored row 840 wide (offsets ±420). Six buttons of 110 with spacing 16
            // need 6×110 + 5×16 = 740, so they fit.
            rowRect.anchorMin = new Vector2(0.5f, 0f);
            rowRect.anchorMax = new Vector2(0.5f, 1f);
            rowRect.pivot = new Vector2(0.5f, 0.5f);
            rowRect.offsetMin = new Vector2(-420f, 0f);
            rowRect.offsetMax = new Vector2(420f, 0f);
            
            var rowLayout = filterRowGo.GetComponent<HorizontalLayoutGroup>();
            rowLayout.spacing = 16f;
            rowLayout.childAlignment = TextAnchor.MiddleCenter;
            // The layout group sizes the children from their LayoutElement preferred sizes,
            // without stretching them.
            rowLayout.childControlWidth = true;
            rowLayout.childControlHeight = true;
            rowLayout.childForceExpandWidth = false;
            rowLayout.childForceExpandHeight = false;

            // Filter Buttons
            CreateFilterButton(filterRowGo.transform, font, whiteSprite, "ALL", null);
            // Button order here sets the left-to-right order in the bar. ALL passes null as its
            // category.
            CreateFilterButton(filterRowGo.transform, font, whiteSprite, "WEAPONS", SkillCategoryType.Weapons);
            CreateFilterButton(filterRowGo.transform, font, whiteSprite, "DEFENSE", SkillCategoryType.Defense);
            CreateFilterButton(filterRowGo.transform, font, whiteSprite, "MAGIC", SkillCategoryType.Magic);
            CreateFilterButton(filterRowGo.transform, font, whiteSprite, "MOBILITY", SkillCategoryType.Mobility);
            CreateFilterButton(filterRowGo.transform, font, whiteSprite, "RESOURCES", SkillCategoryType.Resources);

            // Horizontal ScrollRect below filter bar
            var scrollGo = new GameObject("ScrollView", typeof(RectTransform), typeof(ScrollRect));
            scrollGo.transform.SetParent(transform, false);
            var scrollRectTransform = scrollGo.GetComponent<RectTransform>();
            scrollRectTransform.anchorMin = new Vector2(0f, 0f);
            scrollRectTransform.anchorMax = new Vector2(1f, 1f);
            scrollRectTransform.pivot = new Vector2(0.5f, 0.5f);
            // Insets of 20 on left, right and bottom, and 46 at the top, keep the scroll area
            // below the filter bar.
            scrollRectTransform.offsetMin = new Vector2(20f, 20f); // Left / Bottom margins
            scrollRectTransform.offsetMax = new Vector2(-20f, -46f); // Right / Top margins

            _scrollRect = scrollGo.GetComponent<ScrollRect>();
            // Horizontal-only scrolling, clamped at the ends. UpdateContentLayout later turns
            // horizontal scrolling on or off to match the content width.
            _scrollRect.horizontal = true;
            _scrollRect.vertical = false;
            _scrollRect.movementType = ScrollRect.MovementType.Clamped;
            _scrollRect.scrollSensitivity = 25f;

            // Viewport with RectMask2D
            var viewportGo = new GameObject("Viewport", typeof(RectTransform), typeof(RectMask2D));
            // RectMask2D clips columns to the viewport, which fills the scroll view.
            viewportGo.transform.SetParent(scrollGo.transform, false);
            var viewportRect = viewportGo.GetComponent<RectTransform>();
            viewportRect.anchorMin = Vector2.zero;
            viewportRect.anchorMax = Vector2.one;
            viewportRect.offsetMin = Vector2.zero;
            viewportRect.offsetMax = Vector2.zero;
            _scrollRect.viewport = viewportRect;

            // Content Panel (Fixed Widths via custom layout override)
            var contentGo = new GameObject("Content", typeof(RectTransform), typeof(HorizontalLayoutGroup));
            contentGo.transform.SetParent(viewportGo.transform, false);
            _contentTransform = contentGo.GetComponent<RectTransform>();


            // Config Content Anchors: stretch to full height
            _contentTransform.anchorMin = new Vector2(0f, 0f);
            // The content starts stretched over the viewport. UpdateContentLayout replaces these
            // values after each Populate.
            _contentTransform.anchorMax = new Vector2(1f, 1f);
            _contentTransform.pivot = new Vector2(0.5f, 0.5f);
            _contentTransform.offsetMin = Vector2.zero;
            _contentTransform.offsetMax = Vector2.zero;
            _contentTransform.anchoredPosition = Vector2.zero;

            var layoutGroup = contentGo.GetComponent<HorizontalLayoutGroup>();
            // UpdateContentLayout repeats this spacing of 18 and the 20+20 side padding in its
            // width formula, so the two must match.
            layoutGroup.spacing = 18f;
            layoutGroup.padding = new RectOffset(20, 20, 10, 10);
            // Columns keep their own sizes, and centre alignment places them in the middle when
            // they do not fill the width.
            layoutGroup.childControlWidth = false;
            layoutGroup.childControlHeight = false;
            layoutGroup.childForceExpandWidth = false;
            layoutGroup.childForceExpandHeight = false;
            layoutGroup.childAlignment = TextAnchor.MiddleCenter;

            _scrollRect.content = _contentTransform;

            // Side Drawer & Action DOCK Bar
            _drawer = SkillTreeDrawerUI.Create(transform, onRefreshRequested: () => {
                // When the drawer asks for a refresh, the columns are rebuilt for the cached
                // player at the current scroll position.
                if (_cachedPlayer != null)
                {
                    Populate(_cachedPlayer, preserveScroll: true);
                }
            });

            // Keystone Hover Tooltip Panel
            BuildHoverTooltip(transform, font);
        }

        private void BuildHoverTooltip(Transform parent, TMP_FontAsset font)
        {
            _hoverTooltip = new GameObject("HoverTooltip", typeof(RectTransform), typeof(Image), typeof(VerticalLayoutGroup), typeof(ContentSizeFitter));
            _hoverTooltip.transform.SetParent(parent, false);
            var rect = _hoverTooltip.GetComponent<RectTransform>();
            // A bottom-centre pivot makes the tooltip's lower edge sit at the point
            // PositionTooltip sets, so it grows upward.
            rect.pivot = new Vector2(0.5f, 0f);
            // The width is fixed at 380. Height starts at 0 and comes from the ContentSizeFitter's
            // preferred size.
            rect.sizeDelta = new Vector2(380f, 0f);

            var img = _hoverTooltip.GetComponent<Image>();
            img.sprite = UIHelper.GetGlassCard();
            img.type = Image.Type.Sliced;
            img.color = new Color(0.04f, 0.06f, 0.09f, 0.98f);

            var vlg = _hoverTooltip.GetComponent<VerticalLayoutGroup>();
            vlg.padding = new RectOffset(16, 16, 12, 12);
            vlg.spacing = 6f;
            // Both text rows span the full inner width (380 minus 16+16 padding) and take their
            // preferred height.
            vlg.childControlWidth = true;
            vlg.childControlHeight = true;
            vlg.childForceExpandWidth = true;
            vlg.childForceExpandHeight = false;

            var csf = _hoverTooltip.GetComponent<ContentSizeFitter>();
            csf.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
            csf.verticalFit = ContentSizeFitter.FitMode.PreferredSize;

            // Title Text
            var titleGo = new GameObject("Title", typeof(RectTransform), typeof(TextMeshProUGUI));
            titleGo.transform.SetParent(_hoverTooltip.transform, false);
            _tooltipTitle = titleGo.GetComponent<TextMeshProUGUI>();
            if (font != null) _tooltipTitle.font = font;
            _tooltipTitle.fontSize = 13f;
            _tooltipTitle.alignment = TextAlignmentOptions.Center;

            // Content Text
            var contentGo = new GameObject("Content", typeof(RectTransform), typeof(TextMeshProUGUI));
            contentGo.transform.SetParent(_hoverTooltip.transform, false);
            _tooltipContent = contentGo.GetComponent<TextMeshProUGUI>();
            if (font != null) _tooltipContent.font = font;
            _tooltipContent.fontSize = 11f;
            _tooltipContent.lineSpacing = 1.15f;
            _tooltipContent.alignment = TextAlignmentOptions.Center;

            // Add CanvasGroup to avoid raycast blocking
            var cg = _hoverTooltip.AddComponent<CanvasGroup>();
            // Blocks no raycasts, so pointer events reach the sockets underneath.
            cg.blocksRaycasts = false;

            // Starts hidden until ShowKeystoneTooltip is called.
            _hoverTooltip.SetActive(false);
        }

        public void ShowKeystoneTooltip(KeystoneDefinition keystone, int milestone, bool isUnlocked, Vector3 worldPos)
        {
            // Does nothing until BuildHoverTooltip has run.
            if (_hoverTooltip == null || _tooltipTitle == null || _tooltipContent == null) return;

            // Three cases: a keystone is already chosen; no keystone and the socket is unlocked;
            // or the socket is locked and the tooltip shows the level needed.
            if (keystone != null)
            {
                // Skills without a dedicated icon get an extra note after the title. Those with
                // one get nothing appended.
                string artworkLabel = KeystoneIconManager.HasDedicatedIcon(keystone.Id) 
                    ? "" 
                    : " <color=#B8A99A><size=80%>(Artwork In Progress)</size></color>";

                _tooltipTitle.text = $"<color=#F59E0B><b>{keystone.Name}</b></color> <size=80%><color=#B8A99A>(Level {milestone} Talent)</color></size>{artworkLabel}";
                _tooltipContent.text = $"<color=#F3EBE1>{keystone.Description}</color>\n<size=85%><color=#ECC267>Click socket to modify talent.</color></size>";
            }
            else if (isUnlocked)
            {
                _tooltipTitle.text = $"<color=#F59E0B><b>Level {milestone} Keystone Socket</b></color>";
                _tooltipContent.text = "<color=#F3EBE1>Talent slot available!</color>\n<size=85%><color=#ECC267>Click to choose a talent.</color></size>";
            }
            else
            {
                _tooltipTitle.text = $"<color=#B8A99A>Level {milestone} Keystone Socket</color>";
                _tooltipContent.text = $"<color=#8C7B6E>Unlocks at Skill Level {milestone}.</color>\n<size=85%><color=#ECC267>Click to preview talents.</color></size>";
            }

            // The tooltip is placed 20 units above the given point and then clamped horizontally.
            PositionTooltip(worldPos, 20f);
            // Moved last among its siblings so it draws above the scroll view and the drawer.
            _hoverTooltip.transform.SetAsLastSibling();
            _hoverTooltip.SetActive(true);
        }

        public void HideHoverTooltip()
        {
            if (_hoverTooltip != null)
            {
                _hoverTooltip.SetActive(false);
            }
        }

        /// <summary>
        /// Sets the position, forces a layout pass so the corners reflect the final size, then
        /// clamps X so the whole width stays on screen with a 14-unit margin.
        /// </summary>
        private void PositionTooltip(Vector3 worldPos, float yOffset)
        {
            if (_hoverTooltip == null) return;
            var rect = _hoverTooltip.GetComponent<RectTransform>();

            // position tooltip above the target (yOffset pixels above the target top/center)
            rect.position = worldPos + new Vector3(0f, yOffset, 0f);

            // Rebuild layout immediately so size is accurate
            LayoutRebuilder.ForceRebuildLayoutImmediate(rect);

            // screen-clamping
            Vector3[] worldCorners = new Vector3[4];
            rect.GetWorldCorners(worldCorners);
            // Half the width from the world corners. For example, with a half-width of 190 on a
            // 1920-wide screen, X is clamped to the range 204 to 1716.
            float halfWidth = (worldCorners[2].x - worldCorners[0].x) * 0.5f;
            float screenWidth = Screen.width;
            float rawX = rect.position.x;
            float minX = halfWidth + 14f;
            float maxX = screenWidth - halfWidth - 14f;
            // Only X is clamped. The vertical position is left as placed.
            float clampedX = Mathf.Clamp(rawX, minX, maxX);
            rect.position = new Vector3(clampedX, rect.position.y, rect.position.z);
        }


        private void CreateFilterButton(Transform parent, TMP_FontAsset font, Sprite whiteSprite, string label, SkillCategoryType? filterCategory)
        {
            // Each button carries a LayoutElement so the filter row's layout group can read its
            // preferred size.
            var btnGo = new GameObject("Filter_" + label, typeof(RectTransform), typeof(Image), typeof(Button), typeof(LayoutElement));
            btnGo.transform.SetParent(parent, false);
            var rect = btnGo.GetComponent<RectTransform>();
            rect.sizeDelta = new Vector2(110f, FilterBarHeight);

            var layoutEl = btnGo.GetComponent<LayoutElement>();
            // The preferred size is what the row layout uses. The sizeDelta above is replaced once
            // layout runs.
            layoutEl.preferredWidth = 110f;
            layoutEl.preferredHeight = FilterBarHeight;

            var bg = btnGo.GetComponent<Image>();
            bg.sprite = whiteSprite;
            // The background is transparent but stays a raycast target, so the whole 110×40 area
            // takes clicks.
            bg.color = Color.clear;

            // Active filter bottom glowing line indicator
            bool isActive = _activeCategoryFilter == filterCategory;
            // At build time the filter is still null, so only the ALL button starts with a visible
            // indicator.
            var activeBarGo = new GameObject("ActiveIndicator", typeof(RectTransform), typeof(Image));
            activeBarGo.transform.SetParent(btnGo.transform, false);
            var barRect = activeBarGo.GetComponent<RectTransform>();
            // A 3-unit bar spanning 10% to 90% of the button width, sitting 1.5 above the bottom
            // edge.
            barRect.anchorMin = new Vector2(0.1f, 0f);
            barRect.anchorMax = new Vector2(0.9f, 0f);
            barRect.pivot = new Vector2(0.5f, 0f);
            barRect.anchoredPosition = new Vector2(0f, 1.5f);
            barRect.sizeDelta = new Vector2(0f, 3f);
            
            var barImg = activeBarGo.GetComponent<Image>();
            barImg.sprite = whiteSprite;
            barImg.color = isActive ? UIHelper.AmberGoldConduit : Color.clear;
            barImg.raycastTarget = false;

            // Button Label
            var textGo = new GameObject("Label", typeof(RectTransform), typeof(TextMeshProUGUI));
            textGo.transform.SetParent(btnGo.transform, false);
            var textRect = textGo.GetComponent<RectTransform>();
            textRect.anchorMin = Vector2.zero;
            textRect.anchorMax = Vector2.one;
            textRect.offsetMin = Vector2.zero;
            textRect.offsetMax = Vector2.zero;

            var labelComp = textGo.GetComponent<TextMeshProUGUI>();
            // Falls back to looking up the game font again when none was passed in. The label
            // keeps its default font if both are null.
            var fontToUse = font ?? UIHelper.GetValheimFont();
            if (fontToUse != null)
            {
                labelComp.font = fontToUse;
            }
            labelComp.text = "<b>" + label + "</b>";
            labelComp.fontSize = 12f;
            labelComp.alignment = TextAlignmentOptions.Center;
            // No wrapping, so long labels such as RESOURCES stay on one line inside the 110 width.
            labelComp.textWrappingMode = TextWrappingModes.NoWrap;
            labelComp.color = isActive ? UIHelper.NorseGoldText : UIHelper.MutedParchment;

            // Configure Button ColorBlocks
            var button = btnGo.GetComponent<Button>();
            // The ColorBlock tints the label, since the background is transparent.
            button.targetGraphic = labelComp;
            var colors = button.colors;
            // The active button's normal and selected colours are gold and the rest muted. Hover
            // and press colours are the same for all buttons.
            colors.normalColor = isActive ? UIHelper.NorseGoldText : UIHelper.MutedParchment;
            colors.highlightedColor = UIHelper.ParchmentText;
            colors.pressedColor = UIHelper.AmberGoldConduit;
            colors.selectedColor = isActive ? UIHelper.NorseGoldText : UIHelper.MutedParchment;
            button.colors = colors;

            // Track for visual updates
            _filterBtnList.Add((btnGo, bg, barImg, labelComp, filterCategory));

            // Hook Click Event
            button.onClick.AddListener(() => {
                // The captured category becomes the active filter, with null for ALL.
                _activeCategoryFilter = filterCategory;
                UpdateFilterButtonVisuals();
                UIHelper.PlaySfx("sfx_gui_button");
                
                // Refresh columns if player is active
                if (_cachedPlayer != null)
                {
                    // Scroll is reset to the start because the set of columns changes.
                    Populate(_cachedPlayer, preserveScroll: false);
                }
            });
        }

        /// <summary>
        /// Restyles every tracked button from the current filter, using the same colours as
        /// Populate's button loop but without touching visibility.
        /// </summary>
        private void UpdateFilterButtonVisuals()
        {
            foreach (var tuple in _filterBtnList)
            {
                var btnGo = tuple.Item1;
                Image bg = tuple.Item2;
                Image activeBar = tuple.Item3;
                TMP_Text label = tuple.Item4;
                SkillCategoryType? cat = tuple.Item5;

                bool isActive = _activeCategoryFilter == cat;

                if (bg != null)
                {
                    bg.color = Color.clear;
                }

                if (activeBar != null)
                {
                    activeBar.color = isActive ? UIHelper.AmberGoldConduit : Color.clear;
                }

                // The label colour is set directly on top of the ColorBlock tint, so the change
                // shows at once.
                label.color = isActive ? UIHelper.NorseGoldText : UIHelper.MutedParchment;

                // Update ColorBlocks
                var button = btnGo.GetComponent<Button>();
                if (button != null)
                {
                    var colors = button.colors;
                    colors.normalColor = isActive ? UIHelper.NorseGoldText : UIHelper.MutedParchment;
                    colors.highlightedColor = UIHelper.ParchmentText;
                    colors.pressedColor = UIHelper.AmberGoldConduit;
                    colors.selectedColor = isActive ? UIHelper.NorseGoldText : UIHelper.MutedParchment;
                    button.colors = colors;
                }
            }
        }

        /// <summary>
        /// Invoked by player menu tabs. Populates dynamic runic column stacks with grouped, filtered skills.
        /// </summary>
        public void Populate(Player player, bool preserveScroll = false)
        {
            // The player is cached before any early return, so filter clicks and refresh requests
            // can later rebuild for it.
            _cachedPlayer = player;
            if (_contentTransform == null)
            {
                return;
            }

            // The scroll position is read before the columns are torn down, so the position the
            // user last saw is the one restored.
            float savedScroll = preserveScroll && _scrollRect != null ? _scrollRect.horizontalNormalizedPosition : 0f;

            ClearColumns();

            // With no Skills object the columns stay cleared and the populated flag and signature
            // are not updated.
            Skills skills = player.GetSkills();
            if (skills == null)
            {
                return;
            }

            TMP_FontAsset font = UIHelper.GetValheimFont();

            // Discover trained skills (Level > 0 or Accumulator > 0)
            var trainedSkills = skills.GetSkillList()
                .Where(s => s.m_level > 0f || s.m_accumulator > 0f)
                .ToList();

            // Discover which categories actually have trained skills for dynamic hiding
            var categoriesWithTrainedSkills = new HashSet<SkillCategoryType>(
                trainedSkills.Select(s => SkillCategory.GetCategory(s.m_info.m_skill)));

            // Reset filter to ALL if current filter was dynamically hidden due to having no skills
            if (_activeCategoryFilter.HasValue && !categoriesWithTrainedSkills.Contains(_activeCategoryFilter.Value))
            {
                // If the chosen category no longer has trained skills, its button is about to be
                // hidden, so the filter falls back to ALL.
                _activeCategoryFilter = null;
            }

            // Update Filter Buttons visibility and colors
            foreach (var tuple in _filterBtnList)
            {
                var btnGo = tuple.Item1;
                Image bg = tuple.Item2;
                Image activeBar = tuple.Item3;
                TMP_Text label = tuple.Item4;
                SkillCategoryType? cat = tuple.Item5;

                // Dynamic Tab Bar Filtering: hide categories with no trained skills
                bool showTab = cat == null || categoriesWithTrainedSkills.Contains(cat.Value);
                // ALL is always shown. Other buttons show only when their category has at least
                // one trained skill.
                btnGo.SetActive(showTab);

                // Compared after the possible reset above, so the styling matches the filter the
                // columns are built with.
                bool isActive = _activeCategoryFilter == cat;

                if (bg != null)
                {
                    bg.color = Color.clear;
                }

                if (activeBar != null)
                {
                    activeBar.color = isActive ? UIHelper.AmberGoldConduit : Color.clear;
                }

                label.color = isActive ? UIHelper.NorseGoldText : UIHelper.MutedParchment;

                // Update ColorBlocks
                var button = btnGo.GetComponent<Button>();
                if (button != null)
                {
                    var colors = button.colors;
                    colors.normalColor = isActive ? UIHelper.NorseGoldText : UIHelper.MutedParchment;
                    colors.highlightedColor = UIHelper.ParchmentText;
                    colors.pressedColor = UIHelper.AmberGoldConduit;
                    colors.selectedColor = isActive ? UIHelper.NorseGoldText : UIHelper.MutedParchment;
                    button.colors = colors;
                }
            }

            // Sorted by category enum value, then by SkillCategory's order within the category,
            // then by the skill name as a final tie-break, which keeps the column order the same
            // between rebuilds.
            var filteredSkills = trainedSkills
                .Where(s => !_activeCategoryFilter.HasValue || SkillCategory.GetCategory(s.m_info.m_skill) == _activeCategoryFilter.Value)
                .OrderBy(s => (int)SkillCategory.GetCategory(s.m_info.m_skill))
                .ThenBy(s => SkillCategory.GetSkillOrder(s.m_info.m_skill))
                .ThenBy(s => s.m_info.m_skill.ToString())
                .ToList();

            // Generate and inject Rune Columns
            foreach (var skill in filteredSkills)
            {
                // Each column is parented to the content and tracked so the next ClearColumns can
                // remove it.
                var column = RuneColumnUI.Create(_contentTransform, player, skill, font);
                _activeColumns.Add(column);
            }

            // Compute total width of Content container and parent offsets
            UpdateContentLayout(filteredSkills.Count, savedScroll);
            _hasPopulated = true;
            // The signature is stored only after a full rebuild, so an aborted Populate leaves
            // RefreshIfChanged free to try again.
            _lastStateSignature = ComputeStateSignature(player);
        }

        /// <summary>
        /// Computes the content width from the column count and, if it fits in the viewport,
        /// centres the content. Otherwise it fixes the content width, enables scrolling and
        /// restores the given normalized position.
        /// </summary>
        private void UpdateContentLayout(int columnCount, float targetScrollPos = 0f)
        {
            if (_contentTransform == null || _scrollRect == null) return;

            float columnWidth = RuneColumnUI.ColumnWidth;
            float spacing = 18f;
            // Must match the layout group's padding of 20+20 and spacing of 18.
            float sidePaddingTotal = 40f; // Horizontal padding (20 left + 20 right)

            // Compute exact content width
            float requiredWidth = columnCount > 0
                ? (columnCount * columnWidth) + ((columnCount - 1) * spacing) + sidePaddingTotal
                : 0f;

            // Dynamically calculate viewport width to avoid race conditions with canvas rebuild cycles
            float viewportWidth;
            // Reads the laid-out viewport width. A width of 0 means layout has not run yet, so an
            // estimate is used instead.
            if (_scrollRect.viewport != null && _scrollRect.viewport.rect.width > 0f)
            {
                viewportWidth = _scrollRect.viewport.rect.width;
            }
            else
            {
                // Fallback when the viewport has not been laid out yet
                // (the screen less the scroll view's 20 + 20 side margins)
                viewportWidth = Screen.width - 40f;
            }

            // Three columns, for example, need 3×ColumnWidth + 2×18 + 40. Zero columns need 0,
            // which always fits.
            if (requiredWidth <= viewportWidth)
            {
                // Fit-to-screen center alignment mode
                _contentTransform.anchorMin = new Vector2(0f, 0f);
                // Fit mode: the content is stretched to the viewport, the layout group centres the
                // columns, and horizontal scrolling is turned off so Update ignores the wheel.
                _contentTransform.anchorMax = new Vector2(1f, 1f);
                _contentTransform.pivot = new Vector2(0.5f, 0.5f);
                _contentTransform.offsetMin = Vector2.zero;
                _contentTransform.offsetMax = Vector2.zero;
                _contentTransform.sizeDelta = Vector2.zero;
                _contentTransform.anchoredPosition = Vector2.zero;
                _scrollRect.horizontal = false;
            }
            else
            {
                // Fixed-width horizontal scrolling mode, stretching to full height
                _contentTransform.anchorMin = new Vector2(0f, 0f);
                // Scroll mode: the content is anchored to the left edge with a left pivot and
                // requiredWidth wide. The zero height delta keeps it at full height.
                _contentTransform.anchorMax = new Vector2(0f, 1f);
                _contentTransform.pivot = new Vector2(0f, 0.5f);
                _contentTransform.offsetMin = Vector2.zero;
                _contentTransform.offsetMax = Vector2.zero;
                _contentTransform.sizeDelta = new Vector2(requiredWidth, 0f);
                _contentTransform.anchoredPosition = Vector2.zero;
                _scrollRect.horizontal = true;

                // Forces a canvas update so the ScrollRect sees the new content size before the
                // normalized position is applied. Without it the restore could use stale bounds.
                Canvas.ForceUpdateCanvases();
                // The restored position is clamped to 0–1. In fit mode it is dropped, since
                // nothing scrolls.
                _scrollRect.horizontalNormalizedPosition = Mathf.Clamp01(targetScrollPos);
            }
        }

        private void Update()
        {
            if (!gameObject.activeInHierarchy)
            {
                return;
            }

            // While the drawer is open, the wheel is left to it and the columns do not move.
            if (IsDrawerOpen)
            {
                return; // Let the drawer's own ScrollRect handle mouse scrolling
            }

            // Mouse wheel capture (using Input.mouseScrollDelta.y)
            float scrollDelta = Input.mouseScrollDelta.y;
            // Small wheel deltas are ignored. The wheel acts only when the content is wide enough
            // for horizontal scrolling.
            if (Mathf.Abs(scrollDelta) > 0.01f)
            {
                if (_scrollRect != null && _scrollRect.horizontal)
                {
                    // Mouse wheel scrolling (forward scroll or backward scroll) moves horizontally
                    float standardProgress = scrollDelta * 0.08f;
                    // Each wheel unit moves 0.08 of the full range, and forward movement goes
                    // toward the left. For example, a delta of 1 at 0.5 gives 0.42, and at 0.05 it
                    // clamps to 0.
                    _scrollRect.horizontalNormalizedPosition = Mathf.Clamp01(
                        _scrollRect.horizontalNormalizedPosition - standardProgress
                    );
                }
            }
        }
    }
}
