/// <summary>
/// Identifiers for items, with NONE as the default no-item value.
/// </summary>
public enum ItemID
{
    NONE
,    SUBTRUCT_COLOR
,    STARTING_BOMB
,    STARTING_BLACK_HOLE
,	VANISH_METEOR
}
