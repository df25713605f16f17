/*
 * Stands in for the SimpleJSON library's JSON class (third-party code, not in the source).
 * Parsing is handed on to System.Text.Json and the result is turned into SimpleJSON nodes.
 */
using System.Collections.Generic;
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        /// <summary>
        /// Parses JSON text into a node tree. Empty or blank text gives null; text that is not
        /// JSON throws System.Text.Json.JsonException.
        /// </summary>
        public static JSONNode Parse(string aJSON)
        {
            if (string.IsNullOrWhiteSpace(aJSON))
            {
                return null;
            }

            JsonDocumentOptions options = new JsonDocumentOptions();
            options.AllowTrailingCommas = true;
            options.CommentHandling = JsonCommentHandling.Skip;
            using (JsonDocument document = JsonDocument.Parse(aJSON, options))
            {
                return FromElement(document.RootElement);
            }
        }

        private static JSONNode FromElement(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    JSONObject obj = new JSONObject();
                    foreach (JsonProperty property in element.EnumerateObject())
                    {
                        obj.Set(property.Name, FromElement(property.Value));
                    }
                    return obj;
                case JsonValueKind.Array:
                    JSONArray array = new JSONArray();
                    foreach (JsonElement item in element.EnumerateArray())
                    {
                        array.Add(FromElement(item));
                    }
                    return array;
                case JsonValueKind.String:
                    return new JSONString(element.GetString());
                case JsonValueKind.Number:
                    return new JSONNumber(element.GetDouble());
                case JsonValueKind.True:
                    return new JSONBool(true);
                case JsonValueKind.False:
                    return new JSONBool(false);
                default:
                    return new JSONNull();
            }
        }
    }
}
