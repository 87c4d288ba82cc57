/*
 * Shows a map level's earned stars, and lights one star together with its matching effect from
 * LevelMapManager.current.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelMapLevel : MonoBehaviour
{
	public int LevelNumber = 1;
	
	public GameObject[] Stars;
	
	public void ShowStars(int count)
	{
		for(int i=0; i < Stars.Length; i++)
		{
			if(i < count)
			{
				Stars[i].SetActive(true);
			}
			else
			{
				Stars[i].SetActive(false);
			}
		}
	}
	
	public void ShowStarUnlock(int starNumber)
	{
		// starNumber is 1-based, so only values 1 to 3 do anything.
		starNumber--;
		if(starNumber >= 0 && starNumber < 3)
		{
			Stars[starNumber].SetActive(true);
			LevelMapManager.current.LevelStarsEffects[starNumber].transform.position = Stars[starNumber].transform.position;
			LevelMapManager.current.LevelStarsEffects[starNumber].SetActive(true);
		}
	}
}
