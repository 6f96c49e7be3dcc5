/*
 * Builds every shared UI sprite on the first EnsureInitialized call and keeps them in static
 * properties, so each property is null until that call has run. Each sprite comes from Draw, which
 * runs a per-pixel lambda over an RGBA32 texture and wraps the result in a centre-pivoted sprite
 * with the same border on all four sides for slicing. The lambdas use Distance, Disc, Ring and
 * RoundedRect, which measure each pixel's centre against a shape. They turn that distance into
 * alpha with a one-pixel linear ramp, which smooths the edges.
 */
using UnityEngine;

namespace VikingSkills.UI
{
    /// <summary>
    /// Draws the shared UI sprites into textures once, in code, so the mod ships no art for its
    /// frames, sockets and conduits. Sliced sprites carry a border so their corners keep their
    /// size when stretched.
    /// </summary>
    public static class UITextureEngine
    {
        /// <summary>
        /// Set before any drawing starts, so a second call returns at once even if the first call
        /// threw partway and left later sprites null.
        /// </summary>
        private static bool _initialized;

        public static Sprite WhitePixel { get; private set; }
        public static Sprite HeaderBanner { get; private set; }
        public static Sprite TabPlaque { get; private set; }
        public static Sprite GlassPanel { get; private set; }
        public static Sprite GlassCard { get; private set; }
        public static Sprite SoftShadow { get; private set; }
        public static Sprite SocketRing { get; private set; }
        public static Sprite SocketInnerEmpty { get; private set; }
        public static Sprite RadialGlow { get; private set; }
        public static Sprite ConduitTrack { get; private set; }
        public static Sprite ConduitFill { get; private set; }
        public static Sprite NodeCircle { get; private set; }
        public static Sprite NodeDecade { get; private set; }
        public static Sprite CircleMask { get; private set; }
        public static Sprite RunicReturnArrow { get; private set; }

        /// <summary>
        /// Gets integer pixel coordinates as floats, with x running left to right and y bottom to
        /// top, because Texture2D row 0 is the bottom row.
        /// </summary>
        private delegate Color PixelShader(float x, float y);

        public static void EnsureInitialized()
        {
            if (_initialized) return;
            _initialized = true;

            // A 4x4 solid white sprite with no border, for plain rectangles that the UI tints.
            WhitePixel = Draw("WhitePixel", 4, 4, 0, (x, y) => Color.white);

            Color wood = new Color(0.12f, 0.09f, 0.07f, 1f);
            Color woodDark = new Color(0.07f, 0.05f, 0.04f, 1f);
            Color gold = new Color(0.85f, 0.68f, 0.35f, 1f);
            Color bronze = new Color(0.42f, 0.32f, 0.20f, 1f);

            // Vertical wood gradient framed by a gold rule along the bottom edge.
            HeaderBanner = Draw("HeaderBanner", 64, 64, 12, (x, y) =>
                y < 3f ? gold : Color.Lerp(woodDark, wood, y / 64f));
            // The 10-pixel slicing border is larger than the 8-pixel corner radius, so the whole
            // rounded corner falls inside the unstretched slice.
            TabPlaque = Draw("TabPlaque", 48, 32, 10, (x, y) =>
                RoundedRect(x, y, 48, 32, 8f, 2f, Color.Lerp(woodDark, wood, y / 32f), bronze));
            GlassPanel = Draw("GlassPanel", 64, 64, 16, (x, y) =>
                RoundedRect(x, y, 64, 64, 12f, 2f, new Color(1f, 1f, 1f, 0.10f + 0.08f * y / 64f), new Color(1f, 1f, 1f, 0.35f)));
            GlassCard = Draw("GlassCard", 64, 64, 14, (x, y) =>
                RoundedRect(x, y, 64, 64, 10f, 1.5f, Color.Lerp(woodDark, wood, y / 64f), bronze));
            // Alpha grows with the distance to the nearest texture edge: for example, x=10, y=40
            // gives edge 10 and alpha 0.5, reaching full at 20 pixels in. The 24-pixel border
            // keeps the whole ramp inside the slices.
            SoftShadow = Draw("SoftShadow", 64, 64, 24, (x, y) =>
            {
                float edge = Mathf.Min(Mathf.Min(x, 63f - x), Mathf.Min(y, 63f - y));
                return new Color(1f, 1f, 1f, Mathf.Clamp01(edge / 20f));
            });

            SocketRing = Draw("SocketRing", 64, 64, 0, (x, y) =>
            {
                // A ring from radius 27 to 31: d=29 gives min(2,2)+0.5, clamped to alpha 1, while
                // d=31 or d=27 gives 0.5.
                float d = Distance(x, y, 64);
                return Ring(d, 27f, 31f, Color.white);
            });
            SocketInnerEmpty = Draw("SocketInnerEmpty", 64, 64, 0, (x, y) =>
            {
                float d = Distance(x, y, 64);
                Color disc = Disc(d, 30f, new Color(1f, 1f, 1f, 0.25f));
                Color inner = Ring(d, 10f, 13f, Color.white);
                // Wherever the inner ring has any coverage it replaces the translucent disc
                // outright rather than blending over it.
                return inner.a > 0f ? inner : disc;
            });
            RadialGlow = Draw("RadialGlow", 64, 64, 0, (x, y) =>
            {
                // t is 1 at the centre and 0 at radius 32, and it is squared, so a pixel 16 away
                // gets alpha 0.25.
                float t = Mathf.Clamp01(1f - Distance(x, y, 64) / 32f);
                return new Color(1f, 1f, 1f, t * t);
            });

            // A 6-pixel border equal to the corner radius, so a stretched track keeps round ends.
            ConduitTrack = Draw("ConduitTrack", 16, 16, 6, (x, y) =>
                RoundedRect(x, y, 16, 16, 6f, 1f, Color.white, new Color(1f, 1f, 1f, 0.6f)));
            ConduitFill = Draw("ConduitFill", 16, 16, 0, (x, y) =>
            {
                // Brightest along the centre line, fading to the sides.
                float t = 1f - Mathf.Abs(x - 7.5f) / 8f;
                // At x=7 or x=8, t is about 0.94, giving alpha about 0.96; at x=0 or x=15, t is
                // about 0.06, giving about 0.44, so the sides never go fully clear.
                return new Color(1f, 1f, 1f, Mathf.Clamp01(0.4f + 0.6f * t));
            });

            NodeCircle = Draw("NodeCircle", 32, 32, 0, (x, y) => Disc(Distance(x, y, 32), 15f, Color.white));
            NodeDecade = Draw("NodeDecade", 32, 32, 0, (x, y) =>
            {
                // A diamond marks every tenth level on the timeline.
                float d = Mathf.Abs(x + 0.5f - 16f) + Mathf.Abs(y + 0.5f - 16f);
                // The distance is Manhattan from the centre: alpha is 1 up to d=14.5 and fades to
                // 0 at d=15.5.
                return new Color(1f, 1f, 1f, Mathf.Clamp01(15.5f - d));
            });
            CircleMask = Draw("CircleMask", 64, 64, 0, (x, y) => Disc(Distance(x, y, 64), 31f, Color.white));

            RunicReturnArrow = Draw("RunicReturnArrow", 32, 32, 0, (x, y) =>
            {
                // A left-pointing arrow: a triangular head and a shaft on the centre line.
                float cx = x + 0.5f, cy = y + 0.5f;
                // The head's half-height is cx-6, so its tip is at cx=6 and it widens to 10 pixels
                // either side at cx=16, where the 3-pixel half-height shaft takes over.
                bool head = cx >= 6f && cx <= 16f && Mathf.Abs(cy - 16f) <= (cx - 6f);
                bool shaft = cx > 16f && cx <= 26f && Mathf.Abs(cy - 16f) <= 3f;
                return head || shaft ? gold : Color.clear;
            });
        }

        private static Sprite Draw(string name, int width, int height, int border, PixelShader shader)
        {
            var tex = new Texture2D(width, height, TextureFormat.RGBA32, false);
            tex.name = name;
            tex.filterMode = FilterMode.Bilinear;
            tex.wrapMode = TextureWrapMode.Clamp;
            var pixels = new Color[width * height];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    pixels[y * width + x] = shader(x, y);
                }
            }
            tex.SetPixels(pixels);
            tex.Apply();
            // Pivot at the centre, 100 pixels per unit and no extrusion; the Vector4 border (left,
            // bottom, right, top) is in texture pixels.
            var sprite = Sprite.Create(tex, new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f), 100f, 0, SpriteMeshType.FullRect, new Vector4(border, border, border, border));
            sprite.name = name;
            return sprite;
        }

        private static float Distance(float x, float y, int size)
        {
            float c = size / 2f;
            // Adding 0.5 measures from the pixel centre: in a 64 texture the centre is 32 and
            // pixel 0 sits at 0.5, so the shapes are symmetric.
            float dx = x + 0.5f - c, dy = y + 0.5f - c;
            return Mathf.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>
        /// Alpha is full when distance is at most radius-0.5, zero at radius+0.5 or beyond, and
        /// linear between: for example, radius 15 with d=15 gives 0.5.
        /// </summary>
        private static Color Disc(float distance, float radius, Color color) =>
            new Color(color.r, color.g, color.b, color.a * Mathf.Clamp01(radius - distance + 0.5f));

        private static Color Ring(float distance, float inner, float outer, Color color) =>
            new Color(color.r, color.g, color.b, color.a * Mathf.Clamp01(Mathf.Min(distance - inner, outer - distance) + 0.5f));

        /// <summary>A filled rounded rectangle with an outline of the given thickness.</summary>
        private static Color RoundedRect(float x, float y, int width, int height, float radius, float outline, Color fill, Color edge)
        {
            float px = x + 0.5f, py = y + 0.5f;
            // qx and qy are how far the pixel lies outside an inner box inset by the radius, and
            // they are zero inside that box.
            float qx = Mathf.Max(Mathf.Abs(px - width / 2f) - (width / 2f - radius), 0f);
            float qy = Mathf.Max(Mathf.Abs(py - height / 2f) - (height / 2f - radius), 0f);
            // inside is the distance from the rounded outline inward, capped at radius. At pixel
            // (0,32) of a 64x64 rect with radius 12, qx=11.5 and qy=0, so inside is 0.5: an
            // edge-coloured pixel at half alpha. At corner pixel (0,0) it is about -4.3, which
            // gives clear.
            float inside = radius - Mathf.Sqrt(qx * qx + qy * qy);
            if (inside <= 0f) return Color.clear;
            // Pixels within the outline thickness of the edge take the edge colour; the alpha ramp
            // over the outermost pixel smooths the outer border.
            Color c = inside <= outline ? edge : fill;
            return new Color(c.r, c.g, c.b, c.a * Mathf.Clamp01(inside));
        }
    }
}
