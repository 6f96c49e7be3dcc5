// Stand-in for VikingLib's item tooltip engine (VikingLib.UI.Tooltip) and character glossary
// panel (VikingLib.UI): both keep the providers registered with them and give their lines.
using System;
using System.Collections.Generic;
using System.Linq;

namespace VikingLib.UI.Tooltip
{
    public static class TooltipEngine
    {
        private static readonly List<(Func<ItemDrop.ItemData, Player, IEnumerable<string>> Provider, int Priority)> Providers = new List<(Func<ItemDrop.ItemData, Player, IEnumerable<string>>, int)>();

        public static void RegisterLineProvider(Func<ItemDrop.ItemData, Player, IEnumerable<string>> provider, int priority)
        {
            Providers.Add((provider, priority));
        }

        /// <summary>Every provider's lines for the item, in priority order.</summary>
        public static List<string> GetLines(ItemDrop.ItemData item, Player player) =>
            Providers.OrderBy(p => p.Priority).SelectMany(p => p.Provider(item, player) ?? Enumerable.Empty<string>()).ToList();
    }
}

namespace VikingLib.UI
{
    public static class CharacterStatsGlossaryPanel
    {
        private static readonly List<(string Title, Func<Player, List<string>> Provider, int Order)> Categories = new List<(string, Func<Player, List<string>>, int)>();

        public static void RegisterCustomCategory(string title, Func<Player, List<string>> provider, int order)
        {
            Categories.Add((title, provider, order));
        }

        /// <summary>The category's lines for the player, or null when no such category is registered.</summary>
        public static List<string> GetCategoryLines(string title, Player player)
        {
            var category = Categories.FirstOrDefault(c => c.Title == title);
            return category.Provider?.Invoke(player);
        }
    }
}
