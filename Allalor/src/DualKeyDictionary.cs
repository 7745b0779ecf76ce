using System.Collections.Generic;

/// <summary>
/// Two-level dictionary: the first key gives an inner dictionary of the second key to the value.
/// Reading a first key that is not there adds an empty inner dictionary for it, so
/// dict[a].ContainsKey(b) and dict[a][b] = v work without adding the first key beforehand.
/// </summary>
public class DualKeyDictionary<T1, T2, T3> : Dictionary<T1, Dictionary<T2, T3>>
{
    public new Dictionary<T2, T3> this[T1 aKey]
    {
        get
        {
            Dictionary<T2, T3> inner;
            if (!TryGetValue(aKey, out inner))
            {
                inner = new Dictionary<T2, T3>();
                Add(aKey, inner);
            }
            return inner;
        }
        set
        {
            base[aKey] = value;
        }
    }
}
