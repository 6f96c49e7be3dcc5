/*
 * Builds and drives the full-screen skills panel that sits over the inventory GUI.
 * EnsureInitialized creates the single instance and stretches it over the parent canvas. It then
 * builds the header, the category filter row, the sideways-scrolling column area, the skill drawer
 * and the hover tooltip, and hides the result. Show creates the panel lazily under the inventory
 * GUI, remembers the player, populates it and reveals it; Hide closes an open drawer before it
 * hides the panel. The drawer's refresh callback reuses the remembered player, so a keystone
 * change made in the drawer repopulates the columns and keeps the scroll position.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VikingSkills.Data;
using VikingSkills.Configuration;
using VikingSkills.Keystones;

namespace VikingSkills.UI
{
    public partial class PanoramicSkillsDialog : MonoBehaviour
    {
        /// <summary>
        /// The header's title text, set once while the interface is built.
        /// </summary>
        private TextMeshProUGUI _headerTitle;

        public static void EnsureInitialized(Transform parentCanvas)
        {
            // Only one dialog is ever created. Later calls, even with a different canvas, return
            // without doing anything.
            if (Instance != null) return;

            GameObject dialogObj = new GameObject("VikingSkills_PanoramicDialog", typeof(RectTransform));
            dialogObj.transform.SetParent(parentCanvas, false);

            RectTransform dialogRect = dialogObj.GetComponent<RectTransform>();
            // Anchors at both corners with zero offsets, so the panel fills the whole canvas.
            dialogRect.anchorMin = Vector2.zero;
            dialogRect.anchorMax = Vector2.one;
            dialogRect.offsetMin = Vector2.zero;
            dialogRect.offsetMax = Vector2.zero;

            // BuildInterface needs the component in place, because it adds the background Image to
            // this object and parents every part to it.
            Instance = dialogObj.AddComponent<PanoramicSkillsDialog>();
            Instance.BuildInterface();
            // The dialog is built fully and then hidden. Only Show makes it visible, after it has
            // been populated.
            dialogObj.SetActive(false);

            // The handler is removed again in OnDestroy, so a destroyed dialog is not called
            // through the static event.
            KeystoneManager.OnKeystonesChanged += Instance.OnKeystonesChangedHandler;
        }

        public static void Show(Player player)
        {
            // With the mod turned off in the settings, the panel neither opens nor is created.
            if (!ModConfig.ModEnabled.Value) return;

            // The dialog is created lazily under the inventory GUI the first time it is needed. If
            // that GUI does not exist yet, Show does nothing.
            if (Instance == null && InventoryGui.instance != null)
            {
                EnsureInitialized(InventoryGui.instance.transform);
            }

            if (Instance != null)
            {
                // Kept for the drawer's refresh callback, which BuildInterface sets up.
                Instance._cachedPlayer = player;
                // Populated before activation, so the first frame shown already has this player's
                // columns.
                Instance.Populate(player);
                Instance.gameObject.SetActive(true);
                UIHelper.PlaySfx("sfx_gui_button");
            }
        }

        public static void Hide()
        {
            if (Instance != null && Instance.gameObject.activeSelf)
            {
                // Any tooltip is hidden first, whether a drawer layer or the whole panel is
                // closing.
                Instance.HideHoverTooltip();
                // An open drawer is closed first and the panel stays up. Closing takes one step
                // per drawer layer, as TryHandleBack does.
                if (Instance._drawer != null && Instance._drawer.gameObject.activeSelf)
                {
                    Instance._drawer.Close();
                    return;
                }
                // Reached only when no drawer is open; the click sound plays here, and a drawer
                // close plays its own.
                Instance.gameObject.SetActive(false);
                UIHelper.PlaySfx("sfx_gui_button");
            }
        }

        private void BuildInterface()
        {
            TMP_FontAsset valFont = UIHelper.GetValheimFont();
            Sprite whiteSprite = UIHelper.GetWhiteSprite();

            // A near-black, almost opaque backdrop over the whole panel.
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
            // An 82-unit banner across the top edge; the sliced sprite keeps its borders at any
            // width.
            headerRect.sizeDelta = new Vector2(0f, 82f);

            Image headerImg = headerBar.GetComponent<Image>();
            headerImg.sprite = UIHelper.GetHeaderBanner();
            headerImg.type = Image.Type.Sliced;
            headerImg.color = Color.white;

            // The return button sits in the banner's top-right corner, 24 in and 10 down, and
            // calls Hide, so a click closes an open drawer before the panel.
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
            // Falls back to SKILLS when there is no localization. The title is upper-cased in
            // either case, so the word Skills shows as —  SKILLS  — in gold.
            string title = Localization.instance != null ? Localization.instance.Localize("$inventory_skills") : "SKILLS";
            _headerTitle.text = "<b><color=#E5A93C>—  " + title.ToUpper() + "  —</color></b>";
            _headerTitle.fontSize = 17f;
            _headerTitle.alignment = TextAlignmentOptions.Center;

            GameObject filterRow = new GameObject("FilterRow", typeof(RectTransform), typeof(HorizontalLayoutGroup));
            filterRow.transform.SetParent(headerBar.transform, false);
            RectTransform filterRect = filterRow.GetComponent<RectTransform>();
            filterRect.anchorMin = new Vector2(0.5f, 0f);
            filterRect.anchorMax = new Vector2(0.5f, 0f);
            filterRect.pivot = new Vector2(0.5f, 0f);
            filterRect.anchoredPosition = new Vector2(0f, 0f);
            // An 800 by 28 row centred on the banner's bottom edge.
            filterRect.sizeDelta = new Vector2(800f, 28f);

            HorizontalLayoutGroup filterLayout = filterRow.GetComponent<HorizontalLayoutGroup>();
            filterLayout.spacing = 16f;
            filterLayout.childAlignment = TextAnchor.MiddleCenter;
            filterLayout.childControlWidth = true;
            filterLayout.childControlHeight = true;
            // The layout sizes each button without stretching it, so the buttons stay grouped in
            // the middle with 16 between them.
            filterLayout.childForceExpandWidth = false;
            filterLayout.childForceExpandHeight = false;

            // A null category stands for the ALL button; each of the other five passes one
            // SkillCategoryType.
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
            // Fills the panel with a 20-unit margin at the sides and bottom and an 88-unit margin
            // at the top, which leaves the 82-unit banner plus 6 clear.
            scrollRect.offsetMax = new Vector2(-20f, -88f);

            _scrollRect = scrollObj.GetComponent<ScrollRect>();
            _scrollRect.horizontal = true;
            // Only sideways scrolling; Clamped stops the content at its edges without springing
            // back.
            _scrollRect.vertical = false;
            _scrollRect.movementType = ScrollRect.MovementType.Clamped;
            _scrollRect.scrollSensitivity = 25f;

            // RectMask2D clips any column that lies outside the viewport.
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
            // The content starts exactly the size of the viewport.
            _contentTransform.anchoredPosition = Vector2.zero;

            HorizontalLayoutGroup contentLayout = contentObj.GetComponent<HorizontalLayoutGroup>();
            contentLayout.spacing = 18f;
            contentLayout.padding = new RectOffset(20, 20, 10, 10);
            // The layout only positions the columns; with child width and height control off, each
            // column keeps the size it was created with.
            contentLayout.childControlWidth = false;
            contentLayout.childControlHeight = false;
            contentLayout.childForceExpandWidth = false;
            contentLayout.childForceExpandHeight = false;
            contentLayout.childAlignment = TextAnchor.MiddleCenter;

            // The ScrollRect moves only the content assigned here.
            _scrollRect.content = _contentTransform;

            // Instantiate the integrated drawer
            _drawer = SkillTreeDrawerUI.Create(transform, () => {
                // Before any Show, no player is cached and the callback does nothing.
                if (_cachedPlayer != null)
                {
                    // Re-populate columns to show updated keystone sockets after a selection is made
                    Populate(_cachedPlayer, preserveScroll: true);
                }
            });

            // Built last, as the final child of the panel.
            BuildHoverTooltip(transform, valFont);
        }
    }
}
