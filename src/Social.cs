/*
 * Lists social platform and request kinds; each enum defaults to its first member.
 */
using UnityEngine;

public enum SocialPlatform{
	FACEBOOK,
}


public enum RequestKind{
	UNKNOWN,
	ENERGY_REQUEST,//ボタンで要求
	ENERGY_PRESENT,//ボタンで贈る
	FRIEND_INVITE,//招待してインストールorハート送る
	
}
