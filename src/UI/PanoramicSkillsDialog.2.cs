using System;
using System.Collections.Generic;
using System.Linq;
using BepInEx;
using HarmonyLib;
using Jotunn.Configs;
using Jotunn.Entities;
using Jotunn.Extensions;
using Jotunn.Managers;
using Jotunn.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VikingSkills.Data;
using VikingSkills.Configuration;
using VikingSkills.Keystones;

namespace VikingSkills.UI
{
    public class PanoramicSkillsDialog : MonoBehaviour
    {
        public static PanoramicSkillsDialog Instance { get; private set; }
        public static bool IsOpen => Instance != null && Instance.gameObject.activeSelf;

        private ScrollRect _scrollRect;
        private RectTransform _contentTransform;
        private TextMeshProUGUI _headerTitle;
        private readonly List<RuneColumnUI> _activeColumns = new List<RuneColumnUI>();
        private SkillTreeDrawerUI _drawer;

        private SkillCategoryType? _activeCategoryFilter = null;
        private readonly List<(GameObject button, Image glass, Image indicator, TMP_Text label, SkillCategoryType? filterCategory)> _filterBtnList = new List<(GameObject, Image, Image, TMP_Text, SkillCategoryType?)>();
        private Player _cachedPlayer = null;

        private GameObject _hoverTooltip = null;
        private TextMeshProUGUI _tooltipTitle = null;
        private TextMeshProUGUI _tooltipContent = null;

        public static void EnsureInitialized(Transform parentCanvas)
        {
            // Only one dialog is ever created. Later calls, even with a different canvas, return
            // without doing anything.
            if (Instance != null) return;

            GameObject dialogObj = new GameObject("VikingSkills_PanoramicDialog", typeof(RectTransform));
            dialogObj.transform.SetParent(parentCanvas, false);

            RectTransform dialogRect = dialogObj.GetComponent<RectTransform>();
            dialogRect.anchorMin = Vector2.zero;
            dialogRect.anchorMax = Vector2.one;
            dialogRect.offsetMin = Vector2.zero;
            dialogRect.offsetMax = Vector2.zero;

            Instance = dialogObj.AddComponent<PanoramicSkillsDialog>();
            Instance.BuildInterface();
            // The dialog is built fully and then hidden. Only Show makes it visible, after it has
            // been populated.
            dialogObj.SetActive(false);

            // The handler is removed again in OnDestroy, so a destroyed dialog is not called
            // through the static event.
            KeystoneManager.OnKeystonesChanged += Instance.OnKeystonesChangedHandler;
        }

        private void OnDestroy()
        {
            KeystoneManager.OnKeystonesChanged -= OnKeystonesChangedHandler;
        }

        private void OnKeystonesChangedHandler()
        {
            if (IsOpen && _cachedPlayer != null)
            {
                // The scroll position is kept so that a talent change does not jump the view back
                // to the first column. While the panel is hidden nothing is rebuilt, and Show
                // repopulates on its next opening.
                Populate(_cachedPlayer, preserveScroll: true);
            }
        }

        public static void OpenSkillTree(Skills.SkillType skillType)
        {
            if (Instance != null && Player.m_localPlayer != null && Instance._drawer != null)
            {
                Instance.HideHoverTooltip();
                Instance._drawer.Open(Player.m_localPlayer, skillType);
            }
        }

        public static void OpenSkillTreeWithShelf(Skills.SkillType skillType, int milestone)
        {
            if (Instance != null && Player.m_localPlayer != null && Instance._drawer != null)
            {
                Instance.HideHoverTooltip();
                Instance._drawer.Open(Player.m_localPlayer, skillType);
                // The drawer is opened for the skill before the shelf, because the shelf works on
                // the drawer's current skill.
                Instance._drawer.OpenSelectionShelf(milestone);
            }
        }

        public static void Show(Player player)
        {
            if (!ModConfig.ModEnabled.Value) return;

            // The dialog is created lazily under the inventory GUI the first time it is needed. If
            // that GUI does not exist yet, Show does nothing.
            if (Instance == null && InventoryGui.instance != null)
            {
                EnsureInitialized(InventoryGui.instance.transform);
            }

            if (Instance != null)
            {
                Instance._cachedPlayer = player;
                Instance.Populate(player);
                Instance.gameObject.SetActive(true);
                UIHelper.PlaySfx("sfx_gui_button");
            }
        }

        public static void Hide()
        {
            if (Instance != null && Instance.gameObject.activeSelf)
            {
                Instance.HideHoverTooltip();
                // An open drawer is closed first and the panel stays up. Closing takes one step
                // per drawer layer, matching Escape in Update.
                if (Instance._drawer != null && Instance._drawer.gameObject.activeSelf)
                {
                    Instance._drawer.Close();
                    return;
                }
                Instance.gameObject.SetActive(false);
                UIHelper.PlaySfx("sfx_gui_button");
            }
        }

        private void BuildInterface()
        {
            TMP_FontAsset valFont = UIHelper.GetValheimFont();
            Sprite whiteSprite = UIHelper.GetWhiteSprite();

            Image bgImage = gameObject.AddComponent<Image>();
            bgImage.sprite = whiteSprite;
            bgImage.color = new Color(0.06f, 0.05f, 0.04f, 0.96f);

            GameObject headerBar = new GameObject("HeaderBanner", typeof(RectTransform), typeof(Image));
            headerBar.transform.SetParent(transform, false);
            RectTransform headerRect = headerBar.GetComponent<RectTransform>();
            headerRect.anchorMin = new Vector2(0f, 1f);
            headerRect.anchorMax = new Vector2(1f, 1f);
            headerRect.pivot = new Vector2(0.5f, 1f);
            headerRect.anchoredPosition = Vector2.zero;
            headerRect.sizeDelta = new Vector2(0f, 82f);

            Image headerImg = headerBar.GetComponent<Image>();
            headerImg.sprite = UIHelper.GetHeaderBanner();
            headerImg.type = Image.Type.Sliced;
            headerImg.color = Color.white;

            UIHelper.CreateReturnButton(headerBar.transform, new Vector2(-24f, -10f), new Vector2(136f, 36f), new Vector2(1f, 1f), new Vector2(1f, 1f), new Vector2(1f, 1f), "RETURN", () => Hide(), valFont);

            GameObject titleObj = new GameObject("TitleText", typeof(RectTransform), typeof(TextMeshProUGUI));
            titleObj.transform.SetParent(headerBar.transform, false);
            RectTransform titleRect = titleObj.GetComponent<RectTransform>();
            titleRect.anchorMin = new Vector2(0.5f, 1f);
            titleRect.anchorMax = new Vector2(0.5f, 1f);
            titleRect.pivot = new Vector2(0.5f, 1f);
            titleRect.anchoredPosition = new Vector2(0f, -12f);
            titleRect.sizeDelta = new Vector2(300f, 24f);

            _headerTitle = titleObj.GetComponent<TextMeshProUGUI>();
            if (valFont != null) _headerTitle.font = valFont;
            string character = Localization.instance != null ? Localization.instance.Localize("$inventory_skills") : "SKILLS";
            _headerTitle.text = "<b><color=#E5A93C>—  " + character.ToUpper() + "  —</color></b>";
            _headerTitle.fontSize = 17f;
            _headerTitle.alignment = TextAlignmentOptions.Center;

            GameObject filterRow = new GameObject("FilterRow", typeof(RectTransform), typeof(HorizontalLayoutGroup));
            filterRow.transform.SetParent(headerBar.transform, false);
            RectTransform filterRect = filterRow.GetComponent<RectTransform>();
            filterRect.anchorMin = new Vector2(0.5f, 0f);
            filterRect.anchorMax = new Vector2(0.5f, 0f);
            filterRect.pivot = new Vector2(0.5f, 0f);
            filterRect.anchoredPosition = new Vector2(0f, 0f);
            filterRect.sizeDelta = new Vector2(800f, 28f);

            HorizontalLayoutGroup filterLayout = filterRow.GetComponent<HorizontalLayoutGroup>();
            filterLayout.spacing = 16f;
            filterLayout.childAlignment = TextAnchor.MiddleCenter;
            filterLayout.childControlWidth = true;
            filterLayout.childControlHeight = true;
            filterLayout.childForceExpandWidth = false;
            filterLayout.childForceExpandHeight = false;

            CreateFilterButton(filterRow.transform, valFont, whiteSprite, "ALL", null);
            CreateFilterButton(filterRow.transform, valFont, whiteSprite, "WEAPONS", SkillCategoryType.Weapons);
            CreateFilterButton(filterRow.transform, valFont, whiteSprite, "DEFENSE", SkillCategoryType.Defense);
            CreateFilterButton(filterRow.transform, valFont, whiteSprite, "MAGIC", SkillCategoryType.Magic);
            CreateFilterButton(filterRow.transform, valFont, whiteSprite, "MOBILITY", SkillCategoryType.Mobility);
            CreateFilterButton(filterRow.transform, valFont, whiteSprite, "RESOURCES", SkillCategoryType.Resources);

            GameObject scrollObj = new GameObject("ScrollView", typeof(RectTransform), typeof(ScrollRect));
            scrollObj.transform.SetParent(transform, false);
            RectTransform scrollRect = scrollObj.GetComponent<RectTransform>();
            scrollRect.anchorMin = new Vector2(0f, 0f);
            scrollRect.anchorMax = new Vector2(1f, 1f);
            scrollRect.pivot = new Vector2(0.5f, 0.5f);
            scrollRect.offsetMin = new Vector2(20f, 20f);
            scrollRect.offsetMax = new Vector2(-20f, -88f);

            _scrollRect = scrollObj.GetComponent<ScrollRect>();
            _scrollRect.horizontal = true;
            _scrollRect.vertical = false;
            _scrollRect.movementType = ScrollRect.MovementType.Clamped;
            _scrollRect.scrollSensitivity = 25f;

            GameObject viewport = new GameObject("Viewport", typeof(RectTransform), typeof(RectMask2D));
            viewport.transform.SetParent(scrollObj.transform, false);
            RectTransform viewRect = viewport.GetComponent<RectTransform>();
            viewRect.anchorMin = Vector2.zero;
            viewRect.anchorMax = Vector2.one;
            viewRect.offsetMin = Vector2.zero;
            viewRect.offsetMax = Vector2.zero;
            _scrollRect.viewport = viewRect;

            GameObject contentObj = new GameObject("Content", typeof(RectTransform), typeof(HorizontalLayoutGroup));
            contentObj.transform.SetParent(viewport.transform, false);
            _contentTransform = contentObj.GetComponent<RectTransform>();
            _contentTransform.anchorMin = new Vector2(0f, 0f);
            _contentTransform.anchorMax = new Vector2(1f, 1f);
            _contentTransform.pivot = new Vector2(0.5f, 0.5f);
            _contentTransform.offsetMin = Vector2.zero;
            _contentTransform.offsetMax = Vector2.zero;
            _contentTransform.anchoredPosition = Vector2.zero;

            HorizontalLayoutGroup contentLayout = contentObj.GetComponent<HorizontalLayoutGroup>();
            contentLayout.spacing = 18f;
            contentLayout.padding = new RectOffset(20, 20, 10, 10);
            contentLayout.childControlWidth = false;
            contentLayout.childControlHeight = false;
            contentLayout.childForceExpandWidth = false;
            contentLayout.childForceExpandHeight = false;
            contentLayout.childAlignment = TextAnchor.MiddleCenter;

            _scrollRect.content = _contentTransform;

            // Instantiate the integrated drawer
            _drawer = SkillTreeDrawerUI.Create(transform, () => {
                if (_cachedPlayer != null)
                {
                    // Re-populate columns to show updated keystone sockets after a selection is made
                    Populate(_cachedPlayer, preserveScroll: true);
                }
            });

            BuildHoverTooltip(transform, valFont);
        }

        private void BuildHoverTooltip(Transform parent, TMP_FontAsset font)
        {
            _hoverTooltip = new GameObject("HoverTooltip", typeof(RectTransform), typeof(Image), typeof(VerticalLayoutGroup), typeof(ContentSizeFitter));
            _hoverTooltip.transform.SetParent(parent, false);

            RectTransform rect = _hoverTooltip.GetComponent<RectTransform>();
            rect.pivot = new Vector2(0.5f, 0f);
            // The width is fixed at 380 px, and the ContentSizeFitter grows only the height to fit
            // the text.
            rect.sizeDelta = new Vector2(380f, 0f);

            Image img = _hoverTooltip.GetComponent<Image>();
            img.sprite = UIHelper.GetGlassCard();
            img.type = Image.Type.Sliced;
            img.color = new Color(0.04f, 0.06f, 0.09f, 0.98f);

            VerticalLayoutGroup layout = _hoverTooltip.GetComponent<VerticalLayoutGroup>();
            layout.padding = new RectOffset(16, 16, 12, 12);
            layout.spacing = 6f;
            layout.childControlWidth = true;
            layout.childControlHeight = true;
            layout.childForceExpandWidth = true;
            layout.childForceExpandHeight = false;

            ContentSizeFitter fitter = _hoverTooltip.GetComponent<ContentSizeFitter>();
            fitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
            fitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;

            GameObject titleObj = new GameObject("Title", typeof(RectTransform), typeof(TextMeshProUGUI));
            titleObj.transform.SetParent(_hoverTooltip.transform, false);
            _tooltipTitle = titleObj.GetComponent<TextMeshProUGUI>();
            if (font != null) _tooltipTitle.font = font;
            _tooltipTitle.fontSize = 13f;
            _tooltipTitle.alignment = TextAlignmentOptions.Center;

            GameObject contentObj = new GameObject("Content", typeof(RectTransform), typeof(TextMeshProUGUI));
            contentObj.transform.SetParent(_hoverTooltip.transform, false);
            _tooltipContent = contentObj.GetComponent<TextMeshProUGUI>();
            if (font != null) _tooltipContent.font = font;
            _tooltipContent.fontSize = 11f;
            _tooltipContent.lineSpacing = 1.15f;
            _tooltipContent.alignment = TextAlignmentOptions.Center;

            CanvasGroup cg = _hoverTooltip.AddComponent<CanvasGroup>();
            // The tooltip must not block raycasts. Otherwise, placed over the cursor, it would
            // steal hover from the socket underneath and flicker.
            cg.blocksRaycasts = false;

            _hoverTooltip.SetActive(false);
        }

        public void ShowKeystoneTooltip(KeystoneDefinition keystone, int milestone, bool isUnlocked, Vector3 worldPos)
        {
            if (_hoverTooltip == null || _tooltipTitle == null || _tooltipContent == null) return;

            if (keystone != null)
            {
                string artBadge = KeystoneIconManager.HasDedicatedIcon(keystone.Id) ? "" : " <color=#B8A99A><size=80%>(Artwork In Progress)</size></color>";
                _tooltipTitle.text = $"<color=#F59E0B><b>{keystone.Name}</b></color> <size=80%><color=#B8A99A>(Level {milestone} Talent)</color></size>{artBadge}";
                _tooltipContent.text = $"<color=#F3EBE1>{keystone.Description}</color>\n" +
                                       $"<size=85%><color=#ECC267>Click socket to modify talent.</color></size>";
            }
            else if (isUnlocked)
            {
                _tooltipTitle.text = $"<color=#F59E0B><b>Level {milestone} Keystone Socket</b></color>";
                _tooltipContent.text = "<color=#F3EBE1>Talent slot available!</color>\n" +
                                       "<size=85%><color=#ECC267>Click to choose a talent.</color></size>";
            }
            else
            {
                _tooltipTitle.text = $"<color=#B8A99A>Level {milestone} Keystone Socket</color>";
                _tooltipContent.text = $"<color=#8C7B6E>Unlocks at Skill Level {milestone}.</color>\n" +
                                       "<size=85%><color=#ECC267>Click to preview talents.</color></size>";
            }

            PositionTooltip(worldPos, 20f);
            // Moving the tooltip to last sibling draws it above the columns and the drawer, which
            // are created earlier under the same parent.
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

        private void PositionTooltip(Vector3 worldPos, float yOffset)
        {
            if (_hoverTooltip == null) return;
            RectTransform rect = _hoverTooltip.GetComponent<RectTransform>();

            rect.position = worldPos + new Vector3(0f, yOffset, 0f);

            // The layout is rebuilt immediately so the corners below reflect the new text size
            // rather than the previous tooltip.
            LayoutRebuilder.ForceRebuildLayoutImmediate(rect);

            Vector3[] corners = new Vector3[4];
            rect.GetWorldCorners(corners);
            float halfWidth = (corners[2].x - corners[0].x) * 0.5f;

            float screenWidth = Screen.width;
            float currentCenterX = rect.position.x;

            // The centre is clamped so the whole tooltip stays at least 14 px inside the screen
            // horizontally. This assumes world X equals screen pixels, as on a screen-space
            // overlay canvas. Vertical position is not clamped.
            float minCenter = halfWidth + 14f;
            float maxCenter = screenWidth - halfWidth - 14f;
            float clampedX = Mathf.Clamp(currentCenterX, minCenter, maxCenter);

            rect.position = new Vector3(clampedX, rect.position.y, rect.position.z);
        }

        private void CreateFilterButton(Transform parent, TMP_FontAsset font, Sprite whiteSprite, string label, SkillCategoryType? filterCategory)
        {
            GameObject btnObj = new GameObject("Filter_" + label, typeof(RectTransform), typeof(Image), typeof(Button), typeof(LayoutElement));
            btnObj.transform.SetParent(parent, false);

            RectTransform btnRect = btnObj.GetComponent<RectTransform>();
            btnRect.sizeDelta = new Vector2(110f, 28f);

            LayoutElement le = btnObj.GetComponent<LayoutElement>();
            le.preferredWidth = 110f;
            le.preferredHeight = 28f;

            Image glassImg = btnObj.GetComponent<Image>();
            glassImg.sprite = whiteSprite;
            glassImg.color = Color.clear;

            // The highlight is set from the filter current at build time. Afterwards,
            // UpdateFilterButtonVisuals and Populate keep it in step.
            bool isActive = (_activeCategoryFilter == filterCategory);

            GameObject indicatorObj = new GameObject("ActiveIndicator", typeof(RectTransform), typeof(Image));
            indicatorObj.transform.SetParent(btnObj.transform, false);
            RectTransform indRect = indicatorObj.GetComponent<RectTransform>();
            indRect.anchorMin = new Vector2(0.1f, 0f);
            indRect.anchorMax = new Vector2(0.9f, 0f);
            indRect.pivot = new Vector2(0.5f, 0f);
            indRect.anchoredPosition = Vector2.zero;
            indRect.sizeDelta = new Vector2(0f, 3f);

            Image indImg = indicatorObj.GetComponent<Image>();
            indImg.sprite = whiteSprite;
            indImg.color = isActive ? UIHelper.AmberGoldConduit : Color.clear;

            GameObject textObj = new GameObject("Label", typeof(RectTransform), typeof(TextMeshProUGUI));
            textObj.transform.SetParent(btnObj.transform, false);
            RectTransform textRect = textObj.GetComponent<RectTransform>();
            textRect.anchorMin = Vector2.zero;
            textRect.anchorMax = Vector2.one;
            textRect.offsetMin = Vector2.zero;
            textRect.offsetMax = Vector2.zero;

            TextMeshProUGUI textComp = textObj.GetComponent<TextMeshProUGUI>();
            TMP_FontAsset activeFont = font ?? UIHelper.GetValheimFont();
            if (activeFont != null) textComp.font = activeFont;
            textComp.text = "<b>" + label + "</b>";
            textComp.fontSize = 12f;
            textComp.alignment = TextAlignmentOptions.Center;
            textComp.textWrappingMode = TextWrappingModes.NoWrap;
            textComp.color = isActive ? UIHelper.NorseGoldText : UIHelper.MutedParchment;

            Button btnComp = btnObj.GetComponent<Button>();
            // The label is the button's target graphic, so hover and press tint the text. The
            // glass image stays transparent.
            btnComp.targetGraphic = textComp;
            ColorBlock colors = btnComp.colors;
            colors.normalColor = isActive ? UIHelper.NorseGoldText : UIHelper.MutedParchment;
            colors.highlightedColor = UIHelper.ParchmentText;
            colors.pressedColor = UIHelper.AmberGoldConduit;
            colors.selectedColor = isActive ? UIHelper.NorseGoldText : UIHelper.MutedParchment;
            btnComp.colors = colors;

            _filterBtnList.Add((btnObj, glassImg, indImg, textComp, filterCategory));

            btnComp.onClick.AddListener(() =>
            {
                // A filter change rebuilds from the left edge rather than keeping the scroll
                // position, since the set of columns changes.
                _activeCategoryFilter = filterCategory;
                UpdateFilterButtonVisuals();
                UIHelper.PlaySfx("sfx_gui_button");
                if (_cachedPlayer != null)
                {
                    Populate(_cachedPlayer);
                }
            });
        }

        private void UpdateFilterButtonVisuals()
        {
            foreach (var tuple in _filterBtnList)
            {
                GameObject btnObj = tuple.button;
                Image glass = tuple.glass;
                Image indicator = tuple.indicator;
                TMP_Text label = tuple.label;
                SkillCategoryType? filterCategory = tuple.filterCategory;

                bool isActive = (_activeCategoryFilter == filterCategory);

                if (glass != null)
                {
                    glass.color = Color.clear;
                }

                if (indicator != null)
                {
                    indicator.color = isActive ? UIHelper.AmberGoldConduit : Color.clear;
                }

                label.color = isActive ? UIHelper.NorseGoldText : UIHelper.MutedParchment;

                Button btnComp = btnObj.GetComponent<Button>();
                if (btnComp != null)
                {
                    ColorBlock colors = btnComp.colors;
                    colors.normalColor = isActive ? UIHelper.NorseGoldText : UIHelper.MutedParchment;
                    colors.highlightedColor = UIHelper.ParchmentText;
                    colors.pressedColor = UIHelper.AmberGoldConduit;
                    colors.selectedColor = isActive ? UIHelper.NorseGoldText : UIHelper.MutedParchment;
                    btnComp.colors = colors;
                }
            }
        }

        public void Populate(Player player, bool preserveScroll = false)
        {
            _cachedPlayer = player;
            // The player is cached before this early return. The keystone and drawer callbacks can
            // then rebuild with the same player later.
            if (_contentTransform == null) return;

            // The current scroll position is read before the old columns are destroyed, because
            // the content width changes once they are gone. Without preserveScroll every rebuild
            // starts at the left edge.
            float targetScrollPos = preserveScroll && _scrollRect != null ? _scrollRect.horizontalNormalizedPosition : 0f;

            // Columns are destroyed and recreated on every call rather than reused. The list is
            // cleared so destroyed columns are never touched again.
            foreach (RuneColumnUI col in _activeColumns)
            {
                if (col != null) Destroy(col.gameObject);
            }
            _activeColumns.Clear();

            Skills skills = player.GetSkills();
            if (skills == null) return;

            TMP_FontAsset valFont = UIHelper.GetValheimFont();
            // Only skills with some level or accumulated experience get a column. A skill at zero
            // with nothing accumulated is treated as untrained.
            var allSkillsList = skills.GetSkillList().Where(s => s.m_level > 0 || s.m_accumulator > 0).ToList();

            var activeCategories = new HashSet<SkillCategoryType>(allSkillsList.Select(s => SkillCategory.GetCategory(s.m_info.m_skill)));

            // If the selected category has no trained skill left, its button is hidden below. The
            // filter falls back to ALL here so the panel is never left filtered to an empty,
            // unreachable category.
            if (_activeCategoryFilter.HasValue && !activeCategories.Contains(_activeCategoryFilter.Value))
            {
                _activeCategoryFilter = null;
            }

            // Buttons for categories with no trained skill are hidden, and ALL (null category) is
            // always shown. The highlight is repainted here too, because the filter may have just
            // been reset above.
            foreach (var tuple in _filterBtnList)
            {
                GameObject btnObj = tuple.button;
                Image glass = tuple.glass;
                Image indicator = tuple.indicator;
                TMP_Text label = tuple.label;
                SkillCategoryType? filterCategory = tuple.filterCategory;

                if (filterCategory == null)
                {
                    btnObj.SetActive(true);
                }
                else
                {
                    bool hasCategoryActive = activeCategories.Contains(filterCategory.Value);
                    btnObj.SetActive(hasCategoryActive);
                }

                bool isActive = (_activeCategoryFilter == filterCategory);

                if (glass != null)
                {
                    glass.color = Color.clear;
                }

                if (indicator != null)
                {
                    indicator.color = isActive ? UIHelper.AmberGoldConduit : Color.clear;
                }

                label.color = isActive ? UIHelper.NorseGoldText : UIHelper.MutedParchment;

                Button btnComp = btnObj.GetComponent<Button>();
                if (btnComp != null)
                {
                    ColorBlock colors = btnComp.colors;
                    colors.normalColor = isActive ? UIHelper.NorseGoldText : UIHelper.MutedParchment;
                    colors.highlightedColor = UIHelper.ParchmentText;
                    colors.pressedColor = UIHelper.AmberGoldConduit;
                    colors.selectedColor = isActive ? UIHelper.NorseGoldText : UIHelper.MutedParchment;
                    btnComp.colors = colors;
                }
            }

            // Columns are ordered by category, then by the category's own skill order. The skill
            // type's name breaks any tie, so the order stays stable from one rebuild to the next.
            var activeSkillsList = allSkillsList
                .Where(s => !_activeCategoryFilter.HasValue || SkillCategory.GetCategory(s.m_info.m_skill) == _activeCategoryFilter.Value)
                .OrderBy(s => (int)SkillCategory.GetCategory(s.m_info.m_skill))
                .ThenBy(s => SkillCategory.GetSkillOrder(s.m_info.m_skill))
                .ThenBy(s => s.m_info.m_skill.ToString())
                .ToList();

            foreach (var skill in activeSkillsList)
            {
                RuneColumnUI col = RuneColumnUI.Create(_contentTransform, player, skill, valFont);
                _activeColumns.Add(col);
            }

            UpdateContentLayout(activeSkillsList.Count, preserveScroll ? targetScrollPos : 0f);
        }

        private void UpdateContentLayout(int columnCount, float targetScrollPos = 0f)
        {
            if (_contentTransform == null || _scrollRect == null) return;

            float colWidth = 340f;
            float spacing = 18f;
            float padding = 40f;
            // Total content width is the sum of the columns, the gaps between them and the 20 px
            // padding on each side. For example, 4 columns give 4*340 + 3*18 + 40 = 1454 px. With
            // no columns the width is 0, so the content fits and horizontal scrolling is turned
            // off. These numbers must match RuneColumnUI's width and the content layout's spacing
            // and padding, or the scroll range will be wrong.
            float totalWidth = columnCount > 0 ? (columnCount * colWidth) + ((columnCount - 1) * spacing) + padding : 0f;

            // Right after the dialog is built, the viewport may not be laid out yet and report a
            // zero width. In that case the code estimates the width as the screen width minus the
            // 20 px margins on each side of the scroll view.
            float viewportWidth = (_scrollRect.viewport != null && _scrollRect.viewport.rect.width > 0)
                ? _scrollRect.viewport.rect.width
                : (Screen.width - 40f);

            // When every column fits, the content stretches over the viewport so the centred
            // layout group centres the columns. Horizontal scrolling is disabled so they cannot be
            // dragged off-centre.
            if (totalWidth <= viewportWidth)
            {
                _contentTransform.anchorMin = new Vector2(0f, 0f);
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
                // When the columns overflow, the content is anchored and pivoted at the left edge
                // with an explicit width. This gives the ScrollRect a real range, with normalized
                // position 0 at the first column.
                _contentTransform.anchorMin = new Vector2(0f, 0f);
                _contentTransform.anchorMax = new Vector2(0f, 1f);
                _contentTransform.pivot = new Vector2(0f, 0.5f);
                _contentTransform.offsetMin = Vector2.zero;
                _contentTransform.offsetMax = Vector2.zero;
                _contentTransform.sizeDelta = new Vector2(totalWidth, 0f);
                _contentTransform.anchoredPosition = Vector2.zero;
                _scrollRect.horizontal = true;

                // The layout is flushed before the position is restored. Otherwise the ScrollRect
                // would still measure the old content size, and the normalized position would map
                // to the wrong offset.
                Canvas.ForceUpdateCanvases();

                float clampedPos = Mathf.Clamp01(targetScrollPos);
                _scrollRect.horizontalNormalizedPosition = clampedPos;
            }
        }

        private void Update()
        {
            if (!gameObject.activeSelf) return;

            // Escape, Tab and gamepad B close only the drawer while it is open. Otherwise they
            // close the panel. The return stops the same keypress from also scrolling.
            if (ZInput.GetButtonDown("JoyButtonB") || Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Tab))
            {
                if (_drawer != null && _drawer.gameObject.activeSelf)
                {
                    _drawer.Close();
                }
                else
                {
                    Hide();
                }
                return;
            }

            float scrollDelta = Input.mouseScrollDelta.y;
            if (Mathf.Abs(scrollDelta) > 0.01f && _scrollRect != null)
            {
                // The mouse wheel scrolls sideways, because the ScrollRect itself is horizontal
                // only. Each wheel notch moves 8% of the range, and the result is clamped to 0–1.
                _scrollRect.horizontalNormalizedPosition = Mathf.Clamp01(
                    _scrollRect.horizontalNormalizedPosition - (scrollDelta * 0.08f)
                );
            }
        }
    }
}
