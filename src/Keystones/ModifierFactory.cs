using System.Collections.Generic;
using VikingLib.Stats;

namespace VikingSkills.Keystones
{
    // Produces the stat modifiers a Keystone contributes for a player.
    public delegate IEnumerable<StatModifier> ModifierFactory(Player player, object owner);
}
