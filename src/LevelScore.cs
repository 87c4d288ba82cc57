/*
 * Serializable record of one level's score and star count.
 */
using UnityEngine;

[System.Serializable]
public class LevelScore {
	public int Level;
	public int Score;
	public int Stars;
}
