// Stand-in for SimpleJSON (SimpleJSON): reads JSON text through System.Text.Json.
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            using (JsonDocument document = JsonDocument.Parse(aJSON))
            {
                return new JSONNode(document.RootElement.Clone());
            }
        }
    }

    // A node of the parsed text; a missing key gives an empty node (Value "").
    public class JSONNode
    {
        readonly JsonElement mElement;

        internal JSONNode(JsonElement element) { mElement = element; }

        public JSONNode this[string aKey]
        {
            get
            {
                JsonElement child;
                return mElement.ValueKind == JsonValueKind.Object && mElement.TryGetProperty(aKey, out child) ? new JSONNode(child) : new JSONNode(default(JsonElement));
            }
        }

        // A string's text, other values as JSON text, "" for a missing or null node.
        public string Value
        {
            get
            {
                switch (mElement.ValueKind)
                {
                    case JsonValueKind.String: return mElement.GetString();
                    case JsonValueKind.Undefined:
                    case JsonValueKind.Null: return string.Empty;
                    default: return mElement.GetRawText();
                }
            }
        }

        public JSONObject AsObject { get { return mElement.ValueKind == JsonValueKind.Object ? new JSONObject(mElement) : null; } }

        public override string ToString() { return mElement.ValueKind == JsonValueKind.Undefined ? string.Empty : mElement.GetRawText(); }
    }

    public class JSONObject : JSONNode
    {
        internal JSONObject(JsonElement element) : base(element) { }
    }
}
