/*
 * Stands in for the SimpleJSON library's JSONArray (third-party code, not in the source).
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
    /// <summary>
    /// A list of child nodes filled only by the parser; unlike SimpleJSON, which lets callers add
    /// items and assign by index, this stub offers neither.
    /// </summary>
    public class JSONArray : JSONNode, IEnumerable<JSONNode>
    {
        private readonly List<JSONNode> list_items = new List<JSONNode>();

        public override JSONNodeType Tag
        {
            get { return JSONNodeType.Array; }
        }

        public override int Count
        {
            get { return list_items.Count; }
        }

        public override JSONNode this[int aIndex]
        {
            get
            {
                if (aIndex < 0 || aIndex >= list_items.Count)
                {
                    return new JSONMissing();
                }
                return list_items[aIndex];
            }
        }

        /// <summary>Used by the parser.</summary>
        internal void Add(JSONNode aItem)
        {
            list_items.Add(aItem);
        }

        public IEnumerator<JSONNode> GetEnumerator()
        {
            return list_items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder("[");
            for (int i = 0; i < list_items.Count; i++)
            {
                if (i > 0)
                {
                    builder.Append(',');
                }
                builder.Append(list_items[i].ToString());
            }
            builder.Append(']');
            return builder.ToString();
        }
    }
}
