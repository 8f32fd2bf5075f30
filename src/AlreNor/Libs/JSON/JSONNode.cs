using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace AlreNor.Libs.JSON
{
    // A view on a System.Text.Json node; views of one tree share its nodes.
    public class JSONNode
    {
        internal JsonNode Node { get; }

        internal JSONNode(JsonNode node)
        {
            Node = node;
        }

        public static JSONNode Parse(string json) => Wrap(JsonNode.Parse(json));

        internal static JSONNode Wrap(JsonNode node)
        {
            if (node == null) return null;
            var obj = node as JsonObject;
            return obj != null ? new JSONObject(obj) : new JSONNode(node);
        }

        // Null when this is not an object or has no such key.
        public JSONNode this[string key]
        {
            get
            {
                var obj = Node as JsonObject;
                JsonNode value;
                return obj != null && obj.TryGetPropertyValue(key, out value) ? Wrap(value) : null;
            }
        }

        public List<string> Keys
        {
            get
            {
                var obj = Node as JsonObject;
                return obj != null ? obj.Select(p => p.Key).ToList() : new List<string>();
            }
        }

        // The items of an array; empty for anything else.
        public List<JSONNode> Children
        {
            get
            {
                var array = Node as JsonArray;
                return array != null ? array.Select(Wrap).ToList() : new List<JSONNode>();
            }
        }

        public JSONObject AsObject => this as JSONObject;

        public override string ToString() => Node.ToJsonString();

        public static implicit operator JSONNode(int value) => new JSONNode(JsonValue.Create(value));

        public static implicit operator JSONNode(bool value) => new JSONNode(JsonValue.Create(value));

        public static implicit operator JSONNode(string value) => value == null ? null : new JSONNode(JsonValue.Create(value));

        public static implicit operator int(JSONNode node)
        {
            var value = node?.Node as JsonValue;
            int number;
            if (value != null && value.TryGetValue(out number))
                return number;
            return int.TryParse(node?.Node?.ToString(), out number) ? number : 0;
        }

        public static implicit operator bool(JSONNode node)
        {
            var value = node?.Node as JsonValue;
            bool flag;
            return value != null && value.TryGetValue(out flag) && flag;
        }

        // A string value unquoted; anything else as JSON text.
        public static implicit operator string(JSONNode node) => node?.Node?.ToString();
    }
}
