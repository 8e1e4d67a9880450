/*
 * Stores values under two keys by mapping each first key to its own inner dictionary; reading a
 * missing first key through this indexer adds an empty inner dictionary.
 */
using System.Collections.Generic;

public class MultiKeyDictionary<T1, T2, T3> : Dictionary<T1, Dictionary<T2, T3>>
{
    public new Dictionary<T2, T3> this[T1 key]
    {
        get
        {
            if (!this.ContainsKey(key))
            {
                Add(key, new Dictionary<T2, T3>());
            }
            Dictionary<T2,T3> valueDict;
            TryGetValue(key, out valueDict);
            return valueDict;
        }
    }

    public bool ContainsKey(T1 key1, T2 key2)
    {
        Dictionary<T2,T3> valueDict;
        TryGetValue(key1,out valueDict); 
        // TryGetValue leaves null when key1 is absent, so an unknown first key returns false.
        if (valueDict == null)
        {
            return false;
        }
        else
        {
            return valueDict.ContainsKey(key2);
        }
    }
}
