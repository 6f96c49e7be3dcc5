// Stand-in for VikingLib's combat pipeline (VikingLib.Combat) and its skill hooks
// (VikingLib.SkillSystem): the events the game's damage and skill code raise through VikingLib,
// per-player proc cooldowns, and the switch for the game's own skill-level scaling.
using System;
using System.Collections.Generic;
using UnityEngine;
using VikingLib.StatusEffects;

namespace VikingLib.Combat
{
    [Flags]
    public enum DamageFlags
    {
        None = 0,
        SneakAttack = 1
    }

    public class DamageContext
    {
        public Character Attacker { get; set; }
        public Character Target { get; set; }
        public DamageFlags Flags { get; set; }
    }

    public static class DamagePipeline
    {
        public static event Action<Character, Character, DamageContext> OnKill;
        public static event Action<Character, Character, HitData> OnParry;
        public static event Action<Character, Character, HitData> OnDodge;
        public static event Action<Character, Character, DamageContext> OnCriticalHit;
        public static event Action<Character, Character, DamageContext> OnCauseStagger;
        public static event Action<DamageContext> OnHitTaken;

        public static void RaiseKill(DamageContext ctx) => OnKill?.Invoke(ctx.Attacker, ctx.Target, ctx);
        public static void RaiseParry(Character defender, Character attacker, HitData hit) => OnParry?.Invoke(defender, attacker, hit);
        public static void RaiseDodge(Character defender, Character attacker, HitData hit) => OnDodge?.Invoke(defender, attacker, hit);
        public static void RaiseCriticalHit(DamageContext ctx) => OnCriticalHit?.Invoke(ctx.Attacker, ctx.Target, ctx);
        public static void RaiseCauseStagger(DamageContext ctx) => OnCauseStagger?.Invoke(ctx.Attacker, ctx.Target, ctx);
        public static void RaiseHitTaken(DamageContext ctx) => OnHitTaken?.Invoke(ctx);

        /// <summary>Applies a status effect the attacker's hit causes on the target, with its power and duration.</summary>
        public static void ApplyOnHitStatus(Character attacker, Character target, string statusEffect, float power, float duration)
        {
            StatusEffectRegistry.Apply(target, statusEffect, 1, duration, power);
        }
    }

    public static class ProcCooldownManager
    {
        private static readonly Dictionary<(Character, string), float> ReadyAt = new Dictionary<(Character, string), float>();

        /// <summary>True, and the cooldown starts, when the character's proc under this key is ready.</summary>
        public static bool TryTrigger(Character character, string key, float cooldown)
        {
            if (ReadyAt.TryGetValue((character, key), out float readyAt) && Time.time < readyAt) return false;
            ReadyAt[(character, key)] = Time.time + cooldown;
            return true;
        }
    }
}

namespace VikingLib.SkillSystem
{
    public class SkillRaiseEventArgs : EventArgs
    {
        public float Factor { get; set; }
    }

    public class SkillCancelEventArgs : EventArgs
    {
        public bool Cancel { get; set; }
    }

    public static class SkillEvents
    {
        public static event Action<Character, Skills.SkillType, SkillRaiseEventArgs> OnRaiseSkill;
        public static event Action<Player, SkillCancelEventArgs> OnDeathPenalty;
        public static event Action<Player, Skills.SkillType, float> OnSkillLevelChanged;

        internal static void RaiseSkillRaising(Character character, Skills.SkillType skill, SkillRaiseEventArgs args) => OnRaiseSkill?.Invoke(character, skill, args);
        internal static void RaiseDeathPenalty(Player player, SkillCancelEventArgs args) => OnDeathPenalty?.Invoke(player, args);
        internal static void RaiseSkillLevelChanged(Player player, Skills.SkillType skill, float level) => OnSkillLevelChanged?.Invoke(player, skill, level);
    }

    public static class VanillaSkillIntegration
    {
        /// <summary>Whether the game's skills scale their effects by level.</summary>
        public static bool VanillaScalingEnabled { get; private set; } = true;

        public static void DisableAll() => VanillaScalingEnabled = false;

        public static void ResetToDefaults() => VanillaScalingEnabled = true;
    }
}
