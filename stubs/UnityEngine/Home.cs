// Stand-in for more of Unity's engine types that the home scene and its helpers use: property
// blocks, shader ids, editor attributes, the render volume and the timeline namespace. Nothing is
// drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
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

namespace UnityEngine.Profiling { internal static class Marker { } }

namespace UnityEngine.Rendering
{
    /// <summary>A post-processing volume: keeps its weight.</summary>
    public class Volume : Behaviour { public float weight { get; set; } = 1f; }
}

namespace UnityEngine.Playables { internal class NamespaceMarker { } }
