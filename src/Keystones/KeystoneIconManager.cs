/*
 * Resolves keystone icon sprites from PNG files under assets/keystones, looked up beside the
 * plugin assembly, then under the current working directory, then among the assembly's embedded
 * resources. Paths are relative, use '/' and have no extension, built from a skill folder name,
 * the milestone and a slot letter. GetIcon tries the keystone's IconName, the predictable path, an
 * item prefab's icon from ObjectDB, a placeholder PNG, and finally the player's matching skill
 * icon. Decoded sprites go into a static cache keyed by relative path. Failed loads are not
 * cached, so they are retried on each request.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using BepInEx;
using UnityEngine;

namespace VikingSkills.Keystones
{
    public static class KeystoneIconManager
    {
        /// <summary>
        /// Loaded through the same lookup as every other icon, so it resolves to
        /// keystone_placeholder.png at the root of assets/keystones.
        /// </summary>
        public const string PlaceholderIconName = "keystone_placeholder";
        /// <summary>
        /// Case-insensitive, so "Swords/x" and "swords/x" share one entry. Nothing in this class
        /// ever removes entries.
        /// </summary>
        private static readonly Dictionary<string, Sprite> _spriteCache = new Dictionary<string, Sprite>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Any skill type not listed falls back to its enum name in lower case.
        /// </summary>
        public static string GetSkillFolderName(Skills.SkillType skillType) => skillType switch
        {
            Skills.SkillType.Swords => "swords",
            Skills.SkillType.Axes => "axes",
            Skills.SkillType.Clubs => "clubs",
            Skills.SkillType.Polearms => "polearms",
            Skills.SkillType.Spears => "spears",
            Skills.SkillType.Knives => "knives",
            Skills.SkillType.Unarmed => "unarmed",
            Skills.SkillType.Bows => "bows",
            Skills.SkillType.Crossbows => "crossbows",
            Skills.SkillType.Blocking => "blocking",
            Skills.SkillType.Dodge => "dodge",
            Skills.SkillType.ElementalMagic => "elemental_magic",
            Skills.SkillType.BloodMagic => "blood_magic",
            Skills.SkillType.Run => "run",
            Skills.SkillType.Jump => "jump",
            Skills.SkillType.Sneak => "sneak",
            Skills.SkillType.Swim => "swim",
            Skills.SkillType.Ride => "ride",
            Skills.SkillType.WoodCutting => "woodcutting",
            Skills.SkillType.Pickaxes => "pickaxes",
            Skills.SkillType.Farming => "farming",
            Skills.SkillType.Fishing => "fishing",
            Skills.SkillType.Cooking => "cooking",
            Skills.SkillType.Crafting => "crafting",
            _ => skillType.ToString().ToLowerInvariant()
        };

        /// <summary>Predictable asset path without extension, e.g. <c>swords/swords_5a</c>.</summary>
        public static string GetPredictableIconPath(Skills.SkillType skillType, int milestone, int slotIndex)
        {
            string folder = GetSkillFolderName(skillType);
            // Slot 0 gives 'a' and slot 1 gives 'b'. Negative slots are clamped to 'a'. For
            // example, Swords, milestone 20, slot 1 gives swords/swords_20b.
            char suffix = (char)('a' + Math.Max(0, slotIndex));
            return $"{folder}/{folder}_{milestone}{suffix}";
        }

        public static bool HasDedicatedIcon(string keystoneId)
        {
            // Ids unknown to KeystoneRegistry report false.
            var k = KeystoneRegistry.GetById(keystoneId);
            return k != null && HasDedicatedIcon(k);
        }

        public static bool HasDedicatedIcon(KeystoneDefinition keystone)
        {
            if (keystone == null) return false;
            // IconName wins when its file exists. If IconName is set but missing, the predictable
            // path is still tried.
            if (!string.IsNullOrEmpty(keystone.IconName) && SpriteExists(keystone.IconName))
                return true;
            return SpriteExists(GetPredictableIconPath(keystone.SkillType, keystone.MilestoneLevel, keystone.SlotIndex));
        }

        public static bool SpriteExists(string relativePath)
        {
            if (string.IsNullOrEmpty(relativePath)) return false;
            // A cached path counts as present without touching disk. Otherwise the same three
            // locations as LoadSprite are checked in the same order, but nothing is loaded or
            // cached.
            if (_spriteCache.ContainsKey(relativePath)) return true;
            try
            {
                string basePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? "";
                string disk = Path.Combine(basePath, "assets", "keystones", relativePath.Replace('/', Path.DirectorySeparatorChar) + ".png");
                if (File.Exists(disk)) return true;
                string cwd = Path.Combine(Directory.GetCurrentDirectory(), "assets", "keystones", relativePath.Replace('/', Path.DirectorySeparatorChar) + ".png");
                if (File.Exists(cwd)) return true;
                Assembly asm = Assembly.GetExecutingAssembly();
                // Both '/' and '\' become '.', so swords/swords_20b maps to
                // VikingSkills.assets.keystones.swords.swords_20b.png.
                string resourceName = "VikingSkills.assets.keystones." + relativePath.Replace('/', '.').Replace('\\', '.') + ".png";
                using (Stream stream = asm.GetManifestResourceStream(resourceName))
                {
                    if (stream != null) return true;
                }
            }
            catch { }
            return false;
        }

        public static Sprite GetIcon(KeystoneDefinition keystone, Player player)
        {
            if (keystone == null) return null;

            if (!string.IsNullOrEmpty(keystone.IconName))
            {
                Sprite namedIcon = LoadSprite(keystone.IconName);
                if (namedIcon != null) return namedIcon;
            }

            Sprite predictableIcon = LoadSprite(GetPredictableIconPath(keystone.SkillType, keystone.MilestoneLevel, keystone.SlotIndex));
            if (predictableIcon != null) return predictableIcon;

            // Skipped while ObjectDB.instance is null, so this step does nothing before the object
            // database exists.
            if (!string.IsNullOrEmpty(keystone.IconPrefab) && ObjectDB.instance != null)
            {
                GameObject prefab = ObjectDB.instance.GetItemPrefab(keystone.IconPrefab);
                if (prefab != null)
                {
                    var dropComp = prefab.GetComponent<ItemDrop>();
                    if (dropComp != null && dropComp.m_itemData != null)
                    {
                        Sprite icon = dropComp.m_itemData.GetIcon();
                        if (icon != null) return icon;
                    }
                }
            }

            // The placeholder comes before the skill icon, so the skill icon is used only when no
            // placeholder PNG is found in any location.
            Sprite placeholder = LoadSprite(PlaceholderIconName);
            if (placeholder != null) return placeholder;

            if (player != null)
            {
                Skills skills = player.GetSkills();
                if (skills != null)
                {
                    // Returns the icon of the first skill in the player's list whose type matches
                    // and whose icon is set.
                    foreach (var skill in skills.GetSkillList())
                    {
                        if (skill.m_info.m_skill == keystone.SkillType && skill.m_info.m_icon != null)
                            return skill.m_info.m_icon;
                    }
                }
            }

            return null;
        }

        public static Sprite LoadSprite(string relativePath)
        {
            if (string.IsNullOrEmpty(relativePath)) return null;

            // Cache hits skip all file and resource access.
            if (_spriteCache.TryGetValue(relativePath, out Sprite cached))
                return cached;

            byte[] bytes = null;
            try
            {
                string basePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? "";
                string diskPath = Path.Combine(basePath, "assets", "keystones", relativePath.Replace('/', Path.DirectorySeparatorChar) + ".png");
                // A file beside the assembly takes precedence over one under the working
                // directory. The embedded resource is read only if neither file yields bytes.
                if (File.Exists(diskPath))
                    bytes = File.ReadAllBytes(diskPath);
                else
                {
                    string altPath = Path.Combine(Directory.GetCurrentDirectory(), "assets", "keystones", relativePath.Replace('/', Path.DirectorySeparatorChar) + ".png");
                    if (File.Exists(altPath)) bytes = File.ReadAllBytes(altPath);
                }
            }
            catch (Exception) { }

            if (bytes == null)
            {
                try
                {
                    Assembly asm = Assembly.GetExecutingAssembly();
                    string resourceName = "VikingSkills.assets.keystones." + relativePath.Replace('/', '.').Replace('\\', '.') + ".png";
                    using (Stream stream = asm.GetManifestResourceStream(resourceName))
                    {
                        if (stream != null)
                        {
                            using (var ms = new MemoryStream())
                            {
                                stream.CopyTo(ms);
                                bytes = ms.ToArray();
                            }
                        }
                    }
                }
                catch (Exception) { }
            }

            if (bytes != null && bytes.Length > 0)
            {
                // LoadImage resizes the texture to the PNG's own dimensions, which is why the
                // sprite rect reads tex.width and tex.height afterwards.
                var tex = new Texture2D(128, 128, TextureFormat.RGBA32, false);
                tex.filterMode = FilterMode.Bilinear;
                if (tex.LoadImage(bytes))
                {
                    // The rect covers the whole texture and the pivot is centred.
                    var sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                    // Only successfully decoded images are cached.
                    _spriteCache[relativePath] = sprite;
                    return sprite;
                }
            }

            // Reached for a missing file, an empty file or bytes that fail to decode.
            return null;
        }
    }
}
