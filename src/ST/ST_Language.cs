/// <summary>
/// The languages of the string tables. The values are 0, 1, 2 in this order: Menu_Option cycles
/// them with (l + 1) % 3, and callers use (ST_Language)(-1) as "none".
/// </summary>
public enum ST_Language {
    English = 0,
    Japanese = 1,
    Korean = 2,
}
