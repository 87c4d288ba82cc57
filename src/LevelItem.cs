/*
 * Draws one level button on a level-select grid and starts that level when tapped. OnEnable calls
 * SetStars before SetLevelNumber, and that order matters: SetLevelNumber reads stars and skips the
 * digit sprites when the level is locked (negative stars). A tap plays a short pulse, then passes
 * number to the LevelSelection object's SelectLevel.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class LevelItem : MonoBehaviour
{
	// Map codes; a Secret cell (a web) is locked, yet a spider may walk onto it.
	public enum Item { Secret = 15 }

	public GameObject[] StarSprites;
	public GameObject LockedSprited;
	public int number = 1;
	public int stars;
	public SpriteRenderer[] digits;
	public Sprite[] AllNumbers;
	
	void OnEnable()
	{
		SetStars(stars);
		SetLevelNumber(number);
	}
		
	/// <summary>
	/// Runs as a coroutine. The item grows by 0.01 per axis for seven frames, then shrinks for
	/// seven, so its scale is back where it started before the level is selected. Locked items
	/// (stars below zero) ignore taps.
	/// </summary>
	IEnumerator OnMouseDown()
	{	
		if(stars >= 0)
		{
			for (int i = 0; i < 7; i++)
			{
				transform.localScale = new Vector3(transform.localScale.x + 0.01f, transform.localScale.y + 0.01f, transform.localScale.z);
				yield return null;
			}
			for (int i = 0; i < 7; i++)
			{
				transform.localScale = new Vector3(transform.localScale.x - 0.01f, transform.localScale.y - 0.01f, transform.localScale.z);
				yield return null;
			}
			
			GameObject.Find("LevelSelection").GetComponent<LevelSelection>().SelectLevel(this.number);
		}
	}
	
	/// <summary>
	/// A negative count locks the item: the lock sprite goes on and every star and digit is hidden.
	/// Otherwise only StarSprites[starCount] is shown, so 2 shows element 2 alone, and a count at
	/// or past the array length shows none. Only SetLevelNumber switches the digits back on.
	/// </summary>
	public void SetStars(int starCount)
	{
		stars = starCount;
		if(starCount < 0)
		{
			LockedSprited.SetActive(true);
			
			for(int i=0; i < StarSprites.Length; i++)
			{
				StarSprites[i].SetActive(false);
			}
			
			for(int i=0; i < digits.Length; i++)
			{
				digits[i].gameObject.SetActive(false);
			}
			
		}
		else
		{
			LockedSprited.SetActive(false);
			
			for(int i=0; i < StarSprites.Length; i++)
			{
				if(starCount == i)
				{
					StarSprites[i].SetActive(true);
				}
				else
				{
					StarSprites[i].SetActive(false);
				}
			}
			
		}
	}
	
	public int GetLevelNumber()
	{
		return number;
	}
	
	public void SetLevelNumber(int level)
	{
		number = level;
		
		// The grid has four columns 1.8 apart and five rows 1.7 apart for each page of 20. Level 7
		// gives column 2, row 1, so (0.9, 2.7). Level 21 wraps back to (-2.7, 4.4).
		float xPos = -2.7f + Mathf.FloorToInt((level-1)%4) * 1.8f;
		float yPos = 4.4f - Mathf.FloorToInt(((level-1)%20) / 4) * 1.7f;
		
		this.transform.localPosition = new Vector2(xPos, yPos);
		
		if(stars < 0)
		{
			return;
		}
		
		// One, two or three digit sprites are placed by hand so the number sits centred. A level
		// of 1000 or more leaves the digits unchanged.
		if(level < 10)
		{
			digits[0].gameObject.SetActive(false);
			digits[2].gameObject.SetActive(false);
			
			digits[1].gameObject.SetActive(true);
			digits[1].gameObject.transform.localPosition = new Vector2(0.5f, 0);
			digits[1].sprite = AllNumbers[level];
		}
		else if(level < 100)
		{
			digits[0].gameObject.SetActive(false);
			
			digits[1].gameObject.SetActive(true);
			digits[1].gameObject.transform.localPosition = new Vector2(0.2f, 0);
			digits[1].sprite = AllNumbers[Mathf.FloorToInt(level/10)];
				
			digits[2].gameObject.SetActive(true);
			digits[2].gameObject.transform.localPosition = new Vector2(0.7f, 0);
			digits[2].sprite = AllNumbers[Mathf.FloorToInt(level%10)];
		}
		else if(level < 1000)
		{
			int hundreds = Mathf.FloorToInt(level/100);
			
			digits[0].gameObject.SetActive(true);
			digits[0].gameObject.transform.localPosition = new Vector2(0.01f, 0);
			digits[0].sprite = AllNumbers[hundreds];
			
			level = level - (hundreds * 100);
			
			digits[1].gameObject.SetActive(true);
			digits[1].gameObject.transform.localPosition = new Vector2(0.48f, 0);
			digits[1].sprite = AllNumbers[Mathf.FloorToInt(level/10)];
			
			digits[2].gameObject.SetActive(true);
			digits[2].gameObject.transform.localPosition = new Vector2(0.95f, 0);
			digits[2].sprite = AllNumbers[Mathf.FloorToInt(level%10)];
		}
		
	}
	
}
