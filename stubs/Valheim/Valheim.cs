// Stand-in for the game Valheim (its assembly's types live in the global namespace): characters,
// the local player, skills, status effects, the inventory's skills panel, object databases and
// localization, with just the members the mod and its host use. Raising a skill and the skill
// loss on death pass through VikingLib's SkillEvents, as VikingLib's own hooks make them do in
// the game.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using VikingLib.SkillSystem;

public static class Game
{
    /// <summary>The world's skill gain rate (1 = normal).</summary>
    public static float m_skillGainRate = 1f;
}

public class Character : MonoBehaviour
{
    private readonly SEMan _seman = new SEMan();

    public virtual Skills GetSkills() => null;

    public SEMan GetSEMan() => _seman;
}

public class Player : Character
{
    public static Player m_localPlayer;

    public Dictionary<string, string> m_customData = new Dictionary<string, string>();

    /// <summary>Every message shown to this player, oldest first.</summary>
    public readonly List<string> m_shownMessages = new List<string>();

    private Skills _skills;

    private void Awake()
    {
        _skills = new Skills(this);
    }

    public override Skills GetSkills() => _skills;

    public void Message(MessageHud.MessageType type, string msg, int amount = 0, Sprite icon = null)
    {
        string shown = Localization.instance != null ? Localization.instance.Localize(msg) : msg;
        m_shownMessages.Add(shown);
    }

    /// <summary>Called once the player has entered the world; the local player takes over.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnSpawned()
    {
        m_localPlayer = this;
    }

    /// <summary>The player died: skills take the death loss.</summary>
    public void OnDeath()
    {
        _skills.OnDeath();
    }
}

public class Skills
{
    public enum SkillType
    {
        None = 0,
        Swords = 1,
        Knives = 2,
        Clubs = 3,
        Polearms = 4,
        Spears = 5,
        Blocking = 6,
        Axes = 7,
        Bows = 8,
        ElementalMagic = 9,
        BloodMagic = 10,
        Unarmed = 11,
        Pickaxes = 12,
        WoodCutting = 13,
        Crossbows = 14,
        Jump = 100,
        Sneak = 101,
        Run = 102,
        Swim = 103,
        Fishing = 104,
        Cooking = 105,
        Farming = 106,
        Crafting = 107,
        Dodge = 108,
        Ride = 110,
        All = 999
    }

    public class SkillDef
    {
        public SkillType m_skill;
        public Sprite m_icon;
        /// <summary>Experience one raise at factor 1 gives.</summary>
        public float m_increseStep = 1f;
    }

    public class Skill
    {
        public SkillDef m_info;
        public float m_level;
        public float m_accumulator;

        public Skill(SkillDef info)
        {
            m_info = info;
        }

        /// <summary>Experience needed for the next level: one point per level to reach.</summary>
        public float GetNextLevelRequirement() => Mathf.FloorToInt(m_level) + 1f;

        public float GetLevelPercentage() => m_level >= 100f ? 0f : Mathf.Clamp01(m_accumulator / GetNextLevelRequirement());

        internal bool Raise(float factor)
        {
            if (m_level >= 100f) return false;
            m_accumulator += m_info.m_increseStep * factor * Game.m_skillGainRate;
            if (m_accumulator < GetNextLevelRequirement()) return false;
            m_accumulator = 0f;
            m_level = Mathf.Clamp(Mathf.FloorToInt(m_level) + 1f, 0f, 100f);
            return true;
        }
    }

    /// <summary>Share of every level lost on death when nothing cancels the loss.</summary>
    public float m_DeathLowerFactor = 0.05f;

    /// <summary>The skills the game knows; a skill entry is made on first use, as the game does.</summary>
    public List<SkillDef> m_skills = new List<SkillDef>();

    private readonly Player _player;
    private readonly Dictionary<SkillType, Skill> _skillData = new Dictionary<SkillType, Skill>();

    public Skills(Player player)
    {
        _player = player;
    }

    public Skill GetSkill(SkillType skillType)
    {
        if (_skillData.TryGetValue(skillType, out Skill skill)) return skill;
        SkillDef def = m_skills.FirstOrDefault(d => d.m_skill == skillType);
        if (def == null) return null;
        skill = new Skill(def);
        _skillData[skillType] = skill;
        return skill;
    }

    public List<Skill> GetSkillList() => _skillData.Values.ToList();

    public float GetSkillLevel(SkillType skillType) =>
        _skillData.TryGetValue(skillType, out Skill skill) ? skill.m_level : 0f;

    /// <summary>The game's own scaling of a skill's effect by its level (0..1), while switched on.</summary>
    public float GetSkillFactor(SkillType skillType) =>
        VanillaSkillIntegration.VanillaScalingEnabled ? GetSkillLevel(skillType) / 100f : 0f;

    public void RaiseSkill(SkillType skillType, float factor = 1f)
    {
        if (skillType == SkillType.None) return;
        Skill skill = GetSkill(skillType);
        if (skill == null) return;
        var args = new SkillRaiseEventArgs { Factor = factor };
        SkillEvents.RaiseSkillRaising(_player, skillType, args);
        if (skill.Raise(args.Factor))
        {
            SkillEvents.RaiseSkillLevelChanged(_player, skillType, skill.m_level);
        }
    }

    internal void OnDeath()
    {
        var args = new SkillCancelEventArgs();
        SkillEvents.RaiseDeathPenalty(_player, args);
        if (args.Cancel) return;
        foreach (Skill skill in _skillData.Values)
        {
            skill.m_level -= skill.m_level * m_DeathLowerFactor;
            skill.m_accumulator = 0f;
        }
        _player.Message(MessageHud.MessageType.TopLeft, "$msg_skills_lowered");
    }
}

public class SEMan
{
    public static readonly int s_statusEffectRested = "Rested".GetHashCode();
    public static readonly int s_statusEffectResting = "Resting".GetHashCode();

    private readonly HashSet<int> _effects = new HashSet<int>();

    public bool HaveStatusEffect(int nameHash) => _effects.Contains(nameHash);

    public void AddStatusEffect(int nameHash) => _effects.Add(nameHash);

    public void RemoveStatusEffect(int nameHash) => _effects.Remove(nameHash);
}

/// <summary>A built piece; comfort pieces near a player raise the rested comfort level.</summary>
public class Piece : MonoBehaviour
{
    public int m_comfort;
}

public class SE_Rested
{
    public const float ComfortRange = 10f;

    /// <summary>One base comfort plus the comfort of every active piece within range.</summary>
    public static int CalculateComfortLevel(Player player)
    {
        int comfort = 1;
        foreach (Piece piece in Resources.FindObjectsOfTypeAll<Piece>())
        {
            if (piece.gameObject.activeInHierarchy && Vector3.Distance(piece.transform.position, player.transform.position) <= ComfortRange)
            {
                comfort += piece.m_comfort;
            }
        }
        return comfort;
    }
}

public class MessageHud
{
    public enum MessageType
    {
        TopLeft = 1
    }
}

public class HitData { }

public class SkillsDialog : MonoBehaviour
{
    public TMP_Text m_totalSkillText;
}

public class InventoryGui : MonoBehaviour
{
    public static InventoryGui instance;

    public SkillsDialog m_skillsDialog;

    private void Awake()
    {
        instance = this;
    }

    /// <summary>The Skills button: opens the game's own skills panel.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnOpenSkills()
    {
        m_skillsDialog.gameObject.SetActive(true);
    }

    /// <summary>Closes the inventory and its skills panel.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Hide()
    {
        m_skillsDialog.gameObject.SetActive(false);
    }

    public bool IsSkillsPanelOpen
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get { return m_skillsDialog.gameObject.activeSelf; }
    }
}

public class ItemDrop : MonoBehaviour
{
    public ItemData m_itemData = new ItemData();

    public class ItemData
    {
        public SharedData m_shared = new SharedData();

        public Sprite GetIcon() => m_shared.m_icons.Length > 0 ? m_shared.m_icons[0] : null;

        public class SharedData
        {
            public Skills.SkillType m_skillType;
            public Sprite[] m_icons = new Sprite[0];
        }
    }
}

public class ObjectDB : MonoBehaviour
{
    public static ObjectDB instance;

    public List<GameObject> m_items = new List<GameObject>();

    private void Awake()
    {
        instance = this;
    }

    public GameObject GetItemPrefab(string name) => m_items.FirstOrDefault(i => i != null && i.name == name);
}

public class ZNetScene : MonoBehaviour
{
    public static ZNetScene instance;

    public List<GameObject> m_prefabs = new List<GameObject>();

    private void Awake()
    {
        instance = this;
    }

    public GameObject GetPrefab(string name) => m_prefabs.FirstOrDefault(p => p != null && p.name == name);
}

public class Localization
{
    public static Localization instance;

    private readonly Dictionary<string, string> _words = new Dictionary<string, string>();

    public void AddWord(string key, string text) => _words[key] = text;

    /// <summary>Replaces each $token that has a translation; unknown tokens stay as written.</summary>
    public string Localize(string text) =>
        Regex.Replace(text ?? string.Empty, @"\$(\w+)", m => _words.TryGetValue(m.Groups[1].Value, out string word) ? word : m.Value);
}
