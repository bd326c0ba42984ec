// Stand-in for the SimpleJSON library, written from its callers; hands the parsing on to System.Text.Json.
using System.Collections;
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace SimpleJSON
{
    /// <summary>
    /// Parse wraps a cloned System.Text.Json element in a JSONNode; indexing, Value, ToString and
    /// enumeration all read that element.
    /// </summary>
    public static class JSON
    {
        public static JSONNode Parse(string text)
        {
            // Malformed text makes JsonDocument.Parse throw JsonException, whereas SimpleJSON's
            // own parser is lenient and accepts much text that is not strict JSON.
            using (JsonDocument document = JsonDocument.Parse(text))
            {
                return new JSONNode(document.RootElement.Clone());
            }
        }
    }

    public class JSONNode : IEnumerable<KeyValuePair<string, JSONNode>>
    {
        // default(JsonElement) (kind Undefined) stands for a missing node.
        private readonly JsonElement element;

        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        internal JSONNode(JsonElement element)
        {
            this.element = element;
        }

        public JSONNode this[string key]
        {
            get
            {
                JsonElement child;
                if (element.ValueKind == JsonValueKind.Object && element.TryGetProperty(key, out child))
                {
                    return new JSONNode(child);
                }
                return new JSONNode(default(JsonElement));
            }
        }

        public string Value
        {
            get
            {
                switch (element.ValueKind)
                {
                    case JsonValueKind.String: return element.GetString();
                    case JsonValueKind.Number: return element.GetRawText();
                    case JsonValueKind.True: return "true";
                    case JsonValueKind.False: return "false";
                    default: return "";
                }
            }
        }

        // Compact JSON text; a missing node gives "null".
        public override string ToString()
        {
            if (element.ValueKind == JsonValueKind.Undefined)
            {
                return "null";
            }
            return JsonSerializer.Serialize(element, Options);
        }

        public IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator()
        {
            if (element.ValueKind == JsonValueKind.Object)
            {
                foreach (JsonProperty property in element.EnumerateObject())
                {
                    yield return new KeyValuePair<string, JSONNode>(property.Name, new JSONNode(property.Value));
                }
            }
            else if (element.ValueKind == JsonValueKind.Array)
            {
                int index = 0;
                foreach (JsonElement item in element.EnumerateArray())
                {
                    yield return new KeyValuePair<string, JSONNode>((index++).ToString(), new JSONNode(item));
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
