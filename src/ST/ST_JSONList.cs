/*
 * Reads elements of a parsed JSON list by index, casting each to the type its getter asks for.
 */
using System.Collections.Generic;

/// <summary>
/// A parsed JSON array.
/// </summary>
public class ST_JSONList {
    private List<object> mValues;

    public ST_JSONList(List<object> iValues) {
        // A null list reads as empty.
        mValues = iValues ?? new List<object>();
    }

    public int GetCount() {
        return mValues.Count;
    }

    public ST_JSONMap GetMap(int iIndex) {
        return new ST_JSONMap((Dictionary<string, object>)mValues[iIndex]);
    }

    public string GetString(int iIndex) {
        return (string)mValues[iIndex];
    }
}
