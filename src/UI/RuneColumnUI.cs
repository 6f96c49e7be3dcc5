/*
 * Builds one skill card for an overview screen entirely in code, with no prefab. Create makes a
 * sized RectTransform object, attaches RuneColumnUI and calls Initialize, which reads the skill's
 * level and category once and builds the layered child hierarchy: shadow, glass card, glow, icon,
 * name, level, two progress bars, a bonus box and a row of five keystone sockets. Each socket gets
 * a Button that opens the skill tree at that milestone, plus an OverviewKeystoneHoverTrigger that
 * asks the PanoramicSkillsDialog singleton to show or hide a tooltip. The card's own pointer
 * handlers tint the card and glow on hover, restore them on exit, and open the skill tree on
 * click. The values are read only in Initialize, so a card shows the level as it was when the card
 * was created.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using VikingSkills.Data;
using VikingSkills.Configuration;
using VikingSkills.Keystones;

namespace VikingSkills.UI
{
    /// <summary>
    /// Represents a single vertical column on the Grand Skill Overview.
    /// Premium Liquid Glass Card design with a Diablo 4 style bottom tray for passives.
    /// </summary>
    public class RuneColumnUI : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
    {
        public Skills.SkillType SkillType { get; private set; }
        /// <summary>
        /// Read from skill.m_level. It is floored for the level label, divided by 100 for the
        /// vertical conduit fill, and compared with each milestone (20 to 100) to decide whether a
        /// socket is unlocked.
        /// </summary>
        public float SkillLevel { get; private set; }
        public SkillCategoryType Category { get; private set; }

        // Local References
        private Player _player;
        /// <summary>
        /// _cardBg and _ambientGlow are kept so the pointer handlers can change their tint after
        /// creation.
        /// </summary>
        private Image _cardBg;
        private Image _fillImage;
        private Image _subLevelFill;
        private Image _ambientGlow;
        private TMP_Text _levelText;
        /// <summary>
        /// Labels and values are two separate texts filled line by line, so line n of one always
        /// belongs to line n of the other.
        /// </summary>
        private TMP_Text _bonusesLabels;
        private TMP_Text _bonusesValues;

        // Scaled size of a single column
        public const float ColumnWidth = 340f;
        public const float ColumnHeight = 440f;

        /// <summary>
        /// Cached so the hover handlers can rebuild the glow colour with a different alpha: 0.22 at
        /// rest and 0.40 while hovered.
        /// </summary>
        private Color _categoryColor;

        public static RuneColumnUI Create(Transform parent, Player player, Skills.Skill skill, TMP_FontAsset font)
        {
            GameObject go = new GameObject($"RuneColumn_{skill.m_info.m_skill}", typeof(RectTransform));
            // Passing false keeps the new object's local layout relative to the parent instead of
            // preserving its world position.
            go.transform.SetParent(parent, false);

            var rt = go.GetComponent<RectTransform>();
            rt.sizeDelta = new Vector2(ColumnWidth, ColumnHeight);

            // Initialize runs right after AddComponent because it parents every child to this
            // component's transform.
            var ui = go.AddComponent<RuneColumnUI>();
            ui.Initialize(player, skill, font);
            return ui;
        }

        private void Initialize(Player player, Skills.Skill skill, TMP_FontAsset font)
        {
            _player = player;
            // Use the passed font, falling back to the Valheim font
            TMP_FontAsset fontToUse = font ?? UIHelper.GetValheimFont();

            SkillType = skill.m_info.m_skill;
            SkillLevel = skill.m_level;
            Category = SkillCategory.GetCategory(SkillType);
            // Category decides the colour used by the glow and the level label.
            _categoryColor = ModConfig.GetCategoryColor(Category);

            // --- Soft Drop Shadow ---
            GameObject shadow = new GameObject("Shadow", typeof(RectTransform), typeof(Image));
            shadow.transform.SetParent(transform, false);
            var shadowRt = shadow.GetComponent<RectTransform>();
            shadowRt.anchorMin = Vector2.zero;
            shadowRt.anchorMax = Vector2.one;
            shadowRt.offsetMin = new Vector2(-12f, -12f);
            shadowRt.offsetMax = new Vector2(12f, 12f);
            var shadowImg = shadow.GetComponent<Image>();
            shadowImg.sprite = UIHelper.GetSoftShadow();
            shadowImg.type = Image.Type.Sliced;
            shadowImg.color = new Color(0f, 0f, 0f, 0.70f);

            // --- Premium Glass Card Background ---
            GameObject bg = new GameObject("GlassCard", typeof(RectTransform), typeof(Image));
            bg.transform.SetParent(transform, false);
            var bgRt = bg.GetComponent<RectTransform>();
            bgRt.anchorMin = Vector2.zero;
            bgRt.anchorMax = Vector2.one;
            bgRt.offsetMin = Vector2.zero;
            bgRt.offsetMax = Vector2.zero;

            _cardBg = bg.GetComponent<Image>();
            _cardBg.sprite = UIHelper.GetGlassCard();
            _cardBg.type = Image.Type.Sliced;
            // Plain white shows the sprite's own colours. OnPointerEnter raises the tint and
            // OnPointerExit sets it back to exactly this value.
            _cardBg.color = new Color(1f, 1f, 1f, 1f);

            // --- Ambient Glow (Soft aura in category color behind icon) ---
            GameObject glowObj = new GameObject("AmbientGlow", typeof(RectTransform), typeof(Image));
            // Parented to the card, so it draws above the card. With a top pivot and +8 offset it
            // rises 8 px above the card's top edge.
            glowObj.transform.SetParent(bg.transform, false);
            var glowRt = glowObj.GetComponent<RectTransform>();
            glowRt.anchorMin = new Vector2(0.5f, 1.00f);
            glowRt.anchorMax = new Vector2(0.5f, 1.00f);
            glowRt.pivot = new Vector2(0.5f, 1.00f);
            glowRt.anchoredPosition = new Vector2(0, 8f);
            glowRt.sizeDelta = new Vector2(190f, 85f);
            _ambientGlow = glowObj.GetComponent<Image>();
            _ambientGlow.sprite = UIHelper.GetRadialGlow();
            _ambientGlow.color = new Color(_categoryColor.r, _categoryColor.g, _categoryColor.b, 0.22f);

            // --- Deep Black Node Backing Circle under the icon ---
            GameObject bgCircle = new GameObject("IconBackdrop", typeof(RectTransform), typeof(Image));
            // Parented to the column and created after the card, so it draws above both the card
            // and the glow. It spans from 10 to 70 px below the top, just above the name at -74.
            bgCircle.transform.SetParent(transform, false);
            var circleRt = bgCircle.GetComponent<RectTransform>();
            circleRt.anchorMin = new Vector2(0.5f, 1.00f);
            circleRt.anchorMax = new Vector2(0.5f, 1.00f);
            circleRt.pivot = new Vector2(0.5f, 1.00f);
            circleRt.anchoredPosition = new Vector2(0, -10f);
            circleRt.sizeDelta = new Vector2(60f, 60f);
            var circleImg = bgCircle.GetComponent<Image>();
            circleImg.sprite = UIHelper.GetNodeCircle();
            circleImg.color = new Color(0.14f, 0.10f, 0.08f, 0.95f);

            // --- Skill Icon (Clean Native High-Contrast) ---
            GameObject iconObj = new GameObject("SkillIcon", typeof(RectTransform), typeof(Image));
            // Centred inside the 60 px backdrop; at 46 px it leaves a 7 px dark ring around the
            // icon.
            iconObj.transform.SetParent(bgCircle.transform, false);
            var iconRt = iconObj.GetComponent<RectTransform>();
            iconRt.anchorMin = new Vector2(0.5f, 0.5f);
            iconRt.anchorMax = new Vector2(0.5f, 0.5f);
            iconRt.pivot = new Vector2(0.5f, 0.5f);
            iconRt.anchoredPosition = Vector2.zero;
            iconRt.sizeDelta = new Vector2(46f, 46f);

            var iconImg = iconObj.GetComponent<Image>();
            iconImg.sprite = skill.m_info.m_icon;
            iconImg.preserveAspect = true;

            // --- Skill Name ---
            GameObject nameObj = new GameObject("SkillName", typeof(RectTransform), typeof(TextMeshProUGUI));
            nameObj.transform.SetParent(transform, false);
            var nameRt = nameObj.GetComponent<RectTransform>();
            nameRt.anchorMin = new Vector2(0.5f, 1.00f);
            nameRt.anchorMax = new Vector2(0.5f, 1.00f);
            nameRt.pivot = new Vector2(0.5f, 1.00f);
            nameRt.anchoredPosition = new Vector2(0, -74f);
            nameRt.sizeDelta = new Vector2(310f, 20f);

            TextMeshProUGUI nameText = nameObj.GetComponent<TextMeshProUGUI>();
            if (fontToUse != null) nameText.font = fontToUse;
            // The key is built from the lowercased enum name; for example, Swords gives
            // "$skill_swords". Without a Localization instance the raw enum name is shown.
            string localized = Localization.instance != null ? Localization.instance.Localize($"$skill_{SkillType.ToString().ToLower()}") : SkillType.ToString();
            nameText.text = $"<b>{localized}</b>";
            nameText.fontSize = 15f;
            // Auto sizing between 12 and 16 together with NoWrap makes a long name shrink to fit
            // on one line instead of wrapping.
            nameText.enableAutoSizing = true;
            nameText.fontSizeMin = 12f;
            nameText.fontSizeMax = 16f;
            nameText.textWrappingMode = TextWrappingModes.NoWrap;
            nameText.alignment = TextAlignmentOptions.Center;
            nameText.color = UIHelper.LightText;

            // --- Level Text ---
            GameObject lvlObj = new GameObject("LevelText", typeof(RectTransform), typeof(TextMeshProUGUI));
            lvlObj.transform.SetParent(transform, false);
            var lvlRt = lvlObj.GetComponent<RectTransform>();
            lvlRt.anchorMin = new Vector2(0.5f, 1.00f);
            lvlRt.anchorMax = new Vector2(0.5f, 1.00f);
            lvlRt.pivot = new Vector2(0.5f, 1.00f);
            lvlRt.anchoredPosition = new Vector2(0, -96f);
            lvlRt.sizeDelta = new Vector2(300f, 18f);
            _levelText = lvlObj.GetComponent<TextMeshProUGUI>();
            if (fontToUse != null) _levelText.font = fontToUse;
            _levelText.fontSize = 13.5f;
            _levelText.alignment = TextAlignmentOptions.Center;
            // The level is floored, so 37.8 shows "Lv. 37". It is coloured with the category
            // colour's RGB hex.
            _levelText.text = $"<color=#{ColorUtility.ToHtmlStringRGB(_categoryColor)}><b>Lv. {Mathf.FloorToInt(SkillLevel)}</b></color>";

            // --- Sub-Level Progress Bar (progress towards the next level) ---
            GameObject subLevelBarBg = new GameObject("SubLevelTrack", typeof(RectTransform), typeof(Image));
            subLevelBarBg.transform.SetParent(transform, false);
            var subBgRt = subLevelBarBg.GetComponent<RectTransform>();
            subBgRt.anchorMin = new Vector2(0.5f, 1.00f);
            subBgRt.anchorMax = new Vector2(0.5f, 1.00f);
            subBgRt.pivot = new Vector2(0.5f, 1.00f);
            subBgRt.anchoredPosition = new Vector2(0, -118f);
            subBgRt.sizeDelta = new Vector2(180f, 4f);
            var subBgImg = subLevelBarBg.GetComponent<Image>();
            subBgImg.sprite = UIHelper.GetConduitTrack();
            subBgImg.type = Image.Type.Sliced;
            subBgImg.color = new Color(0.08f, 0.06f, 0.05f, 0.95f);

            GameObject subFillObj = new GameObject("SubLevelFill", typeof(RectTransform), typeof(Image));
            subFillObj.transform.SetParent(subLevelBarBg.transform, false);
            var subFillRt = subFillObj.GetComponent<RectTransform>();
            subFillRt.anchorMin = Vector2.zero;
            subFillRt.anchorMax = Vector2.one;
            subFillRt.offsetMin = Vector2.zero;
            subFillRt.offsetMax = Vector2.zero;
            _subLevelFill = subFillObj.GetComponent<Image>();
            _subLevelFill.sprite = UIHelper.GetWhiteSprite();
            _subLevelFill.type = Image.Type.Filled;
            _subLevelFill.fillMethod = Image.FillMethod.Horizontal;
            _subLevelFill.fillOrigin = (int)Image.OriginHorizontal.Left;
            // Clamped to 0..1 and filled from the left, showing progress within the current level.
            _subLevelFill.fillAmount = Mathf.Clamp01(skill.GetLevelPercentage());
            _subLevelFill.color = UIHelper.AmberGoldConduit;

            // --- Structural Black Conduit Track Rail ---
            GameObject trackObj = new GameObject("ConduitTrack", typeof(RectTransform), typeof(Image));
            trackObj.transform.SetParent(transform, false);
            var trackRt = trackObj.GetComponent<RectTransform>();
            trackRt.anchorMin = new Vector2(0.5f, 1.00f);
            trackRt.anchorMax = new Vector2(0.5f, 1.00f);
            trackRt.pivot = new Vector2(0.5f, 1.00f);
            trackRt.anchoredPosition = new Vector2(0, -128f);
            // A 14×66 vertical rail spanning -128 to -194, ending above the bonus box's top edge
            // at -202.
            trackRt.sizeDelta = new Vector2(14f, 66f);
            var trackImg = trackObj.GetComponent<Image>();
            trackImg.sprite = UIHelper.GetConduitTrack();
            trackImg.type = Image.Type.Sliced;
            trackImg.color = new Color(0.08f, 0.06f, 0.05f, 0.95f);

            // --- Amber Fill Core of Conduit Track ---
            GameObject fillObj = new GameObject("ConduitFill", typeof(RectTransform), typeof(Image));
            fillObj.transform.SetParent(trackObj.transform, false);
            var fillRt = fillObj.GetComponent<RectTransform>();
            fillRt.anchorMin = Vector2.zero;
            fillRt.anchorMax = Vector2.one;
            fillRt.offsetMin = Vector2.zero;
            fillRt.offsetMax = Vector2.zero;
            _fillImage = fillObj.GetComponent<Image>();
            _fillImage.sprite = UIHelper.GetConduitFill();
            _fillImage.type = Image.Type.Filled;
            _fillImage.fillMethod = Image.FillMethod.Vertical;
            _fillImage.fillOrigin = (int)Image.OriginVertical.Bottom;
            // Tracks the overall level out of 100. A level of 37.8 fills 0.378 of the rail from
            // the bottom, and anything at 100 or above stays full.
            _fillImage.fillAmount = Mathf.Clamp01(SkillLevel / 100f);
            _fillImage.color = UIHelper.AmberGoldConduit;

            // --- Active Passives Interior Canvas box ---
            GameObject bonusBoxObj = new GameObject("BonusBox", typeof(RectTransform), typeof(Image));
            bonusBoxObj.transform.SetParent(transform, false);
            var bonusBoxRt = bonusBoxObj.GetComponent<RectTransform>();
            bonusBoxRt.anchorMin = new Vector2(0.0f, 0.0f);
            bonusBoxRt.anchorMax = new Vector2(1.0f, 1.0f);
            bonusBoxRt.offsetMin = new Vector2(12f, 98f);
            bonusBoxRt.offsetMax = new Vector2(-12f, -202f);
            var bonusBoxImg = bonusBoxObj.GetComponent<Image>();
            bonusBoxImg.sprite = UIHelper.GetGlassCard();
            bonusBoxImg.type = Image.Type.Sliced;
            bonusBoxImg.color = new Color(0.09f, 0.07f, 0.05f, 0.90f);

            // =========================================================================
            // PREMIUM THEMED DIABLO 4 BOTTOM TRAY SOCKETS FOR 5 KEYSTONES
            // =========================================================================
            GameObject socketsContainer = new GameObject("KeystonesRow", typeof(RectTransform), typeof(HorizontalLayoutGroup));
            socketsContainer.transform.SetParent(transform, false);
            var rowRt = socketsContainer.GetComponent<RectTransform>();
            rowRt.anchorMin = new Vector2(0.5f, 0.0f);
            rowRt.anchorMax = new Vector2(0.5f, 0.0f);
            rowRt.pivot = new Vector2(0.5f, 0.0f);
            rowRt.anchoredPosition = new Vector2(0, 10f); // Safe margin from column bottom
            // A 66 px row starting 10 px above the bottom reaches 76 px, which stays below the
            // bonus box's bottom edge at 98.
            rowRt.sizeDelta = new Vector2(320f, 66f);

            var rowLg = socketsContainer.GetComponent<HorizontalLayoutGroup>();
            rowLg.spacing = 6f;
            rowLg.childAlignment = TextAnchor.MiddleCenter;
            rowLg.childControlWidth = false;
            rowLg.childControlHeight = false;

            // Added in this order, the milestones run left to right. Each call compares SkillLevel
            // with its milestone on its own.
            CreateBottomKeystoneSocket(socketsContainer.transform, fontToUse, 20);
            CreateBottomKeystoneSocket(socketsContainer.transform, fontToUse, 40);
            CreateBottomKeystoneSocket(socketsContainer.transform, fontToUse, 60);
            CreateBottomKeystoneSocket(socketsContainer.transform, fontToUse, 80);
            CreateBottomKeystoneSocket(socketsContainer.transform, fontToUse, 100);

            // Dynamic Bonuses Title
            GameObject bonusTitleObj = new GameObject("BonusTitle", typeof(RectTransform), typeof(TextMeshProUGUI));
            bonusTitleObj.transform.SetParent(bonusBoxObj.transform, false);
            var bonusTitleRt = bonusTitleObj.GetComponent<RectTransform>();
            bonusTitleRt.anchorMin = new Vector2(0.0f, 1.00f);
            bonusTitleRt.anchorMax = new Vector2(1.0f, 1.00f);
            bonusTitleRt.pivot = new Vector2(0.5f, 1.00f);
            bonusTitleRt.anchoredPosition = new Vector2(0, -6f);
            // The title occupies 6 to 20 px below the box top. The label and value texts below
            // start at 22, so they stay clear of it.
            bonusTitleRt.sizeDelta = new Vector2(-16f, 14f);

            TextMeshProUGUI bTitleText = bonusTitleObj.GetComponent<TextMeshProUGUI>();
            if (fontToUse != null) bTitleText.font = fontToUse;
            bTitleText.text = "<color=#D5C7B5>ACTIVE PASSIVES</color>";
            bTitleText.fontSize = 10f;
            bTitleText.alignment = TextAlignmentOptions.Center;

            // Dynamic Bonuses Labels and Values (ultra-compact fit inside Active Passives)
            GameObject bonusLabelsObj = new GameObject("BonusesLabels", typeof(RectTransform), typeof(TextMeshProUGUI));
            bonusLabelsObj.transform.SetParent(bonusBoxObj.transform, false);
            var bonusLabelsRt = bonusLabelsObj.GetComponent<RectTransform>();
            bonusLabelsRt.anchorMin = Vector2.zero;
            bonusLabelsRt.anchorMax = Vector2.one;
            bonusLabelsRt.offsetMin = new Vector2(8f, 4f);
            // The two regions share the middle of the box, about 136 to 258 px in a 316 px box.
            // Top-left and top-right alignment keep the labels and values at opposite edges.
            bonusLabelsRt.offsetMax = new Vector2(-58f, -22f); // Left column region
            _bonusesLabels = bonusLabelsObj.GetComponent<TextMeshProUGUI>();
            if (fontToUse != null) _bonusesLabels.font = fontToUse;
            _bonusesLabels.fontSize = 9.5f;
            _bonusesLabels.lineSpacing = 1.1f;
            // NoWrap on both texts keeps each bonus to exactly one line, so rows in the two
            // columns stay aligned.
            _bonusesLabels.textWrappingMode = TextWrappingModes.NoWrap;
            _bonusesLabels.alignment = TextAlignmentOptions.TopLeft;

            GameObject bonusValuesObj = new GameObject("BonusesValues", typeof(RectTransform), typeof(TextMeshProUGUI));
            bonusValuesObj.transform.SetParent(bonusBoxObj.transform, false);
            var bonusValuesRt = bonusValuesObj.GetComponent<RectTransform>();
            bonusValuesRt.anchorMin = Vector2.zero;
            bonusValuesRt.anchorMax = Vector2.one;
            bonusValuesRt.offsetMin = new Vector2(136f, 4f); // Right column region
            bonusValuesRt.offsetMax = new Vector2(-8f, -22f);
            _bonusesValues = bonusValuesObj.GetComponent<TextMeshProUGUI>();
            if (fontToUse != null) _bonusesValues.font = fontToUse;
            _bonusesValues.fontSize = 9.5f;
            _bonusesValues.lineSpacing = 1.1f;
            _bonusesValues.textWrappingMode = TextWrappingModes.NoWrap;
            _bonusesValues.alignment = TextAlignmentOptions.TopRight;

            // Called last because it needs both bonus texts assigned. Its null guard returns early
            // otherwise.
            PopulateBonuses();
        }

        private void CreateBottomKeystoneSocket(Transform parent, TMP_FontAsset fontToUse, int milestone)
        {
            // The float level is compared with the int milestone: a level of 40.0 unlocks 20 and
            // 40, while 39.9 unlocks only 20.
            bool isUnlocked = SkillLevel >= milestone;
            // With no player, no keystone is looked up and the socket is treated as having no
            // selection.
            KeystoneDefinition selectedKeystone = _player != null ? KeystoneManager.GetSelectedKeystone(_player, SkillType, milestone) : null;

            GameObject socketObj = new GameObject($"KeystoneSocket_{milestone}", typeof(RectTransform), typeof(Image), typeof(Button));
            socketObj.transform.SetParent(parent, false);
            var socketRt = socketObj.GetComponent<RectTransform>();
            socketRt.sizeDelta = new Vector2(58f, 58f);

            Image borderImg = socketObj.GetComponent<Image>();
            borderImg.sprite = UIHelper.GetSocketRing();
            // Three ring states: unlocked with a selected keystone uses GoldAccent, unlocked but
            // empty uses a light gold, and locked uses a dim brown at 0.6 alpha.
            borderImg.color = isUnlocked ? (selectedKeystone != null ? UIHelper.GoldAccent : new Color(0.95f, 0.80f, 0.45f, 1f)) : new Color(0.45f, 0.35f, 0.25f, 0.6f);

            // Milestone number label inside the top edge
            GameObject numObj = new GameObject("Num", typeof(RectTransform), typeof(TextMeshProUGUI));
            numObj.transform.SetParent(socketObj.transform, false);
            var numRt = numObj.GetComponent<RectTransform>();
            numRt.anchorMin = new Vector2(0.5f, 1.00f);
            numRt.anchorMax = new Vector2(0.5f, 1.00f);
            numRt.pivot = new Vector2(0.5f, 0.00f);
            // The pivot is at the bottom and the anchor at the socket's top, so with +2 the
            // number's bottom sits 2 px above the ring's top edge.
            numRt.anchoredPosition = new Vector2(0, 2f);
            numRt.sizeDelta = new Vector2(58f, 14f);
            TextMeshProUGUI numText = numObj.GetComponent<TextMeshProUGUI>();
            if (fontToUse != null) numText.font = fontToUse;
            numText.text = $"{milestone}";
            numText.fontSize = 10.5f;
            numText.alignment = TextAlignmentOptions.Center;
            numText.color = isUnlocked ? (selectedKeystone != null ? UIHelper.GoldAccent : UIHelper.AmberGoldGlow) : UIHelper.MutedParchment;

            // Clean circular mask layout for the keystone image
            GameObject maskObj = new GameObject("IconMask", typeof(RectTransform), typeof(Image), typeof(Mask));
            maskObj.transform.SetParent(socketObj.transform, false);
            var maskRt = maskObj.GetComponent<RectTransform>();
            maskRt.anchorMin = new Vector2(0.5f, 0.5f);
            maskRt.anchorMax = new Vector2(0.5f, 0.5f);
            maskRt.pivot = new Vector2(0.5f, 0.5f);
            maskRt.sizeDelta = new Vector2(48f, 48f);

            Image maskImg = maskObj.GetComponent<Image>();
            maskImg.sprite = UIHelper.GetCircleMask();

            Mask mask = maskObj.GetComponent<Mask>();
            mask.showMaskGraphic = false;

            // Keystone image inside mask, perfectly scaled with preserveAspect
            GameObject iconObj = new GameObject("Icon", typeof(RectTransform), typeof(Image));
            iconObj.transform.SetParent(maskObj.transform, false);
            var iconRt = iconObj.GetComponent<RectTransform>();
            iconRt.anchorMin = Vector2.zero;
            iconRt.anchorMax = Vector2.one;
            iconRt.offsetMin = Vector2.zero;
            iconRt.offsetMax = Vector2.zero;
            Image iconImg = iconObj.GetComponent<Image>();
            iconImg.preserveAspect = true;

            if (selectedKeystone != null)
            {
                // If GetIcon returns null, the white sprite is used so the socket still shows a
                // filled disc.
                iconImg.sprite = selectedKeystone.GetIcon(_player) ?? UIHelper.GetWhiteSprite();
                iconImg.color = Color.white;
            }
            else if (isUnlocked)
            {
                iconImg.sprite = UIHelper.GetSocketEmpty();
                iconImg.color = UIHelper.AmberGoldGlow;
            }
            else
            {
                iconImg.sprite = UIHelper.GetSocketEmpty();
                iconImg.color = new Color(0.4f, 0.3f, 0.2f, 0.45f);
            }

            // The lambda captures this call's milestone, so each socket opens its own milestone.
            // It does not check isUnlocked, so locked sockets also open the shelf. Because the
            // Button is the nearest click handler, a socket click is handled here rather than by
            // the card's OnPointerClick.
            socketObj.GetComponent<Button>().onClick.AddListener(() => {
                PanoramicSkillsDialog.OpenSkillTreeWithShelf(SkillType, milestone);
                UIHelper.PlaySfx("sfx_gui_button");
            });

            // Add tooltip/hover capabilities to display description
            var hoverTrig = socketObj.AddComponent<OverviewKeystoneHoverTrigger>();
            hoverTrig.Init(selectedKeystone, milestone, isUnlocked);
        }

        /// <summary>
        /// Each bonus string is split at its first colon. For example, "Damage: +5%" becomes the
        /// label "Damage" and the value "+5%", each trimmed.
        /// </summary>
        private void PopulateBonuses()
        {
            if (_bonusesLabels == null || _bonusesValues == null) return;

            var list = SkillBonusCalculator.GetActiveBonuses(SkillType, SkillLevel);
            var labels = new List<string>();
            var values = new List<string>();

            foreach (string b in list)
            {
                // Only the first colon splits the string, so any later colons stay in the value. A
                // leading colon gives an empty label.
                int colIdx = b.IndexOf(':');
                if (colIdx >= 0)
                {
                    string stat = b.Substring(0, colIdx).Trim();
                    string val = b.Substring(colIdx + 1).Trim();
                    labels.Add($"<color=#F59E0B>•</color> <color=#EDE4D8>{stat}</color>");
                    values.Add($"<color=#FAF6F0><b>{val}</b></color>");
                }
                else
                {
                    labels.Add($"<color=#F59E0B>•</color> <color=#EDE4D8>{b}</color>");
                    // A string without a colon still adds an empty value line, keeping the values
                    // column aligned row for row with the labels.
                    values.Add("");
                }
            }

            // An empty bonus list leaves both texts empty.
            _bonusesLabels.text = string.Join("\n", labels);
            _bonusesValues.text = string.Join("\n", values);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // Colour components above 1 are passed as the tint to brighten the card; the visible
            // effect depends on how the image's shader uses them. The glow alpha rises from 0.22
            // to 0.40, and a sound plays on every enter.
            if (_cardBg != null) _cardBg.color = new Color(1.15f, 1.10f, 1.05f, 1f);
            if (_ambientGlow != null) _ambientGlow.color = new Color(_categoryColor.r, _categoryColor.g, _categoryColor.b, 0.40f);
            UIHelper.PlaySfx("sfx_gui_button");
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            // Restores exactly the values Initialize set. It also hides the dialog's hover
            // tooltip, which a socket trigger under this card may have opened.
            if (_cardBg != null) _cardBg.color = Color.white;
            if (_ambientGlow != null) _ambientGlow.color = new Color(_categoryColor.r, _categoryColor.g, _categoryColor.b, 0.22f);
            PanoramicSkillsDialog.Instance?.HideHoverTooltip();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // Opens the tree for this skill without a milestone, unlike a socket click, which also
            // passes the milestone to open the shelf.
            PanoramicSkillsDialog.OpenSkillTree(SkillType);
        }
    }

    /// <summary>
    /// Helper trigger to display native Valheim tooltips when hovering over keystone sockets.
    /// </summary>
    public class OverviewKeystoneHoverTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        /// <summary>
        /// Set by Init right after the component is added. _keystone stays null when the socket has
        /// no selection, and it is passed through as null.
        /// </summary>
        private KeystoneDefinition _keystone;
        private int _milestone;
        private bool _isUnlocked;

        public void Init(KeystoneDefinition keystone, int milestone, bool isUnlocked)
        {
            _keystone = keystone;
            _milestone = milestone;
            _isUnlocked = isUnlocked;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // Passes the socket's world position so the dialog can place the tooltip. If there is
            // no dialog instance, nothing happens.
            PanoramicSkillsDialog.Instance?.ShowKeystoneTooltip(_keystone, _milestone, _isUnlocked, transform.position);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            // Hides the dialog's shared hover tooltip, the same one the card's OnPointerExit
            // hides.
            PanoramicSkillsDialog.Instance?.HideHoverTooltip();
        }
    }
}
