using System;
using System.Collections.Generic;

/// <summary>
/// Data list keyed by each entry's ID; entries whose ID equals the invalid ID are left out.
/// </summary>
[Serializable]
public class ST_IdentifiableMap<T_KEY, T_VALUE> : Dictionary<T_KEY, T_VALUE> where T_VALUE : ST_IIdentifiable<T_KEY> {
    public ST_IdentifiableMap(T_VALUE[] iList, T_KEY iInvalidID) {
        foreach (T_VALUE aValue in iList) {
            if (!EqualityComparer<T_KEY>.Default.Equals(aValue.GetID(), iInvalidID)) {
                Add(aValue.GetID(), aValue);
            }
        }
    }
}
