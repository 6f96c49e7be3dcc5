using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace VikingSkills.Keystones
{
    /// <summary>
    /// Manages loading and lookup of keystone icons.
    /// </summary>
    public static class KeystoneIconManager
    {
        public const string PlaceholderIconName = "keystone_placeholder";

        static readonly Dictionary<string, Sprite> _spriteCache = new(System.StringComparer.OrdinalIgnoreCase);

        public static string GetSkillFolderName(Skills.SkillType skillType)
        {
            return skillType switch
            {
                Skills.SkillType.Swords       => "swords",
                Skills.SkillType.Axes         => "axes",
                Skills.SkillType.Clubs        => "clubs",
                Skills.SkillType.Polearms     => "polearms",
                Skills.SkillType.Spears       => "spears",
                Skills.SkillType.Knives       => "knives",
                Skills.SkillType.Unarmed      => "unarmed",
                Skills.SkillType.Bows         => "bows",
                Skills.SkillType.Crossbows    => "crossbows",
                Skills.SkillType.Blocking     => "blocking",
                Skills.SkillType.Dodge        => "dodge",
                Skills.SkillType.ElementalMagic => "elemental_magic",
                Skills.SkillType.BloodMagic   => "blood_magic",
                Skills.SkillType.Run          => "run",
                Skills.SkillType.Jump         => "jump",
                Skills.SkillType.Sneak        => "sneak",
                Skills.SkillType.Swim         => "swim",
                Skills.SkillType.Ride         => "ride",
                Skills.SkillType.WoodCutting  => "woodcutting",
                Skills.SkillType.Pickaxes     => "pickaxes",
                Skills.SkillType.Farming      => "farming",
                Skills.SkillType.Fishing      => "fishing",
                Skills.SkillType.Cooking      => "cooking",
                Skills.SkillType.Crafting     => "crafting",
                _                             => skillType.ToString().ToLowerInvariant(),
            };
        }

        public static string GetPredictableIconPath(Skills.SkillType skillType, int milestone, int slotIndex)
        {
            string folder = GetSkillFolderName(skillType);
            char suffix = (char)('a' + System.Math.Max(0, slotIndex));
            // Path relative to assets/keystones/ (LoadSprite prepends that root)
            return $"{folder}/{folder}_{milestone}{suffix}";
        }

        /// <summary>Check if a dedicated icon exists for a keystone.</summary>
        public static bool HasDedicatedIcon(string keystoneId)
        {
            var ks = KeystoneRegistry.GetById(keystoneId);
            if (ks == null) return false;
            return HasDedicatedIcon(ks);
        }

        /// <summary>Check against a keystone definition directly.</summary>
        public static bool HasDedicatedIcon(KeystoneDefinition keystone)
        {
            if (keystone == null) return false;

            // Check explicit icon name first
            if (!string.IsNullOrEmpty(keystone.IconName) && SpriteExists(keystone.IconName)) return true;

            string predictablePath = GetPredictableIconPath(keystone.SkillType, keystone.MilestoneLevel, keystone.SlotIndex);
            return SpriteExists(predictablePath);
        }

        /// <summary>Check if a sprite file exists (on disk or in embedded resources).</summary>
        public static bool SpriteExists(string relativePath)
        {
            if (string.IsNullOrEmpty(relativePath)) return false;
            if (_spriteCache.ContainsKey(relativePath)) return true;

            try
            {
                string assemblyDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? "";
                string candidatePath = Path.Combine(assemblyDir, "assets", "keystones",
                    relativePath.Replace('/', Path.DirectorySeparatorChar) + ".png");
                if (File.Exists(candidatePath)) return true;

                string currentDir = Directory.GetCurrentDirectory();
                string candidatePath2 = Path.Combine(currentDir, "assets", "keystones",
                    relativePath.Replace('/', Path.DirectorySeparatorChar) + ".png");
                if (File.Exists(candidatePath2)) return true;

                var asm = Assembly.GetExecutingAssembly();
                string resourceName = "VikingSkills.assets.keystones." + relativePath.Replace('/', '.').Replace('\\', '.') + ".png";
                using var stream = asm.GetManifestResourceStream(resourceName);
                return stream != null;
            }
            catch { }

            return false;
        }

        /// <summary>
        /// Gets the icon for a keystone, with fallback chain:
        /// 1. Custom sprite from assets
        /// 2. Item prefab icon
        /// 3. Placeholder sprite
        /// 4. Skill icon
        /// </summary>
        public static Sprite GetIcon(KeystoneDefinition keystone, Player player)
        {
            if (keystone == null) return null;

            if (!string.IsNullOrEmpty(keystone.IconName))
            {
                var icon = LoadSprite(keystone.IconName);
                if (icon != null) return icon;
            }

            string predictablePath = GetPredictableIconPath(keystone.SkillType, keystone.MilestoneLevel, keystone.SlotIndex);
            var predictableSprite = LoadSprite(predictablePath);
            if (predictableSprite != null) return predictableSprite;

            if (!string.IsNullOrEmpty(keystone.IconPrefab) && ObjectDB.instance != null)
            {
                var prefab = ObjectDB.instance.GetItemPrefab(keystone.IconPrefab);
                if (prefab != null)
                {
                    var itemDrop = prefab.GetComponent<ItemDrop>();
                    if (itemDrop != null && itemDrop.m_itemData != null)
                    {
                        var icon = itemDrop.m_itemData.GetIcon();
                        if (icon != null) return icon;
                    }
                }
            }

            var placeholder = LoadSprite(PlaceholderIconName);
            if (placeholder != null) return placeholder;

            if (player != null)
            {
                var playerSkills = player.GetSkills();
                if (playerSkills != null)
                {
                    var skillInfo = playerSkills.GetSkillList();
                    foreach (var skill in skillInfo)
                    {
                        if (skill.m_info.m_skill == keystone.SkillType)
                        {
                            if (skill.m_info.m_icon != null) return skill.m_info.m_icon;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Load a sprite from the VikingSkills assets/keystones folder.
        /// </summary>
        public static Sprite LoadSprite(string relativePath)
        {
            if (string.IsNullOrEmpty(relativePath)) return null;

            if (_spriteCache.TryGetValue(relativePath, out var cached))
                return cached;

            byte[] data = null;

            try
            {
                string assemblyDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? "";
                string assetsRoot = Path.Combine(assemblyDir, "assets", "keystones");
                string fullPath = Path.Combine(assetsRoot,
                    relativePath.Replace('/', Path.DirectorySeparatorChar) + ".png");

                if (File.Exists(fullPath))
                {
                    data = File.ReadAllBytes(fullPath);
                }
                else
                {
                    string currentDir = Directory.GetCurrentDirectory();
                    string currentAssetsRoot = Path.Combine(currentDir, "assets", "keystones");
                    fullPath = Path.Combine(currentAssetsRoot,
                        relativePath.Replace('/', Path.DirectorySeparatorChar) + ".png");
                    if (File.Exists(fullPath))
                        data = File.ReadAllBytes(fullPath);
                }
            }
            catch (System.Exception) { }

            if (data == null)
            {
                try
                {
                    var asm = Assembly.GetExecutingAssembly();
                    string resourceName = "VikingSkills.assets.keystones." + relativePath.Replace('/', '.').Replace('\\', '.') + ".png";
                    using var stream = asm.GetManifestResourceStream(resourceName);
                    if (stream != null)
                    {
                        using var ms = new MemoryStream();
                        stream.CopyTo(ms);
                        data = ms.ToArray();
                    }
                }
                catch (System.Exception) { }
            }

            if (data != null && data.Length > 0)
            {
                var tex = new Texture2D(128, 128, TextureFormat.RGBA32, false);
                tex.filterMode = FilterMode.Bilinear;

                if (ImageConversion.LoadImage(tex, data))
                {
                    var sprite = Sprite.Create(
                        tex,
                        new Rect(0, 0, tex.width, tex.height),
                        new Vector2(0.5f, 0.5f));
                    _spriteCache[relativePath] = sprite;
                    return sprite;
                }
            }

            return null;
        }
    }
}
