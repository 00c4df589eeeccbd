/*
 * jsonEncode fills one StringBuilder through the recursive Encode, which picks a format by testing
 * the value's type in a fixed order; every text piece goes through EncodeString for quoting and
 * escaping. The order matters: string is tested before IEnumerable because a string enumerates its
 * chars, and IDictionary before IEnumerable because dictionaries are enumerable too.
 */
using System.Collections;
using System.Globalization;
using System.Text;

/// <summary>
/// Writes dictionaries, lists, strings, numbers, booleans and null as JSON text.
/// </summary>
public static class SDDJSon
{
    public static string jsonEncode(object value)
    {
        StringBuilder json = new StringBuilder();
        Encode(value, json);
        return json.ToString();
    }

    private static void Encode(object value, StringBuilder json)
    {
        // Null at any depth, including dictionary values and list items, is written as null.
        if (value == null)
        {
            json.Append("null");
        }
        else if (value is string)
        {
            EncodeString((string)value, json);
        }
        else if (value is bool)
        {
            json.Append((bool)value ? "true" : "false");
        }
        else if (value is IDictionary)
        {
            IDictionary dictionary = (IDictionary)value;
            json.Append('{');
            // The first flag puts a comma between entries but not before the first.
            bool first = true;
            foreach (DictionaryEntry entry in dictionary)
            {
                if (!first)
                {
                    json.Append(',');
                }
                first = false;
                // Keys are turned into text, so a key of 5 is written as "5".
                EncodeString(entry.Key.ToString(), json);
                json.Append(':');
                Encode(entry.Value, json);
            }
            json.Append('}');
        }
        else if (value is IEnumerable)
        {
            json.Append('[');
            bool first = true;
            foreach (object item in (IEnumerable)value)
            {
                if (!first)
                {
                    json.Append(',');
                }
                first = false;
                Encode(item, json);
            }
            json.Append(']');
        }
        else if (value is char)
        {
            // A single char becomes a one-character string; this test comes before IConvertible,
            // which char also implements.
            EncodeString(value.ToString(), json);
        }
        else if (value is System.IConvertible)
        {
            // The invariant culture keeps a dot as the decimal separator on any device locale, so
            // 1.5 is written 1.5, not 1,5.
            json.Append(((System.IConvertible)value).ToString(CultureInfo.InvariantCulture));
        }
        else
        {
            // Any other object is written as its ToString text inside quotes.
            EncodeString(value.ToString(), json);
        }
    }

    private static void EncodeString(string text, StringBuilder json)
    {
        json.Append('"');
        foreach (char c in text)
        {
            switch (c)
            {
            case '"': json.Append("\\\""); break;
            case '\\': json.Append("\\\\"); break;
            case '\n': json.Append("\\n"); break;
            case '\r': json.Append("\\r"); break;
            case '\t': json.Append("\\t"); break;
            default:
                if (c < ' ')
                {
                    json.Append("\\u").Append(((int)c).ToString("x4"));
                }
                else
                {
                    json.Append(c);
                }
                break;
            }
        }
        json.Append('"');
    }
}
