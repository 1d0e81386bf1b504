// Stand-in for the SimpleJSON library's base node, of which the app holds only JSONArray: the members
// that JSONArray overrides and calls. A plain node holds no children.
using System.Collections.Generic;
using System.IO;

namespace SimpleJSON
{
    public enum JSONBinaryTag { Array = 1, Class = 2, Value = 3 }

    public class JSONNode
    {
        public virtual JSONNode this[int aIndex] { get => null; set { } }
        public virtual JSONNode this[string aKey] { get => null; set { } }
        public virtual int Count => 0;
        public virtual void Add(string aKey, JSONNode aItem) { }
        public virtual JSONNode Remove(int aIndex) => null;
        public virtual JSONNode Remove(JSONNode aNode) => aNode;
        public virtual IEnumerable<JSONNode> Childs { get { yield break; } }
        public virtual string ToString(string aPrefix) => ToString();
        public virtual void Serialize(BinaryWriter aWriter) { }
    }

    /// <summary>A node read past a container's end: it stands for a value not yet added to the container.</summary>
    public class JSONLazyCreator : JSONNode
    {
        readonly JSONNode node;
        public JSONLazyCreator(JSONNode aNode) { node = aNode; }
        public override string ToString() => "";
    }
}
