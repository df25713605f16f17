/*
 * Stands in for the SimpleJSON library's JSONNode base class (third-party code, not in the
 * source). Only the members the project's files use are here.
 *
 * As callers expect from SimpleJSON, asking for a key or index that is not there gives a node
 * that compares equal to null (so input["a"]["b"] != null is safe to write), and a JSON null
 * value compares equal to null as well. Both read as "" when turned into a string.
 */
using System.Globalization;

namespace SimpleJSON
{
    public abstract class JSONNode
    {
        public abstract JSONNodeType Tag { get; }

        /// <summary>Text of a string node, or the text form of a number or boolean.</summary>
        public virtual string Value
        {
            get { return ""; }
        }

        public virtual int Count
        {
            get { return 0; }
        }

        public virtual JSONNode this[string aKey]
        {
            get { return new JSONMissing(); }
        }

        public virtual JSONNode this[int aIndex]
        {
            get { return new JSONMissing(); }
        }

        /// <summary>This node as an object, or null if it is not one.</summary>
        public JSONObject AsObject
        {
            get { return this as JSONObject; }
        }

        /// <summary>This node as an array, or null if it is not one.</summary>
        public JSONArray AsArray
        {
            get { return this as JSONArray; }
        }

        /// <summary>The node written as compact JSON text; a string comes back in quotes.</summary>
        public abstract override string ToString();

        private bool IsNullLike
        {
            get { return Tag == JSONNodeType.None || Tag == JSONNodeType.NullValue; }
        }

        public static bool operator ==(JSONNode a, object b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }
            bool aNull = ReferenceEquals(a, null) || a.IsNullLike;
            bool bNull = b == null || (b is JSONNode node && node.IsNullLike);
            if (aNull && bNull)
            {
                return true;
            }
            return false;
        }

        public static bool operator !=(JSONNode a, object b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return this == obj;
        }

        public override int GetHashCode()
        {
            return IsNullLike ? 0 : base.GetHashCode();
        }

        public static implicit operator string(JSONNode d)
        {
            return ReferenceEquals(d, null) ? null : d.Value;
        }

        public static implicit operator int(JSONNode d)
        {
            int result;
            if (ReferenceEquals(d, null) || !int.TryParse(d.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
            {
                double number;
                if (!ReferenceEquals(d, null) && double.TryParse(d.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                {
                    return (int)number;
                }
                return 0;
            }
            return result;
        }

        public static implicit operator float(JSONNode d)
        {
            float result;
            if (ReferenceEquals(d, null) || !float.TryParse(d.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
            {
                return 0f;
            }
            return result;
        }

        public static implicit operator bool(JSONNode d)
        {
            bool result;
            if (ReferenceEquals(d, null) || !bool.TryParse(d.Value, out result))
            {
                return false;
            }
            return result;
        }

        public static implicit operator JSONNode(string s)
        {
            return s == null ? (JSONNode)new JSONNull() : new JSONString(s);
        }

        public static implicit operator JSONNode(int n)
        {
            return new JSONNumber(n);
        }

        public static implicit operator JSONNode(float n)
        {
            return new JSONNumber(n);
        }

        public static implicit operator JSONNode(bool b)
        {
            return new JSONBool(b);
        }
    }
}
