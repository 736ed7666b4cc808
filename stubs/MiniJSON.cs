// Stand-in for MiniJSON, on System.Text.Json: Deserialize gives Dictionary<string, object>, List<object>, string, long
// (whole numbers), double, bool or null, and null for text that is not JSON; Serialize writes dictionaries, lists,
// strings, numbers, bools and null (anything else as its ToString text).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace MiniJSON
{
    public static class Json
    {
        public static object Deserialize(string json)
        {
            if (json == null) return null;
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(json)) return Read(doc.RootElement);
            }
            catch (JsonException) { return null; }
        }

        static object Read(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    Dictionary<string, object> table = new Dictionary<string, object>();
                    foreach (JsonProperty p in e.EnumerateObject()) table[p.Name] = Read(p.Value);
                    return table;
                case JsonValueKind.Array:
                    List<object> array = new List<object>();
                    foreach (JsonElement item in e.EnumerateArray()) array.Add(Read(item));
                    return array;
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number:
                    string raw = e.GetRawText();
                    long whole;
                    // A number with an exponent but no '.', or a whole number too large for a
                    // long, comes back as a double in this stub. MiniJSON checks only for a '.',
                    // so it gives a long for both, and 0 when the text does not parse as one.
                    if (raw.IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && long.TryParse(raw, NumberStyles.Integer, CultureInfo.InvariantCulture, out whole)) return whole;
                    return double.Parse(raw, CultureInfo.InvariantCulture);
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }

        public static string Serialize(object obj)
        {
            StringBuilder builder = new StringBuilder();
            Write(builder, obj);
            return builder.ToString();
        }

        static void Write(StringBuilder b, object value)
        {
            if (value == null) b.Append("null");
            else if (value is string || value is char) WriteString(b, value.ToString());
            else if (value is bool) b.Append((bool)value ? "true" : "false");
            else if (value is IDictionary)
            {
                IDictionary table = (IDictionary)value;
                b.Append('{');
                bool first = true;
                foreach (object key in table.Keys)
                {
                    if (!first) b.Append(',');
                    WriteString(b, key.ToString());
                    b.Append(':');
                    Write(b, table[key]);
                    first = false;
                }
                b.Append('}');
            }
            else if (value is IList)
            {
                b.Append('[');
                bool first = true;
                foreach (object item in (IList)value)
                {
                    if (!first) b.Append(',');
                    Write(b, item);
                    first = false;
                }
                b.Append(']');
            }
            else if (value is float) b.Append(((float)value).ToString("R", CultureInfo.InvariantCulture));
            else if (value is double || value is decimal) b.Append(Convert.ToDouble(value).ToString("R", CultureInfo.InvariantCulture));
            else if (value is int || value is uint || value is long || value is ulong || value is short || value is ushort || value is byte || value is sbyte)
                b.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
            else WriteString(b, value.ToString());
        }

        static void WriteString(StringBuilder b, string s)
        {
            b.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': b.Append("\\\""); break;
                    case '\\': b.Append("\\\\"); break;
                    case '\b': b.Append("\\b"); break;
                    case '\f': b.Append("\\f"); break;
                    case '\n': b.Append("\\n"); break;
                    case '\r': b.Append("\\r"); break;
                    case '\t': b.Append("\\t"); break;
                    default:
                        if (c >= 32 && c <= 126) b.Append(c);
                        else b.Append("\\u").Append(((int)c).ToString("x4"));
                        break;
                }
            }
            b.Append('"');
        }
    }
}
