// Stands in for ExitGames.Client.Photon.Hashtable (Photon3Unity3D): a Dictionary whose indexer gives null for a missing key.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
        public Hashtable()
        {
        }

        public Hashtable(int capacity) : base(capacity)
        {
        }

        public new object this[object key]
        {
            get
            {
                object value;
                TryGetValue(key, out value);
                return value;
            }
            set
            {
                base[key] = value;
            }
        }

        public override string ToString()
        {
            return SupportClass.DictionaryToString(this);
        }

        // Copies the entries with string keys from source (Photon's MergeStringKeys extension).
        internal void MergeStringKeys(Hashtable source)
        {
            if (source == null) return;
            foreach (KeyValuePair<object, object> kv in source)
            {
                if (kv.Key is string) base[kv.Key] = kv.Value;
            }
        }

        internal void StripKeysWithNullValues()
        {
            List<object> nullKeys = new List<object>();
            foreach (KeyValuePair<object, object> kv in this)
            {
                if (kv.Value == null) nullKeys.Add(kv.Key);
            }
            foreach (object key in nullKeys) Remove(key);
        }
    }
}
