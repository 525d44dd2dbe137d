/*
 * Plain data for one friend: server user ID, name, Facebook ID and stage ID.
 */
using UnityEngine;
using System;
using PlatformDependant;

[System.Serializable]
public class SocialUser {
public int UserID;
public string Name;
public string FacebookID;
public int StageID;
public SocialUser() {
}
}
