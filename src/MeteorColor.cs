/// <summary>
/// Meteor colours 0 to 4; NONE (-1) means no colour and MAX counts the colours.
/// </summary>
public enum MeteorColor
{
	NONE	= -1
,	RED		= 0
,	BLUE	= 1
,	GREEN	= 2
,	YELLOW	= 3
,	PURPLE	= 4
,	MAX		= 5
}
