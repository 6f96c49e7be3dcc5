// Stand-in for VikingLib's status effects (VikingLib.StatusEffects): effects registered by name,
// applied to a character for a duration; VikingLib's own effects are known from the start.
using System.Collections.Generic;
using UnityEngine;
using VikingLib.Stats;

namespace VikingLib.StatusEffects
{
    public class StatusEffectDefinition
    {
        public string Name { get; set; }
        public float Duration { get; set; }
        public List<StatModifier> Modifiers { get; } = new List<StatModifier>();
    }

    public class ActiveStatusEffect
    {
        public StatusEffectDefinition Definition { get; set; }
        public int Stacks { get; set; }
        public float Power { get; set; }
        public float ExpiresAt { get; set; }
    }

    public static class StatusEffectRegistry
    {
        private static readonly Dictionary<string, StatusEffectDefinition> Definitions = new Dictionary<string, StatusEffectDefinition>();
        private static readonly Dictionary<Character, Dictionary<string, ActiveStatusEffect>> Active = new Dictionary<Character, Dictionary<string, ActiveStatusEffect>>();

        static StatusEffectRegistry()
        {
            Register(new StatusEffectDefinition { Name = "SE_EmpoweredStrike", Duration = 5f });
            Register(new StatusEffectDefinition { Name = "SE_Fortified", Duration = 5f });
            Register(new StatusEffectDefinition { Name = "SE_Bleed", Duration = 10f });
            Register(new StatusEffectDefinition { Name = "SE_Vulnerable", Duration = 6f });
        }

        public static void Register(StatusEffectDefinition definition) => Definitions[definition.Name] = definition;

        public static StatusEffectDefinition Get(string name) => Definitions.TryGetValue(name, out var def) ? def : null;

        /// <summary>
        /// Puts the effect on the character until Time.time passes its duration (a negative
        /// duration takes the registered one). False for an unknown effect.
        /// </summary>
        public static bool Apply(Character character, string name, int stacks, float duration, float power = 0f)
        {
            StatusEffectDefinition def = Get(name);
            if (def == null || character == null) return false;
            if (!Active.TryGetValue(character, out var effects))
            {
                effects = new Dictionary<string, ActiveStatusEffect>();
                Active[character] = effects;
            }
            effects[name] = new ActiveStatusEffect
            {
                Definition = def,
                Stacks = stacks,
                Power = power,
                ExpiresAt = Time.time + (duration < 0f ? def.Duration : duration)
            };
            return true;
        }

        /// <summary>The effect on the character while it lasts, else null.</summary>
        public static ActiveStatusEffect GetActive(Character character, string name) =>
            Active.TryGetValue(character, out var effects) && effects.TryGetValue(name, out var e) && Time.time < e.ExpiresAt ? e : null;
    }
}
