// Stand-in for VikingLib's stat system (VikingLib.Stats): the stat types, the three modifier tiers
// and each character's modifiers kept by owner.
using System.Collections.Generic;
using System.Linq;

namespace VikingLib.Stats
{
    public enum CharacterStatType
    {
        AirborneDamageBonus, AxeAttackSpeedPercent, AxeDamagePercent, AxeDropMultiplier,
        AxeMultiTargetDamageMultiplier, AxeStaminaUseBonus, AxesDamageBonus, BlockPowerMultiplier,
        BlockPowerPercent, BlockStaminaReduction, BloodMagicDamageBonus, BloodMagicDamagePercent,
        BloodMagicEitrCost, BloodMagicHealthCost, BloodWoundDotPercent, BluntDamageMultiplier,
        BowAttackSpeedPercent, BowDamageMultiplier, BowDamagePercent, BowDrawSpeedPercent,
        BowMaxPullStaminaUseMultiplier, CarryWeight, ChopSpeedPercent, ChopYieldPercent,
        ClubAttackSpeedPercent, ClubDamagePercent, ClubStaminaUseBonus, ClubsDamageBonus, ConcealRating,
        CookingDropMultiplier, CookingTimePercent, CookingYieldPercent, CraftingDropMultiplier,
        CraftingYieldPercent, CriticalStrikeChance, CriticalStrikeDamage, CrossbowAttackSpeedPercent,
        CrossbowDamageMultiplier, CrossbowDamagePercent, CrossbowReloadSpeedPercent,
        CrossbowReloadStaminaUseMultiplier, CrouchSpeedModifier, DodgeDistancePercent,
        DodgeStaminaReduction, DrawSpeed, EitrRegen, ElementMagicCost, ElementalMagicDamageBonus,
        ElementalMagicDamagePercent, FallDamageMultiplier, FarmingDropMultiplier, FireDamageMultiplier,
        FishYieldPercent, FishingReelStaminaDrain, FoodDurationMultiplier,
        FoodHealthEffectivenessMultiplier, FoodStaminaEffectivenessMultiplier, FrostDamageMultiplier,
        HandToHandStaminaUseBonus, HarvestYieldPercent, HealthOnDamageTaken, HealthOnKill, HealthRegen,
        HighHealthEnemyDamage, HorseStaminaPercent, JogSpeed, JumpForce, JumpHeight, JumpHeightPercent,
        JumpStaminaUse, KnifeAttackSpeedPercent, KnifeDamagePercent, KnifeStaminaUseBonus,
        KnivesDamageBonus, KnockBackBonus, MagicDamageMultiplier, ManaCostReductionPercent,
        MaterialRefundPercent, MaxEitr, MaxHealth, MaxStamina, MeleeAttackSpeed, MeleeDamageMultiplier,
        MeleeRangeMultiplier, MineSpeedPercent, MineYieldPercent, MountAcceleration, MountSpeedPercent,
        MountSprintSpeed, MountStaminaDrainBonus, OneHandedDamageMultiplier, ParryBonusMultiplier,
        PerfectBlockWindowModifier, PhysicalArmor, PhysicalArmorMultiplier, PickaxeDropMultiplier,
        PierceDamageMultiplier, PolearmAttackSpeedPercent, PolearmDamagePercent, PolearmStaminaUseBonus,
        PolearmsDamageBonus, Precision, RangedDamageMultiplier, ReloadSpeed, ResourceAxeTreeBonus,
        ResourceFarmStaminaUseBonus, ResourcePickaxeDepositBonus, RunSpeed, RunSpeedPercent,
        RunStaminaDrain, RunStaminaDrainPercent, ScytheRadiusBonus, SecondaryDamageBonus,
        SecondaryStaminaCostMultiplier, SlashBleedMultiplier, SneakDamageBonus, SneakReducePercent,
        SneakSpeedPercent, SneakStaminaUseBonus, SpearAttackSpeedPercent, SpearDamagePercent,
        SpearStaminaUseBonus, SpearsDamageBonus, StaggerDamage, StaggeredDamageBonus, StaminaOnDamageTaken,
        StaminaOnParryBreak, StaminaRegen, StaminaRegenDelay, StaminaRegenPercent, StaminaUseReduction,
        SwimSpeedIncrease, SwimSpeedPercent, SwimStaminaDrainPercent, SwimStaminaReduction,
        SwordAttackSpeedPercent, SwordDamagePercent, SwordsDamageBonus, SwordsStaminaUseBonus,
        ThirdComboDamageBonus, ToolDurabilityLossReduction, TwoHandedDamageMultiplier,
        UnarmedAttackSpeedPercent, UnarmedDamageBonus, UnarmedDamagePercent, WalkSpeed
    }

    /// <summary>
    /// Base is an absolute amount, Increased a fraction that adds, Multiplier the resulting factor,
    /// which compounds. The other names are aliases of those three.
    /// </summary>
    public enum ModifierTier
    {
        Base = 0,
        Increased = 1,
        Multiplier = 2,
        Flat = Base,
        Tier1 = Increased,
        Tier2 = Multiplier,
        More = Multiplier
    }

    public class StatModifier
    {
        public StatModifier(CharacterStatType statType, ModifierTier tier, float value, string sourceName = null, string sourceId = null, object owner = null)
        {
            StatType = statType;
            Tier = tier;
            Value = value;
            SourceName = sourceName;
            SourceId = sourceId;
            Owner = owner;
        }

        public CharacterStatType StatType { get; }
        public ModifierTier Tier { get; }
        public float Value { get; }
        public string SourceName { get; }
        public string SourceId { get; }
        public object Owner { get; }

        public static StatModifier Increased(CharacterStatType statType, float value, string sourceName = null, string sourceId = null, object owner = null) =>
            new StatModifier(statType, ModifierTier.Increased, value, sourceName, sourceId, owner);

        public static StatModifier Multiplier(CharacterStatType statType, float value, string sourceName = null, string sourceId = null, object owner = null) =>
            new StatModifier(statType, ModifierTier.Multiplier, value, sourceName, sourceId, owner);
    }

    public static class CharacterStatManager
    {
        private static readonly Dictionary<Character, Dictionary<string, List<StatModifier>>> ByCharacter = new Dictionary<Character, Dictionary<string, List<StatModifier>>>();

        /// <summary>Drops every modifier the owner had on the character and keeps the new set.</summary>
        public static void ReplaceModifiersByOwner(Character character, string owner, IEnumerable<StatModifier> modifiers)
        {
            if (!ByCharacter.TryGetValue(character, out var byOwner))
            {
                byOwner = new Dictionary<string, List<StatModifier>>();
                ByCharacter[character] = byOwner;
            }
            byOwner[owner] = modifiers.ToList();
        }

        public static IReadOnlyList<StatModifier> GetModifiersByOwner(Character character, string owner) =>
            ByCharacter.TryGetValue(character, out var byOwner) && byOwner.TryGetValue(owner, out var list) ? list : new List<StatModifier>();
    }

    public static class VanillaEquipmentAdapter
    {
        public const string OwnerKey = "VanillaEquipment";

        /// <summary>Rebuilds the equipment's modifiers; the stand-in's characters carry no equipment.</summary>
        public static void SyncEquipment(Player player)
        {
            CharacterStatManager.ReplaceModifiersByOwner(player, OwnerKey, new List<StatModifier>());
        }
    }
}
