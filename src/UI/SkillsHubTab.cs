/*
 * Builds the hub tab that lists the local player's trained skills, their passive bonuses and their
 * milestone keystones. GetDiscoveredSkills supplies one filtered, sorted list to both the portal
 * summary and the full view. The summary averages levels per category and counts reached
 * milestones with no keystone chosen. BuildView assembles a master-detail layout: category chips
 * and skill cards on one side, and a hero header plus keystone tiles for the selected skill on the
 * other. Clicks update _selectedSkill or the player's keystone choice and then call
 * ctx.RequestRebuild, so the whole view is rebuilt from this state on every change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VikingSkills.Configuration;
using VikingSkills.Data;
using VikingSkills.Keystones;
using VikingLib.UI.Hub;
using VikingLib.UI.Hub.Core;
using VikingLib.UI.Hub.Rendering;
using UnityEngine;
using SkillType = Skills.SkillType;

namespace VikingSkills.UI
{
    public sealed class SkillsHubTab : IStructuredHubTab
    {
        public const string TabId = "skills";
        /// <summary>
        /// Shared by all instances and loaded on first access to HubIcon; if the load yields null,
        /// the next access tries again.
        /// </summary>
        private static Sprite _hubIcon;

        public string Id { get { return TabId; } }
        public string DisplayName { get { return "Skills"; } }
        public int SortOrder { get { return 20; } }
        public Sprite HubIcon
        {
            get { return _hubIcon ?? (_hubIcon = VikingHubTheme.LoadEmbeddedSprite(typeof(SkillsHubTab).Assembly, "hub_skills.png")); }
        }

        /// <summary>
        /// Keeps the chosen skill across rebuilds; BuildView replaces it with the first visible
        /// skill when it is unset or filtered out.
        /// </summary>
        private SkillType? _selectedSkill;

        /// <summary>
        /// Returns one of three texts: no player, no trained skills, or category averages with an
        /// optional count of keystones waiting to be picked.
        /// </summary>
        public HubPortalSummary GetPortalSummary()
        {
            Player player = Player.m_localPlayer;
            if (player == null) return new HubPortalSummary("No active character", null, "Skill levels, active passives & milestone keystones.", null);

            var discoveredSkills = GetDiscoveredSkills(player);
            if (discoveredSkills.Count == 0) return new HubPortalSummary("Train skills to unlock keystones", null, "Skill levels, active passives & milestone keystones.", null);

            int unchosenKeystones = 0;
            // TryGetValue leaves the tuple at (0, 0) on a miss, so the first skill of a category
            // starts its sum from zero.
            var categoryLevels = new Dictionary<Data.SkillCategoryType, (float total, int count)>();

            for (int i = 0; i < discoveredSkills.Count; i++)
            {
                Skills.Skill s = discoveredSkills[i];
                Data.SkillCategoryType cat = Data.SkillCategory.GetCategory(s.m_info.m_skill);
                categoryLevels.TryGetValue(cat, out var acc);
                categoryLevels[cat] = (acc.total + s.m_level, acc.count + 1);

                // Flooring matches the whole level shown on the cards; a level of 24.9 does not
                // reach a milestone of 25.
                int floorLevel = Mathf.FloorToInt(s.m_level);
                for (int m = 0; m < Keystones.KeystoneRegistry.Milestones.Length; m++)
                {
                    int milestone = Keystones.KeystoneRegistry.Milestones[m];
                    // A milestone counts only when it is reached, has at least one keystone
                    // defined for this skill, and has no selection yet.
                    if (floorLevel >= milestone && Keystones.KeystoneRegistry.GetKeystonesForMilestone(s.m_info.m_skill, milestone).Count > 0 && Keystones.KeystoneManager.GetSelectedKeystone(player, s.m_info.m_skill, milestone) == null)
                    {
                        unchosenKeystones++;
                    }
                }
            }

            var parts = new List<string>(5);
            // Fixes both the order of the summary entries and which categories can appear; a
            // category outside this array is never listed.
            Data.SkillCategoryType[] ordered = new[] {
                Data.SkillCategoryType.Weapons, 
                Data.SkillCategoryType.Defense, 
                Data.SkillCategoryType.Magic, 
                Data.SkillCategoryType.Mobility, 
                Data.SkillCategoryType.Resources
            };

            foreach (Data.SkillCategoryType cat in ordered)
            {
                if (categoryLevels.TryGetValue(cat, out var t) && t.count > 0)
                {
                    // Rounds the mean level; levels 10, 13 and 20 give 43 / 3 = 14.33, shown as
                    // 14.
                    int avg = Mathf.RoundToInt(t.total / t.count);
                    parts.Add($"{cat} {avg}");
                }
            }

            string content;
            // Four or five entries are split over two lines with the extra one on the first: five
            // gives half = 3, so 3 then 2, and four gives 2 and 2.
            if (parts.Count >= 4)
            {
                int half = (parts.Count + 1) / 2;
                content = string.Join(" • ", parts.GetRange(0, half)) + "\n" + string.Join(" • ", parts.GetRange(half, parts.Count - half));
            }
            else
            {
                // The skill count is shown only when no discovered skill falls in any of the
                // listed categories.
                content = parts.Count > 0 ? "Avg: " + string.Join(" • ", parts) : $"{discoveredSkills.Count} Skills";
            }

            // A null secondary line leaves the ready count off the portal when nothing is waiting.
            string secondary = unchosenKeystones > 0 ? $"{unchosenKeystones} Ready" : null;
            return new HubPortalSummary(content, secondary, "Skill levels, active passives & milestone keystones.", null);
        }

        /// <summary>
        /// Each call rebuilds the full node tree from the current player state, ctx.ActiveCategory
        /// and _selectedSkill.
        /// </summary>
        public HubView BuildView(HubViewContext ctx)
        {
            var view = new HubView { ViewTitle = "Skills", ShowBackToHub = true };
            Player player = Player.m_localPlayer;
            if (player == null)
            {
                view.Root = new TextNode("No active character.", TextStyle.Info, TextAlign.Center); 
                return view;
            }

            var skills = GetDiscoveredSkills(player);
            if (skills.Count == 0)
            {
                view.Root = new TextNode("Train any skill in the world to begin unlocking passives and keystones.", TextStyle.Info, TextAlign.Center);
                return view;
            }

            var discoveredCategories = new HashSet<Data.SkillCategoryType>();
            for (int i = 0; i < skills.Count; i++)
            {
                Skills.Skill s = skills[i];
                SkillType skillType = s.m_info.m_skill;
                discoveredCategories.Add(Data.SkillCategory.GetCategory(skillType));
 
                // The key registered here is the same one the skill cards and the hero header use
                // as IconKey; skills without an icon get no entry.
                if (s.m_info.m_icon != null)
                {
                    HubSpriteAtlas.RegisterExternalSprite($"vs_skill_{skillType}", s.m_info.m_icon);
                }
            }

            FilterBarNode filterBar = new FilterBarNode { Id = "SkillsFilterBar", ShowSearch = false, Placeholder = string.Empty };
            // A stored category with no discovered skills is dropped and ctx is reset to "all", so
            // later builds do not start from an empty filter.
            Data.SkillCategoryType? activeCat = ParseCategory(ctx.ActiveCategory);
            if (activeCat.HasValue && !discoveredCategories.Contains(activeCat.Value))
            {
                activeCat = null;
                ctx.ActiveCategory = "all";
            }

            // The "all" chip is active exactly when no category filter applies.
            filterBar.Chips.Add(new FilterChip("all", "All", !activeCat.HasValue));
            AddCategoryChipIfDiscovered(discoveredCategories, Data.SkillCategoryType.Weapons, "Weapons", activeCat, filterBar);
            AddCategoryChipIfDiscovered(discoveredCategories, Data.SkillCategoryType.Defense, "Defense", activeCat, filterBar);
            AddCategoryChipIfDiscovered(discoveredCategories, Data.SkillCategoryType.Magic, "Magic", activeCat, filterBar);
            AddCategoryChipIfDiscovered(discoveredCategories, Data.SkillCategoryType.Mobility, "Mobility", activeCat, filterBar);
            AddCategoryChipIfDiscovered(discoveredCategories, Data.SkillCategoryType.Resources, "Resources", activeCat, filterBar);

            var filteredSkills = activeCat.HasValue ? skills.Where(s => Data.SkillCategory.GetCategory(s.m_info.m_skill) == activeCat.Value).ToList() : skills;
            // Keeps the list non-empty so that filteredSkills[0] below always exists.
            if (filteredSkills.Count == 0) filteredSkills = skills;

            // Defaults to the first visible skill and keeps the earlier choice only if it is still
            // in the filtered list.
            Skills.Skill selected = filteredSkills[0];
            if (_selectedSkill.HasValue)
            {
                for (int i = 0; i < filteredSkills.Count; i++)
                {
                    if (filteredSkills[i].m_info.m_skill == _selectedSkill.Value)
                    {
                        selected = filteredSkills[i]; 
                        break;
                    }
                }
            }
            _selectedSkill = selected.m_info.m_skill;

            ScrollColumnNode masterScroll = new ScrollColumnNode { Id = "SkillsMasterScroll", ItemGap = 8f };
            for (int i = 0; i < filteredSkills.Count; i++)
            {
                Skills.Skill s = filteredSkills[i];
                SkillType st = s.m_info.m_skill;
                // _selectedSkill was assigned just above, so reading Value here cannot fail.
                bool isSelected = st == _selectedSkill.Value;

                // Each card's click handler captures its own st, sets it as the selection and
                // rebuilds so the detail pane follows.
                SelectableCardNode card = new SelectableCardNode
                {
                    Id = $"SkillItem_{st}",
                    IconKey = $"vs_skill_{st}",
                    Title = GetLocalizedSkillName(st),
                    AlertBadge = $"Lv {Mathf.FloorToInt(s.m_level)}", 
                    IsSelected = isSelected,
                    OnClick = () =>
                    {
                        _selectedSkill = st; 
                        UIHelper.PlaySfx("sfx_gui_button");
                        ctx.RequestRebuild();
                    }
                };
                masterScroll.Children.Add(card);
            }

            // Places the filter bar as First and the skill list as Second in a non-horizontal
            // split.
            SplitPaneNode masterPane = new SplitPaneNode { Id = "SkillsMasterPane", Horizontal = false, SplitRatio = 0.001f, First = filterBar, Second = masterScroll };

            ScrollColumnNode detailScroll = new ScrollColumnNode { Id = "SkillsDetailScroll", ItemGap = 12f };
            detailScroll.Children.Add(BuildSkillHeroHeader(selected));
            AppendKeystoneRows(detailScroll, player, selected, ctx);

            // The master column gets a ratio of 0.28 and the detail scroll takes the other part.
            view.Root = new MasterDetailNode
            {
                Id = "SkillsMasterDetail",
                MasterRatio = 0.28f,
                Master = masterPane,
                Detail = detailScroll
            };

            return view;
        }

        /// <summary>
        /// Shows the floored level and progress toward the next level, clamped to 0..1; at level 12
        /// with 0.374 progress the text reads "37% to Lv 13", and at level 100 or above it reads
        /// MAX.
        /// </summary>
        private static HeroHeaderNode BuildSkillHeroHeader(Skills.Skill skill)
        {
            SkillType skillType = skill.m_info.m_skill;
            int lvl = Mathf.FloorToInt(skill.m_level); 
            float xpPerc = Mathf.Clamp01(skill.GetLevelPercentage());

            var hero = new HeroHeaderNode
            {
                Id = $"SkillHero_{skillType}",
                IconKey = $"vs_skill_{skillType}",
                Title = $"{GetLocalizedSkillName(skillType)} — Lv {lvl}", 
                Subtitle = Data.SkillCategory.GetCategory(skillType).ToString(), 
                Progress = new ProgressBarNode { 
                    Id = $"SkillXP_{skillType}", 
                    Label = "Experience", 
                    Value = xpPerc, 
                    Max = 1f, 
                    ValueText = lvl >= 100 ? "MAX" : $"{Mathf.RoundToInt(xpPerc * 100f)}% to Lv {lvl + 1}",
                    ToneKey = "stamina"
                }
            };

            // Blank or whitespace bonus strings are skipped so no empty badges appear.
            List<string> bonuses = Data.SkillBonusCalculator.GetActiveBonuses(skillType, skill.m_level);
            for (int b = 0; b < bonuses.Count; b++)
            {
                if (!string.IsNullOrWhiteSpace(bonuses[b]))
                {
                    hero.PassiveBadges.Add(new BadgeNode(bonuses[b], "accent"));
                }
            }
            return hero;
        }

        /// <summary>
        /// For each milestone that has keystones, adds one card per keystone laid out two to a row;
        /// a row with an odd card out is filled with an empty text node, and a message is added
        /// when no row was produced.
        /// </summary>
        private static void AppendKeystoneRows(ScrollColumnNode detailScroll, Player player, Skills.Skill skill, HubViewContext ctx)
        {
            SkillType skillType = skill.m_info.m_skill;
            float currentLevel = skill.m_level;
            int rows = 0;

            for (int i = 0; i < KeystoneRegistry.Milestones.Length; i++)
            {
                int milestone = KeystoneRegistry.Milestones[i];
                IReadOnlyList<KeystoneDefinition> pool = KeystoneRegistry.GetKeystonesForMilestone(skillType, milestone);
                if (pool == null || pool.Count == 0) continue;

                KeystoneDefinition selected = KeystoneManager.GetSelectedKeystone(player, skillType, milestone);
                // Milestones are whole numbers, so comparing the raw float gives the same answer
                // as the floored check in GetPortalSummary.
                bool isUnlocked = currentLevel >= milestone;

                List<SelectableCardNode> tileNodes = new List<SelectableCardNode>(pool.Count);
                for (int k = 0; k < pool.Count; k++)
                {
                    KeystoneDefinition ks = pool[k];
                    // Only the keystone whose Id matches the stored selection exactly (ordinal) is
                    // marked equipped.
                    bool isEquipped = selected != null && string.Equals(selected.Id, ks.Id, StringComparison.Ordinal);

                    // The badge has three states: equipped, reached and selectable, or locked with
                    // only the required level.
                    string badge = isEquipped ? "Equipped" : (isUnlocked ? $"Lv {milestone} • Select" : $"Lv {milestone}");

                    var tileCard = new SelectableCardNode
                    {
                        Id = $"Keystone_{skillType}_{milestone}_{ks.Id}",
                        IconKey = null, 
                        Title = ks.Name,
                        AlertBadge = badge,
                        IsSelected = isEquipped,
                        IsDimmed = !isUnlocked,
                        MinHeight = 84f,
                        OnClick = () => HandleKeystoneClick(player, skillType, milestone, ks.Id, ks.Name, isUnlocked, isEquipped, ctx)
                    };
                    tileCard.Children.Add(new TextNode(ks.Description, TextStyle.Info, TextAlign.Left));
                    tileNodes.Add(tileCard);
                }

                // Row ids use j / 2, so three keystones give rows 0 and 1, and row 1 holds the
                // third card next to the empty filler.
                for (int j = 0; j < tileNodes.Count; j += 2)
                {
                    HubNode first = tileNodes[j];
                    HubNode second = (j + 1 < tileNodes.Count) ? tileNodes[j + 1] : (HubNode)new TextNode(string.Empty, TextStyle.Timestamp, TextAlign.Left);

                    detailScroll.Children.Add(new SplitPaneNode
                    {
                        Id = $"KeystoneRow_{skillType}_{milestone}_{j / 2}",
                        Horizontal = true,
                        SplitRatio = 0.5f,
                        First = first,
                        Second = second
                    });
                    rows++;
                }
            }

            if (rows == 0)
            {
                detailScroll.Children.Add(new TextNode("No milestone keystones are registered for this skill.", TextStyle.Info, TextAlign.Left));
            }
        }

        /// <summary>
        /// A locked or rejected click only plays a sound and shows a message; the view is rebuilt
        /// only after KeystoneManager.SelectKeystone succeeds.
        /// </summary>
        private static void HandleKeystoneClick(Player player, SkillType skillType, int milestone, string keystoneId, string keystoneName, bool isUnlocked, bool wasEquipped, HubViewContext ctx)
        {
            if (!isUnlocked)
            {
                UIHelper.PlaySfx("sfx_gui_button");
                player.Message(MessageHud.MessageType.TopLeft, $"Requires Skill Level {milestone}.");
                return;
            }

            string reason;
            if (!KeystoneManager.SelectKeystone(player, skillType, milestone, keystoneId, out reason))
            {
                UIHelper.PlaySfx("sfx_gui_button");
                // A failed selection with an empty reason gives only the sound, with no message.
                if (!string.IsNullOrEmpty(reason))
                {
                    player.Message(MessageHud.MessageType.TopLeft, reason);
                }
                return;
            }

            // The message says "Unbound" when the clicked keystone was equipped at build time, and
            // "Attuned" otherwise.
            if (wasEquipped)
            {
                UIHelper.PlaySfx("sfx_gui_moveitem");
                player.Message(MessageHud.MessageType.TopLeft, $"Unbound {keystoneName}");
            }
            else
            {
                UIHelper.PlaySfx("sfx_gui_craftitem_forge_end");
                // The config entry is checked for null before reading it; the setting only changes
                // the message wording here.
                bool atHearth = ModConfig.EnableHearthsideAttunement != null && ModConfig.EnableHearthsideAttunement.Value;
                string message = atHearth ? $"Attuned {keystoneName} at the hearth" : $"Attuned {keystoneName}";
                player.Message(MessageHud.MessageType.TopLeft, message);
            }
            ctx.RequestRebuild();
        }

        /// <summary>
        /// A skill counts as discovered once its level or its accumulator is above zero; the list
        /// is sorted by the numeric category value, then the category's own skill order, then the
        /// enum name ignoring case.
        /// </summary>
        private static List<Skills.Skill> GetDiscoveredSkills(Player player)
        {
            Skills pSkills = player.GetSkills();
            // A player without a skills object yields an empty list, which both callers treat as
            // "no trained skills".
            if (pSkills == null) return new List<Skills.Skill>();

            return pSkills.GetSkillList()
                .Where(s => s.m_level > 0f || s.m_accumulator > 0f)
                .OrderBy(s => (int)Data.SkillCategory.GetCategory(s.m_info.m_skill))
                .ThenBy(s => Data.SkillCategory.GetSkillOrder(s.m_info.m_skill))
                .ThenBy(s => s.m_info.m_skill.ToString(), StringComparer.OrdinalIgnoreCase)
                .ToList();
        }

        /// <summary>
        /// The chip id is the lowercased enum name, such as "weapons", which ParseCategory reads
        /// back case-insensitively.
        /// </summary>
        private static void AddCategoryChipIfDiscovered(HashSet<Data.SkillCategoryType> discovered, Data.SkillCategoryType cat, string label, Data.SkillCategoryType? activeCat, FilterBarNode bar)
        {
            if (discovered.Contains(cat))
            {
                bar.Chips.Add(new FilterChip(cat.ToString().ToLowerInvariant(), label, activeCat == cat));
            }
        }

        private static Data.SkillCategoryType? ParseCategory(string active)
        {
            // Null, blank and "all" mean no filter, and any text that is not a category name also
            // falls back to no filter.
            if (string.IsNullOrWhiteSpace(active) || string.Equals(active, "all", StringComparison.OrdinalIgnoreCase)) return null;
            return Enum.TryParse(active, true, out Data.SkillCategoryType c) ? (Data.SkillCategoryType?)c : null;
        }

        /// <summary>
        /// Looks up "$skill_" plus the lowercased enum name; an empty result or one that still
        /// starts with "$" is treated as unresolved and the enum name is used.
        /// </summary>
        private static string GetLocalizedSkillName(SkillType skillType)
        {
            if (Localization.instance != null)
            {
                string loc = Localization.instance.Localize("$skill_" + skillType.ToString().ToLowerInvariant());
                if (!string.IsNullOrEmpty(loc) && !loc.StartsWith("$"))
                    return loc;
            }
            return skillType.ToString();
        }

        /// <summary>
        /// The tab is drawn through BuildView, so these other interface members do nothing, and
        /// HandleBack returning false leaves back navigation to the caller.
        /// </summary>
        public void BuildContent(RectTransform container) { }
        public void OnShow() { }
        public void OnHide() { }
        public void OnRefresh() { }
        public bool HandleBack() { return false; }
    }
}
