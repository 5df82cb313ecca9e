// Stands in for SimpleJSON (the members LoadWork reads), over System.Text.Json.
using System.Globalization;
using System.Text.Json;

namespace SimpleJSON
{
    public class JSONNode
    {
        internal readonly JsonElement? element;
        internal JSONNode(JsonElement? element) { this.element = element; }

        public JSONNode this[string key] =>
            Wrap(element?.ValueKind == JsonValueKind.Object && element.Value.TryGetProperty(key, out JsonElement e) ? e : (JsonElement?)null);
        public JSONNode this[int i] =>
            Wrap(element?.ValueKind == JsonValueKind.Array && i >= 0 && i < element.Value.GetArrayLength() ? element.Value[i] : (JsonElement?)null);
        public int Count => element?.ValueKind == JsonValueKind.Array ? element.Value.GetArrayLength()
            : element?.ValueKind == JsonValueKind.Object ? System.Linq.Enumerable.Count(element.Value.EnumerateObject()) : 0;
        public string Value
        {
            get
            {
                switch (element?.ValueKind)
                {
                    case JsonValueKind.String: return element.Value.GetString();
                    case JsonValueKind.Number: case JsonValueKind.True: case JsonValueKind.False: return element.Value.GetRawText();
                    default: return null;
                }
            }
        }
        public JSONArray AsArray => element?.ValueKind == JsonValueKind.Array ? new JSONArray(element) : null;
        public float AsFloat => float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : 0f;
        public int AsInt => (int)AsFloat;
        /// <summary>
        /// Only the text true or True gives true in this stub, unlike SimpleJSON, where
        /// bool.TryParse decides and any other non-empty value counts as true, so a string node
        /// holding yes reads false here but true there.
        /// </summary>
        public bool AsBool => Value == "true" || Value == "True";
        public static explicit operator string(JSONNode n) => n?.Value;
        public override string ToString() => element?.GetRawText() ?? "";

        static JSONNode Wrap(JsonElement? e) => e?.ValueKind == JsonValueKind.Array ? new JSONArray(e) : new JSONNode(e);
        internal static JSONNode Parse(string text)
        {
            try { return Wrap(JsonDocument.Parse(text).RootElement); }
            catch (JsonException) { return new JSONNode(null); }
        }
    }

    public class JSONArray : JSONNode
    {
        internal JSONArray(JsonElement? element) : base(element) { }
    }

    public static class JSON
    {
        public static JSONNode Parse(string text) => JSONNode.Parse(text ?? "");
    }
}
