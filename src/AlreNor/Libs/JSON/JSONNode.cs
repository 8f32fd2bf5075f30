using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace AlreNor.Libs.JSON
{
    // A view on a System.Text.Json node; views of one tree share its nodes.
    public class JSONNode
    {
        internal readonly JsonNode Node;

        internal JSONNode(JsonNode node)
        {
            Node = node;
        }

        public static JSONNode Parse(string json) => Wrap(JsonNode.Parse(json));

        internal static JSONNode Wrap(JsonNode node) =>
            node is JsonObject obj ? new JSONObject(obj) : node is null ? null : new JSONNode(node);

        // Null when this is not an object or has no such key.
        public JSONNode this[string key] =>
            Node is JsonObject obj && obj.TryGetPropertyValue(key, out var value) ? Wrap(value) : null;

        public List<string> Keys => Node is JsonObject obj ? obj.Select(p => p.Key).ToList() : new List<string>();

        // The items of an array; empty for anything else.
        public List<JSONNode> Children => Node is JsonArray array ? array.Select(Wrap).ToList() : new List<JSONNode>();

        public JSONObject AsObject => this as JSONObject;

        public override string ToString() => Node.ToJsonString();

        public override bool Equals(object obj) => obj is JSONNode other && JsonNode.DeepEquals(Node, other.Node);

        public override int GetHashCode() => ToString().GetHashCode();

        // Without these, `node == null` would pick string equality through the implicit conversion.
        public static bool operator ==(JSONNode a, object b) => a is null ? b is null : a.Equals(b);

        public static bool operator !=(JSONNode a, object b) => !(a == b);

        public static implicit operator JSONNode(int value) => new JSONNode(JsonValue.Create(value));

        public static implicit operator JSONNode(bool value) => new JSONNode(JsonValue.Create(value));

        public static implicit operator JSONNode(string value) => value is null ? null : new JSONNode(JsonValue.Create(value));

        public static implicit operator int(JSONNode node)
        {
            if (node?.Node is JsonValue value && value.TryGetValue(out int i))
                return i;
            return int.TryParse(node?.Node?.ToString(), out i) ? i : 0;
        }

        public static implicit operator bool(JSONNode node) =>
            node?.Node is JsonValue value && value.TryGetValue(out bool b) && b;

        // A string value unquoted; anything else as JSON text.
        public static implicit operator string(JSONNode node) => node?.Node?.ToString();
    }
}
