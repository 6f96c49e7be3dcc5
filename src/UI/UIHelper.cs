/*
 * Gives the mod's UI a shared colour palette, a font lookup, sprite accessors and builders for two
 * styled return buttons. The font and the return-arrow sprite are resolved once and cached in
 * static fields. The other sprites come from UITextureEngine, which the static constructor
 * initializes and each sprite getter initializes again before reading. Both button builders
 * assemble the same stack: a sliced glass-card background with tinted Button states, a child
 * circular Mask, and the arrow icon stretched inside it. Each click listener runs the caller's
 * action and then PlaySfx, which the audio config setting gates and which spawns sound prefabs at
 * the local player.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using VikingSkills.Configuration;

namespace VikingSkills.UI
{
    /// <summary>
    /// Shared UI helper utilities for resolving native Averia Serif fonts and
    /// synthesizing standard Valheim color styles.
    /// </summary>
    public static class UIHelper
    {
        /// <summary>
        /// Holds the font found by the first successful GetValheimFont call; once set, it is
        /// returned for the rest of the process without searching again.
        /// </summary>
        private static TMP_FontAsset? _cachedFont;

        /// <summary>
        /// Fixed RGBA colours with every component in the 0..1 range; they are static readonly, so
        /// callers share them and cannot reassign them.
        /// </summary>
        public static readonly Color AmberGoldConduit = new Color(0.96f, 0.68f, 0.20f, 1.0f);
        public static readonly Color AmberGoldGlow = new Color(1.0f, 0.82f, 0.35f, 0.95f);
        public static readonly Color GoldAccent = new Color(0.95f, 0.78f, 0.35f, 1.0f);
        public static readonly Color MutedText = new Color(0.72f, 0.66f, 0.58f, 1.0f);
        public static readonly Color LightText = new Color(0.95f, 0.92f, 0.88f, 1.0f);
        public static readonly Color ValheimDarkWood = new Color(0.08f, 0.06f, 0.05f, 0.98f);
        public static readonly Color ValheimPanelWood = new Color(0.12f, 0.09f, 0.07f, 0.98f);
        public static readonly Color ValheimCardWood = new Color(0.14f, 0.11f, 0.08f, 0.96f);
        public static readonly Color ValheimBronzeBorder = new Color(0.42f, 0.32f, 0.20f, 0.60f);
        public static readonly Color ValheimGoldTrim = new Color(0.85f, 0.68f, 0.35f, 0.85f);
        /// <summary>
        /// ParchmentText has the same components as LightText, and MutedParchment matches MutedText
        /// except for its 0.90 alpha.
        /// </summary>
        public static readonly Color ParchmentText = new Color(0.95f, 0.92f, 0.88f, 1.0f);
        public static readonly Color MutedParchment = new Color(0.72f, 0.66f, 0.58f, 0.90f);
        public static readonly Color NorseGoldText = new Color(0.96f, 0.76f, 0.32f, 1.0f);

        /// <summary>
        /// Runs once before the first use of any UIHelper member, so the texture engine is set up
        /// even when a caller reads only a colour or the font.
        /// </summary>
        static UIHelper()
        {
            UITextureEngine.EnsureInitialized();
        }

        /// <summary>
        /// Resolves the native Averia Serif or Valheim-standard font from the game's asset bundle in memory.
        /// </summary>
        public static TMP_FontAsset GetValheimFont()
        {
            // A cached font short-circuits every later call, including the default-font step
            // further down.
            if (_cachedFont != null)
                return _cachedFont;

            // Failures in the asset search are ignored so the inventory-based fallbacks below
            // still get their chance.
            try
            {
                // FindObjectsOfTypeAll also returns loaded assets, not only scene objects, so
                // fonts held by the game's bundles are candidates.
                var fonts = Resources.FindObjectsOfTypeAll<TMP_FontAsset>();
                if (fonts != null && fonts.Length > 0)
                {
                    foreach (var f in fonts)
                    {
                        // First preference: a font whose name contains "Averia" in any letter
                        // case; the first match in array order wins.
                        if (f != null && f.name.IndexOf("Averia", StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            _cachedFont = f;
                            break;
                        }
                    }

                    if (_cachedFont == null)
                    {
                        foreach (var f in fonts)
                        {
                            // Second preference: the first non-null font whose name does not
                            // contain "LiberationSans"; this check is case-sensitive, unlike the
                            // one above.
                            if (f != null && !f.name.Contains("LiberationSans"))
                            {
                                _cachedFont = f;
                                break;
                            }
                        }
                    }

                    if (_cachedFont == null)
                    {
                        // Last resort from this array: its first element, whatever its name.
                        _cachedFont = fonts[0];
                    }
                }
            }
            catch
            {
            }

            // Reached only if the asset search found nothing; borrows the font of the skills
            // dialog's total-skill text when the inventory GUI exists.
            if (_cachedFont == null && InventoryGui.instance != null && InventoryGui.instance.m_skillsDialog != null)
            {
                var skillDialog = InventoryGui.instance.m_skillsDialog;
                var tmProText = skillDialog.m_totalSkillText;
                if (tmProText != null && tmProText.font != null)
                {
                    _cachedFont = tmProText.font;
                }
            }

            if (_cachedFont == null && InventoryGui.instance != null)
            {
                // Next fallback: the font of the first TMP_Text anywhere under the inventory GUI;
                // passing true includes inactive children.
                var anyText = InventoryGui.instance.GetComponentInChildren<TMP_Text>(true);
                if (anyText != null && anyText.font != null)
                {
                    _cachedFont = anyText.font;
                }
            }

            if (_cachedFont != null)
            {
                try
                {
                    // Makes the found font TextMeshPro's default only when no default is set, so
                    // text created without an explicit font picks it up; an existing default is
                    // left alone and errors here are ignored.
                    if (TMP_Settings.defaultFontAsset == null)
                    {
                        TMP_Settings.defaultFontAsset = _cachedFont;
                    }
                }
                catch
                {
                }
            }

            // If every source failed, this is null and nothing is cached, so the next call repeats
            // the whole search.
            return _cachedFont;
        }

        /// <summary>
        /// Each sprite getter initializes the texture engine and returns the matching
        /// UITextureEngine sprite as is; GetSocketEmpty reads SocketInnerEmpty.
        /// </summary>
        public static Sprite GetWhiteSprite()
        {
            UITextureEngine.EnsureInitialized();
            return UITextureEngine.WhitePixel;
        }

        public static Sprite GetHeaderBanner()
        {
            UITextureEngine.EnsureInitialized();
            return UITextureEngine.HeaderBanner;
        }

        public static Sprite GetTabPlaque()
        {
            UITextureEngine.EnsureInitialized();
            return UITextureEngine.TabPlaque;
        }

        public static Sprite GetGlassPanel()
        {
            UITextureEngine.EnsureInitialized();
            return UITextureEngine.GlassPanel;
        }

        public static Sprite GetGlassCard()
        {
            UITextureEngine.EnsureInitialized();
            return UITextureEngine.GlassCard;
        }

        public static Sprite GetSoftShadow()
        {
            UITextureEngine.EnsureInitialized();
            return UITextureEngine.SoftShadow;
        }

        public static Sprite GetSocketRing()
        {
            UITextureEngine.EnsureInitialized();
            return UITextureEngine.SocketRing;
        }

        public static Sprite GetSocketEmpty()
        {
            UITextureEngine.EnsureInitialized();
            return UITextureEngine.SocketInnerEmpty;
        }

        public static Sprite GetRadialGlow()
        {
            UITextureEngine.EnsureInitialized();
            return UITextureEngine.RadialGlow;
        }

        public static Sprite GetConduitTrack()
        {
            UITextureEngine.EnsureInitialized();
            return UITextureEngine.ConduitTrack;
        }

        public static Sprite GetConduitFill()
        {
            UITextureEngine.EnsureInitialized();
            return UITextureEngine.ConduitFill;
        }

        public static Sprite GetNodeCircle()
        {
            UITextureEngine.EnsureInitialized();
            return UITextureEngine.NodeCircle;
        }

        public static Sprite GetNodeDecade()
        {
            UITextureEngine.EnsureInitialized();
            return UITextureEngine.NodeDecade;
        }

        public static Sprite GetCircleMask()
        {
            UITextureEngine.EnsureInitialized();
            return UITextureEngine.CircleMask;
        }

        /// <summary>
        /// Holds the arrow sprite from the first GetRunicReturnArrow call, whether it came from a
        /// file, the embedded resource or the generated fallback.
        /// </summary>
        private static Sprite? _cachedReturnArrow;

        /// <summary>
        /// Loads the runic return arrow icon from disk or the embedded resource,
        /// falling back to the generated texture.
        /// </summary>
        public static Sprite GetRunicReturnArrow()
        {
            // Once set, no source is checked again, so replacing the PNG on disk has no effect for
            // the rest of the process.
            if (_cachedReturnArrow != null) return _cachedReturnArrow;

            try
            {
                byte[] bytes = null;
                // Lookup order: assets/ui/runic_return_arrow.png beside the plugin assembly, then
                // the same relative path under the current working directory, then the embedded
                // resource. A null directory becomes an empty string.
                string pluginDir = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? "";
                string dllPath = System.IO.Path.Combine(pluginDir, "assets", "ui", "runic_return_arrow.png");
                if (System.IO.File.Exists(dllPath))
                {
                    bytes = System.IO.File.ReadAllBytes(dllPath);
                }
                else
                {
                    string rootDir = System.IO.Directory.GetCurrentDirectory();
                    string filePath = System.IO.Path.Combine(rootDir, "assets", "ui", "runic_return_arrow.png");
                    if (System.IO.File.Exists(filePath))
                    {
                        bytes = System.IO.File.ReadAllBytes(filePath);
                    }
                    else
                    {
                        // The resource stream is copied into a MemoryStream to get the byte array
                        // LoadImage needs; a missing resource gives a null stream and leaves bytes
                        // null.
                        using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("VikingSkills.assets.ui.runic_return_arrow.png"))
                        {
                            if (stream != null)
                            {
                                using (var ms = new System.IO.MemoryStream())
                                {
                                    stream.CopyTo(ms);
                                    bytes = ms.ToArray();
                                }
                            }
                        }
                    }
                }

                if (bytes != null && bytes.Length > 0)
                {
                    // LoadImage resizes this 2x2 texture to the decoded image's dimensions; for
                    // example, a 64x64 PNG yields a 64x64 texture.
                    Texture2D tex = new Texture2D(2, 2, TextureFormat.RGBA32, false);
                    if (UnityEngine.ImageConversion.LoadImage(tex, bytes))
                    {
                        tex.name = "RunicReturnArrow";
                        // The sprite covers the whole decoded texture and has a centred pivot.
                        _cachedReturnArrow = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                        return _cachedReturnArrow;
                    }
                }
            }
            catch (Exception ex)
            {
                VikingSkillsPlugin.Log?.LogWarning("[UIHelper] Failed loading runic return arrow asset: " + ex.Message);
            }

            // Reached when no bytes were found, decoding failed or an exception was logged. The
            // generated arrow is cached as well, so disk and resource are not tried again.
            UITextureEngine.EnsureInitialized();
            _cachedReturnArrow = UITextureEngine.RunicReturnArrow;
            return _cachedReturnArrow;
        }

        /// <summary>
        /// Creates a glass button with the runic return arrow icon masked into a circle
        /// on its left side and a text label beside it.
        /// </summary>
        public static GameObject CreateReturnButton(Transform parent, Vector2 anchoredPosition, Vector2 sizeDelta, Vector2 anchorMin, Vector2 anchorMax, Vector2 pivot, string label, Action onClick, TMP_FontAsset? font)
        {
            // SetParent with false keeps the local anchor, pivot and size values set below rather
            // than adjusting them to preserve a world position.
            GameObject btnGo = new GameObject("ReturnButton", typeof(RectTransform), typeof(Image), typeof(Button));
            btnGo.transform.SetParent(parent, false);
            RectTransform rect = btnGo.GetComponent<RectTransform>();
            rect.anchorMin = anchorMin;
            rect.anchorMax = anchorMax;
            rect.pivot = pivot;
            rect.anchoredPosition = anchoredPosition;
            rect.sizeDelta = sizeDelta;

            Image bgImage = btnGo.GetComponent<Image>();
            // Sliced drawing stretches the glass card's centre while keeping its border intact;
            // the image colour matches the normal state colour set below.
            bgImage.sprite = GetGlassCard();
            bgImage.type = Image.Type.Sliced;
            bgImage.color = new Color(0.16f, 0.12f, 0.09f, 0.96f);

            Button button = btnGo.GetComponent<Button>();
            // ColorBlock is a struct, so it is copied, edited and assigned back; assigning to
            // fields of button.colors directly would not compile.
            ColorBlock colors = button.colors;
            colors.normalColor = new Color(0.16f, 0.12f, 0.09f, 0.96f);
            colors.highlightedColor = new Color(0.26f, 0.20f, 0.14f, 1.0f);
            colors.pressedColor = new Color(0.12f, 0.09f, 0.07f, 1.0f);
            button.colors = colors;

            // The icon sits in a 30x30 circle anchored at the vertical centre of the left edge and
            // starting 10 units in, so it spans x 10 to 40.
            GameObject maskGo = new GameObject("IconMask", typeof(RectTransform), typeof(Image), typeof(Mask));
            maskGo.transform.SetParent(btnGo.transform, false);
            RectTransform maskRect = maskGo.GetComponent<RectTransform>();
            maskRect.anchorMin = new Vector2(0.0f, 0.5f);
            maskRect.anchorMax = new Vector2(0.0f, 0.5f);
            maskRect.pivot = new Vector2(0.0f, 0.5f);
            maskRect.anchoredPosition = new Vector2(10.0f, 0.0f);
            maskRect.sizeDelta = new Vector2(30.0f, 30.0f);
            Image maskImg = maskGo.GetComponent<Image>();
            maskImg.sprite = GetCircleMask();
            // Hiding the mask graphic keeps its circle as the clip shape while only the icon
            // inside it is drawn.
            maskGo.GetComponent<Mask>().showMaskGraphic = false;

            GameObject iconGo = new GameObject("Icon", typeof(RectTransform), typeof(Image));
            iconGo.transform.SetParent(maskGo.transform, false);
            RectTransform iconRect = iconGo.GetComponent<RectTransform>();
            iconRect.anchorMin = Vector2.zero;
            iconRect.anchorMax = Vector2.one;
            iconRect.offsetMin = Vector2.zero;
            // Zero offsets on full-stretch anchors make the icon fill the mask exactly;
            // preserveAspect then keeps non-square art from distorting.
            iconRect.offsetMax = Vector2.zero;
            
            Image iconImg = iconGo.GetComponent<Image>();
            iconImg.sprite = GetRunicReturnArrow();
            iconImg.preserveAspect = true;

            GameObject textGo = new GameObject("Label", typeof(RectTransform), typeof(TextMeshProUGUI));
            textGo.transform.SetParent(btnGo.transform, false);
            RectTransform tRect = textGo.GetComponent<RectTransform>();
            tRect.anchorMin = Vector2.zero;
            tRect.anchorMax = Vector2.one;
            // The label starts 48 units from the left, 8 beyond the icon's right edge at 40, and
            // stops 10 units short of the right edge.
            tRect.offsetMin = new Vector2(48.0f, 0.0f);
            tRect.offsetMax = new Vector2(-10.0f, 0.0f);

            TextMeshProUGUI tmText = textGo.GetComponent<TextMeshProUGUI>();
            // A null font leaves TextMeshPro's default font, which GetValheimFont may already have
            // set.
            if (font != null) tmText.font = font;
            // The label is wrapped in bold and a fixed parchment-colour tag, so it renders bold in
            // that colour.
            tmText.text = $"<b><color=#F4E8D4>{label}</color></b>";
            tmText.fontSize = 13.5f;
            tmText.alignment = TextAlignmentOptions.MidlineLeft;

            // The caller's action runs first, and the click sound plays only after it returns.
            button.onClick.AddListener(() => {
                onClick();
                PlaySfx("sfx_gui_button");
            });

            return btnGo;
        }

        /// <summary>
        /// Creates a runic icon button showing the return arrow icon masked into a circle at its center.
        /// </summary>
        public static GameObject CreateRunicIconButton(Transform parent, Vector2 anchoredPosition, Vector2 sizeDelta, Vector2 anchorMin, Vector2 anchorMax, Vector2 pivot, Action onClick)
        {
            // Uses the same background, state colours and click listener as CreateReturnButton,
            // but has no label and centres the icon.
            GameObject btnGo = new GameObject("RunicIconBtn", typeof(RectTransform), typeof(Image), typeof(Button));
            btnGo.transform.SetParent(parent, false);
            RectTransform rect = btnGo.GetComponent<RectTransform>();
            rect.anchorMin = anchorMin;
            rect.anchorMax = anchorMax;
            rect.pivot = pivot;
            rect.anchoredPosition = anchoredPosition;
            rect.sizeDelta = sizeDelta;

            Image bgImage = btnGo.GetComponent<Image>();
            bgImage.sprite = GetGlassCard();
            bgImage.type = Image.Type.Sliced;
            bgImage.color = new Color(0.16f, 0.12f, 0.09f, 0.96f);

            Button button = btnGo.GetComponent<Button>();
            ColorBlock colors = button.colors;
            colors.normalColor = new Color(0.16f, 0.12f, 0.09f, 0.96f);
            colors.highlightedColor = new Color(0.26f, 0.20f, 0.14f, 1.0f);
            colors.pressedColor = new Color(0.12f, 0.09f, 0.07f, 1.0f);
            button.colors = colors;

            GameObject maskGo = new GameObject("IconMask", typeof(RectTransform), typeof(Image), typeof(Mask));
            maskGo.transform.SetParent(btnGo.transform, false);
            RectTransform maskRect = maskGo.GetComponent<RectTransform>();
            maskRect.anchorMin = new Vector2(0.5f, 0.5f);
            maskRect.anchorMax = new Vector2(0.5f, 0.5f);
            maskRect.pivot = new Vector2(0.5f, 0.5f);
            // The centred mask is 6 units smaller than the button on each axis, leaving a 3-unit
            // rim of card on every side; for example, a 36x36 button gets a 30x30 circle.
            maskRect.sizeDelta = new Vector2(sizeDelta.x - 6.0f, sizeDelta.y - 6.0f);
            Image maskImg = maskGo.GetComponent<Image>();
            maskImg.sprite = GetCircleMask();
            maskGo.GetComponent<Mask>().showMaskGraphic = false;

            GameObject iconGo = new GameObject("Icon", typeof(RectTransform), typeof(Image));
            iconGo.transform.SetParent(maskGo.transform, false);
            RectTransform iconRect = iconGo.GetComponent<RectTransform>();
            iconRect.anchorMin = Vector2.zero;
            iconRect.anchorMax = Vector2.one;
            iconRect.offsetMin = Vector2.zero;
            iconRect.offsetMax = Vector2.zero;
            
            Image iconImg = iconGo.GetComponent<Image>();
            iconImg.sprite = GetRunicReturnArrow();
            iconImg.preserveAspect = true;

            button.onClick.AddListener(() => {
                onClick();
                PlaySfx("sfx_gui_button");
            });

            return btnGo;
        }

        /// <summary>
        /// Plays a specific mod UI sound effect from Valheim's ZNetScene global prefabs.
        /// </summary>
        public static void PlaySfx(string sfxName)
        {
            // With audio effects disabled in the mod config, this returns before touching any game
            // object.
            if (!ModConfig.EnableAudioEffects.Value) return;

            // Errors from the prefab lookup or spawn are swallowed, so a click handler that calls
            // this is not interrupted.
            try
            {
                // Both the scene and a local player are required, because the sound object is
                // spawned at the player's position; an unknown prefab name plays nothing.
                if (ZNetScene.instance != null && Player.m_localPlayer != null)
                {
                    var sfxPrefab = ZNetScene.instance.GetPrefab(sfxName);
                    if (sfxPrefab != null)
                    {
                        // Spawns a copy of the prefab at the local player's position with no
                        // rotation; this method keeps no reference to it.
                        UnityEngine.Object.Instantiate(sfxPrefab, Player.m_localPlayer.transform.position, Quaternion.identity);
                    }
                }
            }
            catch
            {
            }
        }
    }
}
