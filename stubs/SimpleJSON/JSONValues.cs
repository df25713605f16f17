/*
 * Stands in for the SimpleJSON library's value nodes (third-party code, not in the source):
 * strings, numbers, booleans, JSON null, and the node given for a key or index that is missing.
 */
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    public class JSONString : JSONNode
    {
        private readonly string str_value;

        public JSONString(string aValue)
        {
            str_value = aValue ?? "";
        }

        public override JSONNodeType Tag
        {
            get { return JSONNodeType.String; }
        }

        public override string Value
        {
            get { return str_value; }
        }

        public override string ToString()
        {
            return Quote(str_value);
        }

        /// <summary>Writes text as a JSON string literal, in double quotes.</summary>
        internal static string Quote(string text)
        {
            StringBuilder builder = new StringBuilder("\"");
            foreach (char c in text)
            {
                switch (c)
                {
                    case '"': builder.Append("\\\""); break;
                    case '\\': builder.Append("\\\\"); break;
                    case '\n': builder.Append("\\n"); break;
                    case '\r': builder.Append("\\r"); break;
                    case '\t': builder.Append("\\t"); break;
                    case '\b': builder.Append("\\b"); break;
                    case '\f': builder.Append("\\f"); break;
                    default:
                        if (c < ' ')
                        {
                            builder.Append("\\u").Append(((int)c).ToString("X4"));
                        }
                        else
                        {
                            builder.Append(c);
                        }
                        break;
                }
            }
            builder.Append('"');
            return builder.ToString();
        }
    }

    public class JSONNumber : JSONNode
    {
        private readonly double d_value;

        public JSONNumber(double aValue)
        {
            d_value = aValue;
        }

        public override JSONNodeType Tag
        {
            get { return JSONNodeType.Number; }
        }

        public override string Value
        {
            get { return d_value.ToString(CultureInfo.InvariantCulture); }
        }

        public override string ToString()
        {
            return Value;
        }
    }

    public class JSONBool : JSONNode
    {
        private readonly bool b_value;

        public JSONBool(bool aValue)
        {
            b_value = aValue;
        }

        public override JSONNodeType Tag
        {
            get { return JSONNodeType.Boolean; }
        }

        public override string Value
        {
            get { return b_value ? "true" : "false"; }
        }

        public override string ToString()
        {
            return Value;
        }
    }

    /// <summary>A JSON null value; compares equal to null.</summary>
    public class JSONNull : JSONNode
    {
        public override JSONNodeType Tag
        {
            get { return JSONNodeType.NullValue; }
        }

        public override string ToString()
        {
            return "null";
        }
    }

    /// <summary>
    /// Given for a key or index that is not there; compares equal to null, reads as "",
    /// and indexing it again gives another missing node.
    /// </summary>
    internal class JSONMissing : JSONNode
    {
        public override JSONNodeType Tag
        {
            get { return JSONNodeType.None; }
        }

        public override string ToString()
        {
            return "";
        }
    }
}
