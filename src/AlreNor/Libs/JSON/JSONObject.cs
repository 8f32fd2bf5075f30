using System.Text.Json.Nodes;

namespace AlreNor.Libs.JSON
{
    public class JSONObject : JSONNode
    {
        public JSONObject() : base(new JsonObject())
        {
        }

        internal JSONObject(JsonObject node) : base(node)
        {
        }

        // Sets the key, replacing its value; a node already in another tree is copied.
        public JSONObject Add(string key, JSONNode value)
        {
            var node = value?.Node;
            ((JsonObject)Node)[key] = node?.Parent == null ? node : node.DeepClone();
            return this;
        }
    }
}
