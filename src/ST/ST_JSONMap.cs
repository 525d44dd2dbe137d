/*
 * Turns JSON text into nested dictionaries, lists and plain values through Parse and ToValue, and
 * reads such a map by key. Get is the one lookup every getter goes through: a missing key, a JSON
 * null or a null map all give null, which each typed getter then casts or converts.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;

/// <summary>
/// A parsed JSON object. Values are strings, numbers (long or double), booleans, null, nested
/// maps (Dictionary) and lists (List). A typed getter casts, so a value of another type throws
/// InvalidCastException.
/// </summary>
public class ST_JSONMap {
    protected Dictionary<string, object> mValues;

    public ST_JSONMap() {
        mValues = new Dictionary<string, object>();
    }

    public ST_JSONMap(Dictionary<string, object> iValues) {
        // The dictionary is kept, not copied, so other wrappers and GetDirect share it; null reads
        // as empty.
        mValues = iValues;
    }

    public bool Is() {
        return mValues != null && mValues.Count > 0;
    }

    public bool Is(string iKey) {
        // A key holding JSON null counts as absent.
        return Get(iKey) != null;
    }

    public object Get(string iKey) {
        object aValue;
        return (mValues != null && mValues.TryGetValue(iKey, out aValue)) ? aValue : null;
    }

    public string GetString(string iKey) {
        return (string)Get(iKey);
    }

    public int GetInt(string iKey) {
        // A missing key gives 0, since Convert.ToInt32 turns null into 0.
        object aValue = Get(iKey);
        // Numbers sent as text are read as numbers too.
        return (aValue is string) ? int.Parse((string)aValue) : Convert.ToInt32(aValue);
    }

    public bool GetBool(string iKey) {
        // A missing key throws, since null cannot become bool.
        return (bool)Get(iKey);
    }

    public ST_JSONMap GetMap(string iKey) {
        // A missing key gives a map over null, whose Is() is false.
        return new ST_JSONMap((Dictionary<string, object>)Get(iKey));
    }

    public ST_JSONList GetList(string iKey) {
        return new ST_JSONList((List<object>)Get(iKey));
    }

    public Dictionary<string, object> GetDirect() {
        return mValues;
    }

    /// <summary>
    /// Parses JSON text; anything that is not an object gives null.
    /// </summary>
    protected static Dictionary<string, object> Parse(string iText) {
        if (string.IsNullOrEmpty(iText)) {
            return null;
        }
        try {
            using (JsonDocument aDocument = JsonDocument.Parse(iText)) {
                // The tree is copied into plain objects before the document is disposed; a root
                // that is not an object gives null.
                return ToValue(aDocument.RootElement) as Dictionary<string, object>;
            }
        } catch (JsonException) {
            // Malformed text gives null rather than throwing.
            return null;
        }
    }

    private static object ToValue(JsonElement iElement) {
        switch (iElement.ValueKind) {
        case JsonValueKind.Object:
            Dictionary<string, object> aMap = new Dictionary<string, object>();
            foreach (JsonProperty aProperty in iElement.EnumerateObject()) {
                aMap[aProperty.Name] = ToValue(aProperty.Value);
            }
            return aMap;
        case JsonValueKind.Array:
            List<object> aList = new List<object>();
            foreach (JsonElement aItem in iElement.EnumerateArray()) {
                aList.Add(ToValue(aItem));
            }
            return aList;
        case JsonValueKind.String:
            return iElement.GetString();
        case JsonValueKind.Number:
            long aLong;
            // A whole number that fits in a long stays long; 1.5 or 1e30 becomes double.
            return iElement.TryGetInt64(out aLong) ? (object)aLong : iElement.GetDouble();
        case JsonValueKind.True:
            return true;
        case JsonValueKind.False:
            return false;
        default:
            return null;
        }
    }
}
