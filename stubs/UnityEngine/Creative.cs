// Stand-in for the Unity parts the builders and creative tools use: sprite atlases, masks, grid
// layout, gradients, 32-bit colours, polygon colliders, particle renderers and the multiline
// attribute. Plain: they keep their values and draw nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public class MultilineAttribute : Attribute { }

    public struct Color32
    {
        public byte r, g, b, a;
        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
        public static implicit operator Color32(Color c) => new Color32(To(c.r), To(c.g), To(c.b), To(c.a));
        static byte To(float v) => (byte)Math.Round(Mathf.Clamp01(v) * 255f);
    }

    public struct GradientColorKey { public Color color; public float time; public GradientColorKey(Color col, float time) { color = col; this.time = time; } }
    public struct GradientAlphaKey { public float alpha, time; public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; } }
    /// <summary>Blends between its keys, as Unity's does.</summary>
    [System.Serializable]
    public class Gradient
    {
        public GradientColorKey[] colorKeys = new GradientColorKey[0];
        public GradientAlphaKey[] alphaKeys = new GradientAlphaKey[0];
        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys) { this.colorKeys = colorKeys; this.alphaKeys = alphaKeys; }
        public Color Evaluate(float t)
        {
            Color c = Blend(colorKeys.Select(k => (k.time, k.color)).ToArray(), t, Color.white);
            Color a = Blend(alphaKeys.Select(k => (k.time, new Color(k.alpha, k.alpha, k.alpha, k.alpha))).ToArray(), t, Color.white);
            return new Color(c.r, c.g, c.b, a.a);
        }
        static Color Blend((float time, Color c)[] keys, float t, Color none)
        {
            if (keys.Length == 0) return none;
            var sorted = keys.OrderBy(k => k.time).ToArray();
            if (t <= sorted[0].time) return sorted[0].c;
            for (int i = 1; i < sorted.Length; i++)
                if (t <= sorted[i].time) return Color.LerpUnclamped(sorted[i - 1].c, sorted[i].c, Mathf.Clamp01((t - sorted[i - 1].time) / Math.Max(1e-6f, sorted[i].time - sorted[i - 1].time)));
            return sorted[sorted.Length - 1].c;
        }
    }

    public class SpriteMask : Renderer { public Sprite sprite { get; set; } }
    public class ParticleSystemRenderer : Renderer { }
    public class PolygonCollider2D : Collider2D { }
}

namespace UnityEngine.U2D
{
    /// <summary>A named set of sprites (loaded from Resources as a ScriptableObject JSON asset or made by a test).</summary>
    public class SpriteAtlas : Object
    {
        public List<Sprite> sprites = new List<Sprite>();
        public int spriteCount => sprites.Count;
        /// <summary>
        /// Returns the stored sprite itself, matched by name or by name plus "(Clone)"; Unity's
        /// GetSprite and GetSprites return clones of the atlas sprites.
        /// </summary>
        public Sprite GetSprite(string name) => sprites.FirstOrDefault(s => s.name == name || s.name == name + "(Clone)");
        public int GetSprites(Sprite[] into)
        {
            int n = Math.Min(into.Length, sprites.Count);
            for (int i = 0; i < n; i++) into[i] = sprites[i];
            return n;
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.EventSystems;
    [RequireComponent(typeof(RectTransform))]
    public class Mask : UIBehaviour { public RectTransform rectTransform => transform as RectTransform; }
    [RequireComponent(typeof(RectTransform))]
    public class GridLayoutGroup : UIBehaviour { public Vector2 cellSize; }
}
