/*
 * Side drawer that details one skill of one player. Create builds every fixed part once and hides
 * it: a header, a 100-node level timeline, a row of milestone sockets, a status line, a selection
 * shelf and the drawer's own tooltip. Open records the player and skill and rebuilds the timeline
 * and sockets. A socket click fills the shelf for its milestone. A card click passes the choice to
 * KeystoneManager, then rebuilds the sockets and shelf and runs the callback given to Create.
 * _player, _skillType and _shelfMilestone are the state every later call reads, so Open must come
 * first; Close, CloseSilent and the owning dialog's Hide take the drawer down again.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VikingSkills.Configuration;
using VikingSkills.Data;
using VikingSkills.Keystones;

namespace VikingSkills.UI
{
    /// <summary>
    /// Side drawer of one skill: its level timeline with the incremental bonus of every level, the
    /// five milestone sockets, the live attunement status and the shelf of keystones to choose
    /// from at one milestone.
    /// </summary>
    public class SkillTreeDrawerUI : MonoBehaviour
    {
        /// <summary>
        /// Width of the drawer; the timeline, socket row, status text and shelf title all size
        /// themselves from it.
        /// </summary>
        public const float DrawerWidth = 560f;
        /// <summary>
        /// Edge length of an ordinary timeline node; the nodes at every tenth level are 6 larger.
        /// </summary>
        public const float NodeSize = 22f;

        private Action _onRefreshRequested;
        /// <summary>
        /// The dialog the drawer was created under. It is null if the parent has no
        /// PanoramicSkillsDialog, and every call through it allows for that.
        /// </summary>
        private PanoramicSkillsDialog _owner;
        private TMP_FontAsset _font;

        /// <summary>
        /// Set by Open and read by every later call; until then it is null, and OpenSelectionShelf
        /// and RefreshLiveStatus return at once.
        /// </summary>
        private Player _player;
        private Skills.SkillType _skillType;
        /// <summary>
        /// Milestone of the open shelf, or null while the shelf is closed; when set,
        /// RefreshLiveStatus reports on it.
        /// </summary>
        private int? _shelfMilestone;

        // Header
        private Image _headerIcon;
        private TMP_Text _headerName;
        private TMP_Text _headerLevel;

        // Body
        private RectTransform _timelineContent;
        private RectTransform _socketRow;
        private TMP_Text _statusText;

        // Selection shelf
        private GameObject _shelf;
        private TMP_Text _shelfTitle;
        private RectTransform _shelfCards;

        // Hover tooltip
        private GameObject _hoverTooltip;
        private TMP_Text _tooltipTitle;
        private TMP_Text _tooltipContent;

        /// <summary>
        /// True while the drawer is shown, whether or not its shelf is open.
        /// </summary>
        public bool IsOpen => gameObject.activeSelf;

        /// <summary>
        /// Builds the drawer along the right edge of the parent, hidden until Open.
        /// onRefreshRequested runs after every keystone change made here.
        /// </summary>
        public static SkillTreeDrawerUI Create(Transform parent, Action onRefreshRequested)
        {
            GameObject go = new GameObject("SkillTreeDrawer", typeof(RectTransform), typeof(Image));
            go.transform.SetParent(parent, false);
            var rt = go.GetComponent<RectTransform>();
            // Anchored to the right edge over the full height, with the pivot on that edge, so the
            // 560 of sizeDelta is the width reaching left from the edge.
            rt.anchorMin = new Vector2(1f, 0f);
            rt.anchorMax = new Vector2(1f, 1f);
            rt.pivot = new Vector2(1f, 0.5f);
            rt.anchoredPosition = Vector2.zero;
            rt.sizeDelta = new Vector2(DrawerWidth, 0f);

            var bg = go.GetComponent<Image>();
            bg.sprite = UIHelper.GetGlassCard();
            bg.type = Image.Type.Sliced;
            bg.color = UIHelper.ValheimDarkWood;

            var drawer = go.AddComponent<SkillTreeDrawerUI>();
            drawer._onRefreshRequested = onRefreshRequested;
            // Through this reference the drawer borrows the dialog's tooltip for socket hovers.
            drawer._owner = parent.GetComponent<PanoramicSkillsDialog>();
            drawer.Build();
            // Hidden until Open fills it for a skill.
            go.SetActive(false);
            return drawer;
        }

        private void Build()
        {
            // Read before any text is created, since CreateText applies it to each text.
            _font = UIHelper.GetValheimFont();

            // --- Header: skill icon, name and level, close button ---
            GameObject iconBack = CreateImage(transform, "HeaderIconBackdrop", UIHelper.GetNodeCircle(), new Color(0.14f, 0.10f, 0.08f, 0.95f));
            // Place anchors and pivots at the top-left, so the backdrop's corner sits 20 right of
            // the drawer's corner and 16 below it.
            Place(iconBack, new Vector2(0f, 1f), new Vector2(20f, -16f), new Vector2(56f, 56f));
            _headerIcon = CreateImage(iconBack.transform, "HeaderIcon", null, Color.white).GetComponent<Image>();
            _headerIcon.preserveAspect = true;
            Place(_headerIcon.gameObject, new Vector2(0.5f, 0.5f), Vector2.zero, new Vector2(42f, 42f));

            _headerName = CreateText(transform, "HeaderName", 18f, TextAlignmentOptions.Left);
            Place(_headerName.gameObject, new Vector2(0f, 1f), new Vector2(88f, -18f), new Vector2(360f, 26f));
            _headerLevel = CreateText(transform, "HeaderLevel", 14f, TextAlignmentOptions.Left);
            Place(_headerLevel.gameObject, new Vector2(0f, 1f), new Vector2(88f, -46f), new Vector2(360f, 20f));

            // The close button runs Close, which removes one layer per click.
            UIHelper.CreateRunicIconButton(transform, new Vector2(-16f, -16f), new Vector2(40f, 40f), new Vector2(1f, 1f), new Vector2(1f, 1f), new Vector2(1f, 1f), Close);

            // --- Timeline: one node per level, scrolled sideways ---
            TMP_Text timelineTitle = CreateText(transform, "TimelineTitle", 11f, TextAlignmentOptions.Left);
            timelineTitle.text = "<color=#D5C7B5>LEVEL TIMELINE</color>";
            Place(timelineTitle.gameObject, new Vector2(0f, 1f), new Vector2(20f, -86f), new Vector2(300f, 16f));

            GameObject scrollGo = new GameObject("TimelineScroll", typeof(RectTransform), typeof(ScrollRect));
            scrollGo.transform.SetParent(transform, false);
            // 520 wide: the drawer width less 20 on each side.
            Place(scrollGo, new Vector2(0f, 1f), new Vector2(20f, -106f), new Vector2(DrawerWidth - 40f, 40f));
            var scroll = scrollGo.GetComponent<ScrollRect>();
            scroll.horizontal = true;
            scroll.vertical = false;
            scroll.movementType = ScrollRect.MovementType.Clamped;

            GameObject viewport = new GameObject("Viewport", typeof(RectTransform), typeof(RectMask2D));
            viewport.transform.SetParent(scrollGo.transform, false);
            Stretch(viewport.GetComponent<RectTransform>());
            scroll.viewport = viewport.GetComponent<RectTransform>();

            GameObject content = new GameObject("TimelineContent", typeof(RectTransform), typeof(HorizontalLayoutGroup));
            content.transform.SetParent(viewport.transform, false);
            _timelineContent = content.GetComponent<RectTransform>();
            _timelineContent.anchorMin = new Vector2(0f, 0f);
            // Anchored only at the left and given a fixed width, so the content is wider than the
            // viewport and can scroll; it starts at its left end, level 1.
            _timelineContent.anchorMax = new Vector2(0f, 1f);
            _timelineContent.pivot = new Vector2(0f, 0.5f);
            // 100 nodes of NodeSize with 6 spacing and 8 padding on each side.
            _timelineContent.sizeDelta = new Vector2(100f * NodeSize + 99f * 6f + 16f, 0f);
            // That width comes to 2200 + 594 + 16 = 2810 units.
            var timelineLayout = content.GetComponent<HorizontalLayoutGroup>();
            timelineLayout.spacing = 6f;
            timelineLayout.padding = new RectOffset(8, 8, 0, 0);
            timelineLayout.childAlignment = TextAnchor.MiddleLeft;
            // The layout does not size the nodes; each keeps the sizeDelta that BuildTimeline
            // gives it.
            timelineLayout.childControlWidth = false;
            timelineLayout.childControlHeight = false;
            scroll.content = _timelineContent;

            // --- Milestone sockets ---
            TMP_Text socketTitle = CreateText(transform, "SocketsTitle", 11f, TextAlignmentOptions.Left);
            socketTitle.text = "<color=#D5C7B5>MILESTONE KEYSTONES</color>";
            Place(socketTitle.gameObject, new Vector2(0f, 1f), new Vector2(20f, -160f), new Vector2(300f, 16f));

            GameObject row = new GameObject("SocketRow", typeof(RectTransform), typeof(HorizontalLayoutGroup));
            row.transform.SetParent(transform, false);
            // A 520 by 72 row 196 below the top; five 64-unit sockets with 24 between them take
            // 416 of that width, centred.
            Place(row, new Vector2(0f, 1f), new Vector2(20f, -196f), new Vector2(DrawerWidth - 40f, 72f));
            _socketRow = row.GetComponent<RectTransform>();
            var rowLayout = row.GetComponent<HorizontalLayoutGroup>();
            rowLayout.spacing = 24f;
            rowLayout.childAlignment = TextAnchor.MiddleCenter;
            rowLayout.childControlWidth = false;
            rowLayout.childControlHeight = false;

            // --- Live attunement status ---
            _statusText = CreateText(transform, "LiveStatus", 12f, TextAlignmentOptions.Center);
            // Unlike the other texts, the status wraps, because it can carry a refusal reason of
            // any length.
            _statusText.textWrappingMode = TextWrappingModes.Normal;
            Place(_statusText.gameObject, new Vector2(0.5f, 1f), new Vector2(0f, -280f), new Vector2(DrawerWidth - 40f, 40f));

            // Built after the body, so the shelf and then the tooltip are later siblings that draw
            // over it.
            BuildShelf();
            BuildHoverTooltip();
        }

        private void BuildShelf()
        {
            _shelf = new GameObject("SelectionShelf", typeof(RectTransform), typeof(Image));
            _shelf.transform.SetParent(transform, false);
            var shelfRt = _shelf.GetComponent<RectTransform>();
            shelfRt.anchorMin = new Vector2(0f, 0f);
            shelfRt.anchorMax = new Vector2(1f, 0f);
            shelfRt.pivot = new Vector2(0.5f, 0f);
            shelfRt.offsetMin = new Vector2(16f, 16f);
            shelfRt.offsetMax = new Vector2(-16f, 16f);
            // Applied after the offsets and overriding them: the shelf is 300 tall with its bottom
            // 16 above the drawer's bottom, and it is 32 narrower than the drawer, 16 in from each
            // side.
            shelfRt.sizeDelta = new Vector2(-32f, 300f);
            var shelfImg = _shelf.GetComponent<Image>();
            shelfImg.sprite = UIHelper.GetGlassCard();
            shelfImg.type = Image.Type.Sliced;
            shelfImg.color = UIHelper.ValheimPanelWood;

            _shelfTitle = CreateText(_shelf.transform, "ShelfTitle", 14f, TextAlignmentOptions.Center);
            Place(_shelfTitle.gameObject, new Vector2(0.5f, 1f), new Vector2(0f, -10f), new Vector2(DrawerWidth - 60f, 22f));

            GameObject cards = new GameObject("ShelfCards", typeof(RectTransform), typeof(VerticalLayoutGroup));
            cards.transform.SetParent(_shelf.transform, false);
            _shelfCards = cards.GetComponent<RectTransform>();
            Stretch(_shelfCards);
            _shelfCards.offsetMin = new Vector2(12f, 12f);
            // 12 in on three sides and 40 down from the top, which clears the 22-unit title placed
            // 10 below the top edge.
            _shelfCards.offsetMax = new Vector2(-12f, -40f);
            var cardsLayout = cards.GetComponent<VerticalLayoutGroup>();
            cardsLayout.spacing = 10f;
            cardsLayout.childAlignment = TextAnchor.UpperCenter;
            // Cards take the shelf's width, while their height comes from the 96 that
            // CreateShelfCard gives them.
            cardsLayout.childControlWidth = true;
            cardsLayout.childControlHeight = false;
            cardsLayout.childForceExpandHeight = false;

            // Hidden until OpenSelectionShelf shows it.
            _shelf.SetActive(false);
        }

        private void BuildHoverTooltip()
        {
            _hoverTooltip = new GameObject("DrawerTooltip", typeof(RectTransform), typeof(Image), typeof(VerticalLayoutGroup), typeof(ContentSizeFitter));
            _hoverTooltip.transform.SetParent(transform, false);
            var rect = _hoverTooltip.GetComponent<RectTransform>();
            // Pivot at the bottom centre, so the point that ShowTooltipAt sets is the middle of
            // the lower edge and the tooltip grows upward.
            rect.pivot = new Vector2(0.5f, 0f);
            rect.sizeDelta = new Vector2(320f, 0f);
            var img = _hoverTooltip.GetComponent<Image>();
            img.sprite = UIHelper.GetGlassCard();
            img.type = Image.Type.Sliced;
            img.color = new Color(0.04f, 0.06f, 0.09f, 0.98f);
            var vlg = _hoverTooltip.GetComponent<VerticalLayoutGroup>();
            vlg.padding = new RectOffset(14, 14, 10, 10);
            vlg.spacing = 4f;
            vlg.childControlWidth = true;
            vlg.childControlHeight = true;
            var csf = _hoverTooltip.GetComponent<ContentSizeFitter>();
            // Height follows the text; the width stays 320.
            csf.verticalFit = ContentSizeFitter.FitMode.PreferredSize;

            _tooltipTitle = CreateText(_hoverTooltip.transform, "Title", 13f, TextAlignmentOptions.Center);
            _tooltipContent = CreateText(_hoverTooltip.transform, "Content", 11f, TextAlignmentOptions.Center);
            _tooltipContent.textWrappingMode = TextWrappingModes.Normal;
            _tooltipContent.lineSpacing = 1.15f;

            // The tooltip must not take the pointer from the node beneath it.
            _hoverTooltip.AddComponent<CanvasGroup>().blocksRaycasts = false;
            _hoverTooltip.SetActive(false);
        }

        /// <summary>Shows the drawer for one skill of the player, with no shelf open.</summary>
        public void Open(Player player, Skills.SkillType skillType)
        {
            _player = player;
            _skillType = skillType;
            // A newly opened skill always starts with the shelf closed.
            _shelfMilestone = null;
            _shelf.SetActive(false);
            HideHoverTooltip();

            Skills.Skill skill = FindSkill();
            // A skill the player lacks shows as level 0, with every node and socket locked.
            float level = skill != null ? skill.m_level : 0f;
            SkillCategoryType category = SkillCategory.GetCategory(skillType);
            Color categoryColor = ModConfig.GetCategoryColor(category);

            // A missing skill or skill info leaves the icon empty instead of throwing.
            _headerIcon.sprite = skill?.m_info?.m_icon;
            _headerName.text = $"<b>{GetLocalizedSkillName(skillType)}</b>";
            _headerName.color = UIHelper.LightText;
            // The level is floored, so 37.8 reads Lv 37, shown in the category colour beside the
            // category name.
            _headerLevel.text = $"<color=#{ColorUtility.ToHtmlStringRGB(categoryColor)}><b>Lv {Mathf.FloorToInt(level)}</b></color> <color=#B8A99A>{SkillCategory.GetCategoryDisplayName(category)}</color>";

            BuildTimeline(level, categoryColor);
            BuildSockets(level);
            RefreshLiveStatus();

            gameObject.SetActive(true);
            // Brought above every other child of the dialog.
            transform.SetAsLastSibling();
        }

        private void BuildTimeline(float level, Color categoryColor)
        {
            // The old nodes go first, since Open rebuilds the timeline for each skill.
            ClearChildren(_timelineContent);
            // Only whole levels count: at 37.8, nodes 1 to 37 are lit and nodes 38 onward are dim.
            int reached = Mathf.FloorToInt(level);
            for (int lvl = 1; lvl <= 100; lvl++)
            {
                bool isUnlocked = lvl <= reached;
                // Every tenth level gets a larger node with its own sprite and, once reached,
                // amber-gold instead of the category colour.
                bool isDecade = lvl % 10 == 0;
                Color lit = isDecade ? UIHelper.AmberGoldGlow : categoryColor;
                GameObject node = CreateImage(_timelineContent, $"Node_{lvl}", isDecade ? UIHelper.GetNodeDecade() : UIHelper.GetNodeCircle(),
                    isUnlocked ? lit : new Color(0.30f, 0.24f, 0.18f, 0.70f));
                node.GetComponent<RectTransform>().sizeDelta = isDecade ? new Vector2(NodeSize + 6f, NodeSize + 6f) : new Vector2(NodeSize, NodeSize);
                // The trigger carries the level and whether it is reached, for
                // ShowIncrementalTooltip.
                node.AddComponent<TimelineNodeHoverTrigger>().Init(lvl, isUnlocked, this);
            }
        }

        private void BuildSockets(float level)
        {
            // Rebuilt from scratch on Open and after every keystone change.
            ClearChildren(_socketRow);
            foreach (int milestone in KeystoneRegistry.Milestones)
            {
                // Compares the raw level, so a fractional level just below a milestone leaves that
                // milestone locked.
                bool isUnlocked = level >= milestone;
                KeystoneDefinition selected = KeystoneManager.GetSelectedKeystone(_player, _skillType, milestone);

                GameObject socket = new GameObject($"DrawerSocket_{milestone}", typeof(RectTransform), typeof(Image), typeof(Button));
                socket.transform.SetParent(_socketRow, false);
                socket.GetComponent<RectTransform>().sizeDelta = new Vector2(64f, 64f);
                var ring = socket.GetComponent<Image>();
                ring.sprite = UIHelper.GetSocketRing();
                // Three states: gold when reached and filled, amber glow when reached and empty,
                // dim brown when not reached.
                ring.color = isUnlocked ? (selected != null ? UIHelper.GoldAccent : UIHelper.AmberGoldGlow) : new Color(0.45f, 0.35f, 0.25f, 0.6f);

                GameObject mask = new GameObject("IconMask", typeof(RectTransform), typeof(Image), typeof(Mask));
                mask.transform.SetParent(socket.transform, false);
                Place(mask, new Vector2(0.5f, 0.5f), Vector2.zero, new Vector2(52f, 52f));
                mask.GetComponent<Image>().sprite = UIHelper.GetCircleMask();
                // The mask clips the icon to a circle without drawing its own sprite.
                mask.GetComponent<Mask>().showMaskGraphic = false;

                Image icon = CreateImage(mask.transform, "Icon", null, Color.white).GetComponent<Image>();
                Stretch(icon.GetComponent<RectTransform>());
                icon.preserveAspect = true;
                if (selected != null)
                {
                    // Falls back to the white sprite when the keystone gives no icon for this
                    // player.
                    icon.sprite = selected.GetIcon(_player) ?? UIHelper.GetWhiteSprite();
                }
                else
                {
                    icon.sprite = UIHelper.GetSocketEmpty();
                    icon.color = isUnlocked ? UIHelper.AmberGoldGlow : new Color(0.4f, 0.3f, 0.2f, 0.45f);
                }

                TMP_Text label = CreateText(socket.transform, "Num", 10.5f, TextAlignmentOptions.Center);
                label.text = $"{milestone}";
                label.color = isUnlocked ? UIHelper.AmberGoldGlow : UIHelper.MutedParchment;
                // The number hangs 16 below the socket's bottom edge.
                Place(label.gameObject, new Vector2(0.5f, 0f), new Vector2(0f, -16f), new Vector2(64f, 14f));

                int captured = milestone;
                // Every socket opens its shelf on click, locked or not; for a locked socket the
                // shelf then shows the requirement.
                socket.GetComponent<Button>().onClick.AddListener(() =>
                {
                    OpenSelectionShelf(captured);
                    UIHelper.PlaySfx("sfx_gui_button");
                });
                // The hover trigger gets the keystone chosen at build time; BuildSockets runs
                // again after each change, so the trigger stays current.
                socket.AddComponent<KeystoneIconHoverTrigger>().Init(selected, milestone, isUnlocked, this);
            }
        }

        /// <summary>Opens the shelf of keystones for one milestone of the drawer's skill.</summary>
        public void OpenSelectionShelf(int milestone)
        {
            // Does nothing before the first Open.
            if (_player == null) return;
            _shelfMilestone = milestone;
            HideHoverTooltip();
            // The cards are rebuilt on each call, so reopening the shelf after a change shows the
            // new equipped state.
            ClearChildren(_shelfCards);

            // The level is read fresh, so a level gained while the drawer is open counts here.
            float level = FindSkill()?.m_level ?? 0f;
            bool isUnlocked = level >= milestone;
            KeystoneDefinition selected = KeystoneManager.GetSelectedKeystone(_player, _skillType, milestone);
            // A locked milestone adds its level requirement to the title.
            _shelfTitle.text = $"<color=#F59E0B><b>Level {milestone} Keystones</b></color>" + (isUnlocked ? string.Empty : $" <color=#8C7B6E>(Requires Skill Level {milestone})</color>");

            foreach (KeystoneDefinition keystone in KeystoneRegistry.GetKeystonesForMilestone(_skillType, milestone))
            {
                // Matched by Id, so only the chosen keystone's card reads Equipped.
                bool isEquipped = selected != null && selected.Id == keystone.Id;
                CreateShelfCard(keystone, milestone, isUnlocked, isEquipped);
            }

            _shelf.SetActive(true);
            // Drawn above the sockets and the status text in the drawer.
            _shelf.transform.SetAsLastSibling();
            // With _shelfMilestone now set, the status speaks for this milestone.
            RefreshLiveStatus();
        }

        private void CreateShelfCard(KeystoneDefinition keystone, int milestone, bool isUnlocked, bool isEquipped)
        {
            GameObject card = new GameObject($"KeystoneCard_{keystone.Id}", typeof(RectTransform), typeof(Image), typeof(Button), typeof(LayoutElement));
            card.transform.SetParent(_shelfCards, false);
            card.GetComponent<RectTransform>().sizeDelta = new Vector2(0f, 96f);
            // Both are set to 96, because the shelf's layout controls only the width.
            card.GetComponent<LayoutElement>().preferredHeight = 96f;
            var bg = card.GetComponent<Image>();
            bg.sprite = UIHelper.GetGlassCard();
            bg.type = Image.Type.Sliced;
            // Equipped is checked before unlocked, so an equipped card always shows the warm
            // brown.
            bg.color = isEquipped ? new Color(0.30f, 0.22f, 0.10f, 1f) : isUnlocked ? UIHelper.ValheimCardWood : new Color(0.10f, 0.08f, 0.06f, 0.6f);

            Image icon = CreateImage(card.transform, "Icon", keystone.GetIcon(_player) ?? UIHelper.GetWhiteSprite(), isUnlocked ? Color.white : new Color(1f, 1f, 1f, 0.4f)).GetComponent<Image>();
            icon.preserveAspect = true;
            Place(icon.gameObject, new Vector2(0f, 0.5f), new Vector2(12f, 0f), new Vector2(64f, 64f));

            TMP_Text name = CreateText(card.transform, "Name", 14f, TextAlignmentOptions.Left);
            name.text = $"<b>{keystone.Name}</b> <color=#ECC267>{keystone.RuneSymbol}</color>";
            name.color = isUnlocked ? UIHelper.LightText : UIHelper.MutedParchment;
            Place(name.gameObject, new Vector2(0f, 1f), new Vector2(88f, -8f), new Vector2(300f, 20f));

            TMP_Text state = CreateText(card.transform, "State", 11f, TextAlignmentOptions.Right);
            // Equipped comes first, then Select for a reached milestone, and otherwise the level
            // the milestone needs.
            state.text = isEquipped ? "<color=#F59E0B>Equipped</color>" : isUnlocked ? "<color=#ECC267>Select</color>" : $"<color=#8C7B6E>Lv {milestone}</color>";
            Place(state.gameObject, new Vector2(1f, 1f), new Vector2(-12f, -8f), new Vector2(100f, 18f));

            TMP_Text description = CreateText(card.transform, "Description", 11f, TextAlignmentOptions.TopLeft);
            description.text = keystone.Description;
            description.textWrappingMode = TextWrappingModes.Normal;
            description.color = isUnlocked ? UIHelper.ParchmentText : UIHelper.MutedParchment;
            Place(description.gameObject, new Vector2(0f, 1f), new Vector2(88f, -32f), new Vector2(DrawerWidth - 150f, 56f));

            // Copied to locals, so the click handler holds only these strings.
            string keystoneId = keystone.Id;
            string keystoneName = keystone.Name;
            // Locked cards stay clickable; SelectKeystone makes the decision, and any refusal
            // comes back as its reason. isEquipped is fixed when the card is built, and the shelf
            // is rebuilt after every success, so the value still matches.
            card.GetComponent<Button>().onClick.AddListener(() => OnKeystoneChosen(milestone, keystoneId, keystoneName, isEquipped));
        }

        /// <summary>
        /// Choosing the equipped keystone unbinds it. A refusal only states its reason; a success
        /// rebuilds the sockets and shelf and asks the owner to refresh.
        /// </summary>
        private void OnKeystoneChosen(int milestone, string keystoneId, string keystoneName, bool wasEquipped)
        {
            // A refusal needs no rebuild, since nothing has changed.
            if (!KeystoneManager.SelectKeystone(_player, _skillType, milestone, keystoneId, out string reason))
            {
                UIHelper.PlaySfx("sfx_gui_button");
                // An empty reason gives only the click sound.
                if (!string.IsNullOrEmpty(reason))
                {
                    _player.Message(MessageHud.MessageType.TopLeft, reason);
                }
                return;
            }

            if (wasEquipped)
            {
                UIHelper.PlaySfx("sfx_gui_moveitem");
                _player.Message(MessageHud.MessageType.TopLeft, $"Unbound {keystoneName}");
            }
            else
            {
                UIHelper.PlaySfx("sfx_gui_craftitem_forge_end");
                // A missing setting reads as off.
                bool atHearth = ModConfig.EnableHearthsideAttunement != null && ModConfig.EnableHearthsideAttunement.Value;
                _player.Message(MessageHud.MessageType.TopLeft, atHearth ? $"Attuned {keystoneName} at the hearth" : $"Attuned {keystoneName}");
            }

            // The sockets come first, then the shelf, whose OpenSelectionShelf also refreshes the
            // status, and last the callback, which in the dialog repopulates the columns.
            BuildSockets(FindSkill()?.m_level ?? 0f);
            OpenSelectionShelf(milestone);
            _onRefreshRequested?.Invoke();
        }

        /// <summary>Closes one layer a call: the shelf first, then the drawer.</summary>
        public void Close()
        {
            HideHoverTooltip();
            // With the shelf open, one call closes only the shelf, and the status goes back to the
            // milestone that awaits a keystone.
            if (_shelf.activeSelf)
            {
                _shelf.SetActive(false);
                _shelfMilestone = null;
                RefreshLiveStatus();
                UIHelper.PlaySfx("sfx_gui_button");
                return;
            }

            // On a drawer that is already hidden, no sound plays.
            if (gameObject.activeSelf)
            {
                gameObject.SetActive(false);
                UIHelper.PlaySfx("sfx_gui_button");
            }
        }

        public void CloseSilent()
        {
            // Closes every layer at once and with no sound, leaving the same closed state that
            // Open starts from.
            HideHoverTooltip();
            _shelf.SetActive(false);
            _shelfMilestone = null;
            gameObject.SetActive(false);
        }

        /// <summary>
        /// States whether the shelf's milestone (or, with no shelf open, the lowest reached
        /// milestone still empty) can be attuned right now, with the player's rest and comfort.
        /// </summary>
        public void RefreshLiveStatus()
        {
            // Returns before Build has made the text or Open has set a player.
            if (_statusText == null || _player == null) return;

            // A missing setting counts as off.
            if (ModConfig.EnableHearthsideAttunement == null || !ModConfig.EnableHearthsideAttunement.Value)
            {
                _statusText.text = "<color=#ECC267>Hearthside attunement is off: keystones can be attuned anywhere.</color>";
                return;
            }

            // Rested takes precedence over Resting.
            string rest = KeystoneManager.HasRestedBuff(_player) ? "Rested" : KeystoneManager.IsActivelyResting(_player) ? "Resting" : "Not rested";
            string state = $"<color=#B8A99A>{rest} • Comfort {KeystoneManager.GetEffectiveComfort(_player)}</color>";

            // 0 means no milestone was found; an open shelf is reported even when its milestone is
            // locked or already filled.
            int milestone = _shelfMilestone ?? FindAwaitingMilestone();
            if (milestone == 0)
            {
                _statusText.text = $"<color=#F3EBE1>No reached milestone awaits a keystone.</color>\n{state}";
            }
            else if (KeystoneManager.CanAttuneMilestone(_player, milestone, out string reason))
            {
                _statusText.text = $"<color=#7FD48A>Ready to attune the Level {milestone} keystone.</color>\n{state}";
            }
            else
            {
                _statusText.text = $"<color=#E07A5F>{reason}</color>\n{state}";
            }
        }

        /// <summary>
        /// Walks the milestones in registry order and returns the first one that is reached but
        /// still has no keystone, or 0 if there is none.
        /// </summary>
        private int FindAwaitingMilestone()
        {
            float level = FindSkill()?.m_level ?? 0f;
            foreach (int milestone in KeystoneRegistry.Milestones)
            {
                if (level >= milestone && KeystoneManager.GetSelectedKeystone(_player, _skillType, milestone) == null)
                {
                    return milestone;
                }
            }
            return 0;
        }

        /// <summary>Socket tooltips are the owning window's, so both read alike.</summary>
        public void ShowKeystoneTooltip(KeystoneDefinition keystone, int milestone, bool isUnlocked, Vector3 position)
        {
            // The drawer's own tooltip is hidden first, so the two tooltips are not shown
            // together.
            HideHoverTooltip();
            _owner?.ShowKeystoneTooltip(keystone, milestone, isUnlocked, position);
        }

        /// <summary>The gains of one level, muted while the level is not reached.</summary>
        public void ShowIncrementalTooltip(int level, bool isUnlocked, Vector3 position)
        {
            // One line per gain, joined with line breaks into a single coloured block.
            List<string> lines = SkillBonusCalculator.GetIncrementalBonuses(_skillType, level);
            string color = isUnlocked ? "#F3EBE1" : "#8C7B6E";
            _tooltipTitle.text = isUnlocked
                ? $"<color=#F59E0B><b>Level {level}</b></color> <size=80%><color=#7FD48A>(Reached)</color></size>"
                : $"<color=#B8A99A><b>Level {level}</b></color> <size=80%><color=#8C7B6E>(Not reached)</color></size>";
            _tooltipContent.text = $"<color={color}>{string.Join("\n", lines)}</color>";
            ShowTooltipAt(position);
        }

        public void HideHoverTooltip()
        {
            if (_hoverTooltip != null)
            {
                _hoverTooltip.SetActive(false);
            }
            // Also hides the dialog's tooltip, which socket hovers use.
            _owner?.HideHoverTooltip();
        }

        private void ShowTooltipAt(Vector3 position)
        {
            // 24 units above the given point; with the bottom pivot, the tooltip sits clear above
            // the node.
            _hoverTooltip.GetComponent<RectTransform>().position = position + new Vector3(0f, 24f, 0f);
            // Drawn over the shelf and the sockets.
            _hoverTooltip.transform.SetAsLastSibling();
            _hoverTooltip.SetActive(true);
        }

        private Skills.Skill FindSkill()
        {
            Skills skills = _player != null ? _player.GetSkills() : null;
            if (skills == null) return null;
            // Matched through m_info, so a skill entry without info never matches; the result is
            // null when there is no player or no skills object.
            return skills.GetSkillList().Find(s => s.m_info != null && s.m_info.m_skill == _skillType);
        }

        /// <summary>
        /// Without localization the raw enum name shows, for example WoodCutting.
        /// </summary>
        private static string GetLocalizedSkillName(Skills.SkillType skillType) =>
            Localization.instance != null ? Localization.instance.Localize($"$skill_{skillType.ToString().ToLower()}") : skillType.ToString();

        private static void ClearChildren(Transform parent)
        {
            // Walks from the last child down, so detaching one child does not shift the indices
            // still to visit.
            for (int i = parent.childCount - 1; i >= 0; i--)
            {
                // Destroy is deferred in the engine, so the child is detached first and the new
                // nodes are not laid out beside the old ones.
                Transform child = parent.GetChild(i);
                child.SetParent(null, false);
                Destroy(child.gameObject);
            }
        }

        private GameObject CreateImage(Transform parent, string name, Sprite sprite, Color color)
        {
            GameObject go = new GameObject(name, typeof(RectTransform), typeof(Image));
            go.transform.SetParent(parent, false);
            var img = go.GetComponent<Image>();
            img.sprite = sprite;
            img.color = color;
            return go;
        }

        private TMP_Text CreateText(Transform parent, string name, float fontSize, TextAlignmentOptions alignment)
        {
            GameObject go = new GameObject(name, typeof(RectTransform), typeof(TextMeshProUGUI));
            go.transform.SetParent(parent, false);
            var text = go.GetComponent<TextMeshProUGUI>();
            // Texts keep the TextMeshPro default font when no font was found.
            if (_font != null) text.font = _font;
            text.fontSize = fontSize;
            text.alignment = alignment;
            // Texts do not wrap unless a caller turns wrapping on, as the status, the tooltip
            // content and the card descriptions do.
            text.textWrappingMode = TextWrappingModes.NoWrap;
            text.color = UIHelper.LightText;
            return text;
        }

        /// <summary>Anchors and pivots at one point of the parent, at an offset and size.</summary>
        private static void Place(GameObject go, Vector2 anchor, Vector2 position, Vector2 size)
        {
            var rt = go.GetComponent<RectTransform>();
            rt.anchorMin = anchor;
            rt.anchorMax = anchor;
            rt.pivot = anchor;
            rt.anchoredPosition = position;
            rt.sizeDelta = size;
        }

        private static void Stretch(RectTransform rt)
        {
            // Fills the parent with no margin; callers that want an inset change the offsets
            // afterwards.
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.one;
            rt.offsetMin = Vector2.zero;
            rt.offsetMax = Vector2.zero;
        }
    }
}
