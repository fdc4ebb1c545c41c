// Stand-in for SimpleJSON, the JSON library that the game uses and that no registry serves: only the
// members that the game calls, handing the parsing on to System.Text.Json. A missing key or index gives
// a node that reads as null, an empty array, an empty object or false.
using System.Text.Json.Nodes;

namespace SimpleJSON {

    public static class JSON {
        public static JSONNode Parse(string aJSON) {
            return JSONNode.Parse(aJSON);
        }
    }

    public class JSONNode {
        private readonly JsonNode node;

        internal JSONNode(JsonNode node) {
            this.node = node;
        }

        /// <summary>
        /// Empty text gives an empty object.
        /// </summary>
        public static JSONNode Parse(string aJSON) {
            return Wrap(string.IsNullOrWhiteSpace(aJSON) ? new JsonObject() : JsonNode.Parse(aJSON));
        }

        private static JSONNode Wrap(JsonNode node) {
            if (node is JsonArray) {
                return new JSONArray(node);
            }
            return node is JsonObject ? new JSONObject(node) : new JSONNode(node);
        }

        public JSONNode this[string aKey] {
            get { return Wrap(this.node is JsonObject o && o.TryGetPropertyValue(aKey, out JsonNode value) ? value : null); }
        }

        public JSONNode this[int aIndex] {
            get { return Wrap(this.node is JsonArray a && 0 <= aIndex && aIndex < a.Count ? a[aIndex] : null); }
        }

        public int Count {
            get { return this.node is JsonArray a ? a.Count : this.node is JsonObject o ? o.Count : 0; }
        }

        public JSONArray AsArray {
            get { return this as JSONArray ?? new JSONArray(new JsonArray()); }
        }

        public JSONObject AsObject {
            get { return this as JSONObject ?? new JSONObject(new JsonObject()); }
        }

        public bool AsBool {
            get { return this.node is JsonValue v && v.TryGetValue(out bool b) && b; }
        }

        public static implicit operator string(JSONNode d) {
            if (d?.node is JsonValue v) {
                return v.TryGetValue(out string s) ? s : v.ToJsonString();
            }
            return d?.node?.ToJsonString();
        }

        public override string ToString() {
            return this;
        }
    }

    public class JSONArray : JSONNode {
        internal JSONArray(JsonNode node) : base(node) {
        }
    }

    public class JSONObject : JSONNode {
        internal JSONObject(JsonNode node) : base(node) {
        }
    }
}
