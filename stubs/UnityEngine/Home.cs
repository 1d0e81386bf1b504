// Stand-in for more of Unity's engine types that the home scene and its helpers use: colour gradients (evaluated for real), property blocks, editor attributes,
// platform enums, the render volume and the timeline namespace. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{

    public struct GradientColorKey { public Color color; public float time; public GradientColorKey(Color col, float time) { color = col; this.time = time; } }
    public struct GradientAlphaKey { public float alpha, time; public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; } }
    /// <summary>Colour and alpha keys blended linearly by time, as Unity's gradient in blend mode.</summary>
    [Serializable]
    public class Gradient
    {
        public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0), new GradientColorKey(Color.white, 1) };
        public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 1) };
        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys) { this.colorKeys = colorKeys; this.alphaKeys = alphaKeys; }
        static float Blend<T>(T[] keys, Func<T, float> time, Func<T, float> value, float t)
        {
            var k = keys.OrderBy(time).ToArray();
            if (t <= time(k[0])) return value(k[0]);
            for (int i = 1; i < k.Length; i++)
                if (t <= time(k[i])) return Mathf.Lerp(value(k[i - 1]), value(k[i]), (t - time(k[i - 1])) / Math.Max(1e-6f, time(k[i]) - time(k[i - 1])));
            return value(k[k.Length - 1]);
        }
        public Color Evaluate(float time) => new Color(
            Blend(colorKeys, c => c.time, c => c.color.r, time), Blend(colorKeys, c => c.time, c => c.color.g, time),
            Blend(colorKeys, c => c.time, c => c.color.b, time), Blend(alphaKeys, a => a.time, a => a.alpha, time));
    }

    /// <summary>Per-renderer shader values, kept by name.</summary>
    public class MaterialPropertyBlock
    {
        internal readonly Dictionary<int, object> values = new Dictionary<int, object>();
        public void SetColor(int nameID, Color value) => values[nameID] = value;
        public void SetFloat(int nameID, float value) => values[nameID] = value;
        public void SetInt(int nameID, int value) => values[nameID] = value;
    }
    /// <summary>Shader property names map to ids, one per name.</summary>
    public static class Shader
    {
        static readonly List<string> names = new List<string>();
        public static int PropertyToID(string name) { int i = names.IndexOf(name); if (i < 0) { names.Add(name); i = names.Count - 1; } return i; }
    }

    [AttributeUsage(AttributeTargets.Class)] public class SelectionBaseAttribute : Attribute { }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}

namespace UnityEngine.Rendering
{
    /// <summary>A post-processing volume: keeps its weight.</summary>
    public class Volume : Behaviour { public float weight { get; set; } = 1f; }
}

namespace UnityEngine.Playables { internal class NamespaceMarker { } }
