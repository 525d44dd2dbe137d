using System.Collections.Generic;
using System.Text.Json;

/// <summary>
/// A JSON object that can also be built and written: parse with the constructor or
/// SetParameters, add values, write with GetParameters. Text that is not a JSON object gives an
/// empty map, so Is() is false.
/// </summary>
public class ST_JSONParameters : ST_JSONMap {
    public ST_JSONParameters() {}

    public ST_JSONParameters(string iText) {
        SetParameters(iText);
    }

    public void SetParameters(string iText) {
        mValues = Parse(iText) ?? new Dictionary<string, object>();
    }

    public string GetParameters() {
        return JsonSerializer.Serialize(mValues);
    }

    public void Clear() {
        mValues.Clear();
    }

    public void AddInt(string iKey, int iValue) {
        mValues[iKey] = (long)iValue;
    }

    public void AddString(string iKey, string iValue) {
        mValues[iKey] = iValue;
    }
}
