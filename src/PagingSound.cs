/*
 * Exposes the Paging sound effect, chosen in the inspector, to STEZ_IPagingSound as its integer
 * enum value.
 */
using UnityEngine;


public class PagingSound : MonoBehaviour, STEZ_IPagingSound
{
	public SE Paging;

	int STEZ_IPagingSound.GetPagingSE()
	{
		return (int)Paging;
	}
}
