using System;

/// <summary>
/// One text in each language, as the server sends it (ServerAPIs.ListItems, ListPresents). A
/// language the server left out stays null.
/// </summary>
[Serializable]
public class ST_LocalizeString {
    public string English;
    public string Japanese;
    public string Korean;
}
