// Stand-in for VikingLib's hub (VikingLib.UI.Hub and its Core and Rendering parts): the registry
// of hub tabs, the portal card and view a structured tab hands the hub, the view's nodes as plain
// data whose OnClick the hub invokes, the sprite atlas and the theme's embedded-sprite loader.
// Nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using VikingLib.UI.Hub.Core;

namespace VikingLib.UI.Hub
{
    public interface IStructuredHubTab
    {
        string Id { get; }
        string DisplayName { get; }
        int SortOrder { get; }
        Sprite HubIcon { get; }
        HubPortalSummary GetPortalSummary();
        HubView BuildView(HubViewContext ctx);
        void BuildContent(RectTransform container);
        void OnShow();
        void OnHide();
        void OnRefresh();
        bool HandleBack();
    }

    public class HubPortalSummary
    {
        public HubPortalSummary(string content, string secondary, string description, string badge)
        {
            Content = content;
            Secondary = secondary;
            Description = description;
            Badge = badge;
        }

        public string Content { get; }
        public string Secondary { get; }
        public string Description { get; }
        public string Badge { get; }
    }

    public class HubView
    {
        public string ViewTitle { get; set; }
        public bool ShowBackToHub { get; set; }
        public HubNode Root { get; set; }
    }

    /// <summary>The hub's state for one open tab; a rebuild asks the tab for its view again.</summary>
    public class HubViewContext
    {
        private readonly IStructuredHubTab _tab;

        public HubViewContext(IStructuredHubTab tab)
        {
            _tab = tab;
        }

        public string ActiveCategory { get; set; } = "all";
        public HubView CurrentView { get; private set; }

        public void RequestRebuild() => CurrentView = _tab.BuildView(this);
    }

    public static class VikingHubRegistry
    {
        private static readonly List<IStructuredHubTab> RegisteredTabs = new List<IStructuredHubTab>();

        /// <summary>The registered tabs in sort order.</summary>
        public static IReadOnlyList<IStructuredHubTab> Tabs => RegisteredTabs.OrderBy(t => t.SortOrder).ToList();

        /// <summary>Registers the tab; a tab with the same id is replaced.</summary>
        public static void RegisterTab(IStructuredHubTab tab)
        {
            UnregisterTab(tab.Id);
            RegisteredTabs.Add(tab);
        }

        public static void UnregisterTab(string id) => RegisteredTabs.RemoveAll(t => t.Id == id);

        public static IStructuredHubTab GetTab(string id) => RegisteredTabs.FirstOrDefault(t => t.Id == id);

        /// <summary>Opens the tab as the hub does: a fresh context and its first view.</summary>
        public static HubViewContext OpenTab(string id)
        {
            IStructuredHubTab tab = GetTab(id);
            if (tab == null) return null;
            var ctx = new HubViewContext(tab);
            ctx.RequestRebuild();
            return ctx;
        }
    }
}

namespace VikingLib.UI.Hub.Core
{
    public enum TextStyle { Body, Info, Timestamp }

    public enum TextAlign { Left, Center, Right }

    public abstract class HubNode
    {
        public string Id { get; set; }
        public List<HubNode> Children { get; } = new List<HubNode>();

        protected virtual IEnumerable<HubNode> Parts => Children;

        /// <summary>This node and every node below it, depth first.</summary>
        public IEnumerable<HubNode> Descendants()
        {
            yield return this;
            foreach (HubNode part in Parts.Where(p => p != null))
            {
                foreach (HubNode node in part.Descendants()) yield return node;
            }
        }

        public T Find<T>(string id) where T : HubNode => Descendants().OfType<T>().FirstOrDefault(n => n.Id == id);
    }

    public class TextNode : HubNode
    {
        public TextNode(string text, TextStyle style, TextAlign align)
        {
            Text = text;
            Style = style;
            Align = align;
        }

        public string Text { get; }
        public TextStyle Style { get; }
        public TextAlign Align { get; }
    }

    public class FilterChip
    {
        public FilterChip(string id, string label, bool isActive)
        {
            Id = id;
            Label = label;
            IsActive = isActive;
        }

        public string Id { get; }
        public string Label { get; }
        public bool IsActive { get; }
    }

    public class FilterBarNode : HubNode
    {
        public bool ShowSearch { get; set; }
        public string Placeholder { get; set; }
        public List<FilterChip> Chips { get; } = new List<FilterChip>();
    }

    public class ScrollColumnNode : HubNode
    {
        public float ItemGap { get; set; }
    }

    public class SelectableCardNode : HubNode
    {
        public string IconKey { get; set; }
        public string Title { get; set; }
        public string AlertBadge { get; set; }
        public bool IsSelected { get; set; }
        public bool IsDimmed { get; set; }
        public float MinHeight { get; set; }
        public Action OnClick { get; set; }
    }

    public class SplitPaneNode : HubNode
    {
        public bool Horizontal { get; set; }
        public float SplitRatio { get; set; }
        public HubNode First { get; set; }
        public HubNode Second { get; set; }

        protected override IEnumerable<HubNode> Parts => new[] { First, Second }.Concat(Children);
    }

    public class MasterDetailNode : HubNode
    {
        public float MasterRatio { get; set; }
        public HubNode Master { get; set; }
        public HubNode Detail { get; set; }

        protected override IEnumerable<HubNode> Parts => new[] { Master, Detail }.Concat(Children);
    }

    public class BadgeNode : HubNode
    {
        public BadgeNode(string text, string toneKey)
        {
            Text = text;
            ToneKey = toneKey;
        }

        public string Text { get; }
        public string ToneKey { get; }
    }

    public class ProgressBarNode : HubNode
    {
        public string Label { get; set; }
        public float Value { get; set; }
        public float Max { get; set; }
        public string ValueText { get; set; }
        public string ToneKey { get; set; }
    }

    public class HeroHeaderNode : HubNode
    {
        public string IconKey { get; set; }
        public string Title { get; set; }
        public string Subtitle { get; set; }
        public ProgressBarNode Progress { get; set; }
        public List<BadgeNode> PassiveBadges { get; } = new List<BadgeNode>();

        protected override IEnumerable<HubNode> Parts => new HubNode[] { Progress }.Concat(PassiveBadges).Concat(Children);
    }
}

namespace VikingLib.UI.Hub.Rendering
{
    public static class HubSpriteAtlas
    {
        private static readonly Dictionary<string, Sprite> External = new Dictionary<string, Sprite>();

        public static void RegisterExternalSprite(string key, Sprite sprite) => External[key] = sprite;

        public static Sprite GetSprite(string key) => key != null && External.TryGetValue(key, out Sprite s) ? s : null;
    }

    public static class VikingHubTheme
    {
        /// <summary>Loads the assembly's embedded PNG whose resource name ends with the file name; null if none loads.</summary>
        public static Sprite LoadEmbeddedSprite(Assembly assembly, string fileName)
        {
            string resource = assembly.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith("." + fileName, StringComparison.OrdinalIgnoreCase));
            if (resource == null) return null;
            using (Stream stream = assembly.GetManifestResourceStream(resource))
            using (var ms = new MemoryStream())
            {
                stream.CopyTo(ms);
                var tex = new Texture2D(2, 2) { name = fileName };
                if (!tex.LoadImage(ms.ToArray())) return null;
                return Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            }
        }
    }
}
