// Stand-in for Prime31's MiniJson: JSON objects as Hashtable, arrays as ArrayList, handed on to
// System.Text.Json.
using System.Collections;
using System.Text.Json;

namespace Prime31
{
    /// <summary>
    /// Objects become Hashtable, arrays ArrayList and every number a double. Text that
    /// System.Text.Json rejects gives null, while a null string throws ArgumentNullException.
    /// </summary>
    public static class MiniJson
    {
        public static object JsonDecode(string json)
        {
            try
            {
                using (JsonDocument document = JsonDocument.Parse(json))
                {
                    return Convert(document.RootElement);
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static object Convert(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    var table = new Hashtable();
                    foreach (JsonProperty property in element.EnumerateObject())
                    {
                        table[property.Name] = Convert(property.Value);
                    }
                    return table;
                case JsonValueKind.Array:
                    var list = new ArrayList();
                    foreach (JsonElement item in element.EnumerateArray())
                    {
                        list.Add(Convert(item));
                    }
                    return list;
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    return element.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }
    }
}
