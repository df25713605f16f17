/*
 * Stands in for the SimpleJSON library's JSONObject (third-party code, not in the source).
 * Keys keep the order in which they appear in the JSON text.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
    /// <summary>
    /// Entries are kept in a list and filled only by the parser's Set; unlike SimpleJSON, which
    /// lets callers add or replace entries through Add or the key indexer, this stub offers
    /// neither, so callers can only read the tree.
    /// </summary>
    public class JSONObject : JSONNode, IEnumerable<KeyValuePair<string, JSONNode>>
    {
        private readonly List<KeyValuePair<string, JSONNode>> list_entries = new List<KeyValuePair<string, JSONNode>>();

        public override JSONNodeType Tag
        {
            get { return JSONNodeType.Object; }
        }

        public override int Count
        {
            get { return list_entries.Count; }
        }

        public override JSONNode this[string aKey]
        {
            get
            {
                int index = IndexOf(aKey);
                return index < 0 ? new JSONMissing() : list_entries[index].Value;
            }
        }

        /// <summary>Used by the parser; a repeated key replaces the earlier value.</summary>
        internal void Set(string aKey, JSONNode aValue)
        {
            KeyValuePair<string, JSONNode> entry = new KeyValuePair<string, JSONNode>(aKey, aValue);
            int index = IndexOf(aKey);
            if (index < 0)
            {
                list_entries.Add(entry);
            }
            else
            {
                list_entries[index] = entry;
            }
        }

        private int IndexOf(string aKey)
        {
            for (int i = 0; i < list_entries.Count; i++)
            {
                if (list_entries[i].Key == aKey)
                {
                    return i;
                }
            }
            return -1;
        }

        public IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator()
        {
            return list_entries.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder("{");
            for (int i = 0; i < list_entries.Count; i++)
            {
                if (i > 0)
                {
                    builder.Append(',');
                }
                builder.Append(JSONString.Quote(list_entries[i].Key));
                builder.Append(':');
                builder.Append(list_entries[i].Value.ToString());
            }
            builder.Append('}');
            return builder.ToString();
        }
    }
}
