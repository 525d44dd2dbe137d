/*
 * Kinds of meteor; NORMAL is zero and the rest follow in order.
 */
using UnityEngine;

public enum MeteorType
{
	NORMAL		= 0
,	HARD
,	BOMB
,	BLACK_HOLE
,	DIAMOND
,	UFO_REQUEST
}
