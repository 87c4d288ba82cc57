using UnityEngine;

/// <summary>
/// A Facebook friend of the player: name and id from Facebook, level, stars, score and
/// achievements from the game server, and the profile picture once it is loaded.
/// </summary>
public struct FacebookFriend {
	public string name;
	public string userid;
	public int level;
	public int stars;
	public int score;
	public int achievements;
	public Sprite picture;
	public bool pictureLoaded;
}
