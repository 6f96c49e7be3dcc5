using VikingLib.StatusEffects;
using VikingLib.Stats;

namespace VikingSkills.StatusEffects
{
    /// <summary>
    /// Registers the mod's own timed effects that keystone procs apply through
    /// KeystoneStatAdapter, with the stats and durations their keystones describe.
    /// </summary>
    public static class VikingSkillsStatusEffects
    {
        private const string Source = "VikingSkills";

        public static void Init()
        {
            // knife_100_flurry: +15% attack speed, +10% move speed for 8s.
            Register("SE_VS_Flurry", 8f,
                StatModifier.Increased(CharacterStatType.MeleeAttackSpeed, 0.15f, "Flurry", null, Source),
                StatModifier.Increased(CharacterStatType.JogSpeed, 0.10f, "Flurry", null, Source),
                StatModifier.Increased(CharacterStatType.RunSpeed, 0.10f, "Flurry", null, Source));

            // sneak_100_shadow: +40% concealment, +25% crouch speed for 8s.
            Register("SE_VS_Shadowveil", 8f,
                StatModifier.Increased(CharacterStatType.ConcealRating, 0.40f, "Shadowveil", null, Source),
                StatModifier.Increased(CharacterStatType.CrouchSpeedModifier, 0.25f, "Shadowveil", null, Source));

            // dodge_40_wind: +15% movement speed for 6s.
            Register("SE_VS_Windrunner", 6f,
                StatModifier.Increased(CharacterStatType.JogSpeed, 0.15f, "Windrunner", null, Source),
                StatModifier.Increased(CharacterStatType.RunSpeed, 0.15f, "Windrunner", null, Source));

            // dodge_100_stone: +15% physical damage resistance for 4s, as a factor on damage taken.
            Register("SE_VS_StoneGuard", 4f,
                StatModifier.Multiplier(CharacterStatType.PhysicalArmor, 0.85f, "Stone Guard", null, Source));

            // unarmed_100_adren: +15% melee damage, +25% stamina regen for 5s.
            Register("SE_VS_Adrenaline", 5f,
                StatModifier.Increased(CharacterStatType.MeleeDamageMultiplier, 0.15f, "Adrenaline Surge", null, Source),
                StatModifier.Increased(CharacterStatType.StaminaRegen, 0.25f, "Adrenaline Surge", null, Source));
        }

        private static void Register(string name, float duration, params StatModifier[] modifiers)
        {
            var definition = new StatusEffectDefinition { Name = name, Duration = duration };
            definition.Modifiers.AddRange(modifiers);
            StatusEffectRegistry.Register(definition);
        }
    }
}
