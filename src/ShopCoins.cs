/*
 * Shows a coin total with up to six digit sprites and animates the shown value toward the real
 * total. AddCoins raises the total only, and Update counts the shown value up each frame; SetCoins
 * and DeductCoins redraw at once. ShowCoins picks how many digit slots to show, positions them to
 * centre the number, and fills each with a sprite chosen by GetDigit.
 */
using UnityEngine;

public class ShopCoins : MonoBehaviour {
	
	/// <summary>
	/// Six slots, left to right; ShowCoins indexes 0 through 5, so the array needs at least six
	/// entries.
	/// </summary>
	public SpriteRenderer[] digits;
	/// <summary>
	/// Sprites for the digits 0 to 9, indexed by the digit value.
	/// </summary>
	public Sprite[] numbers;
	
	private int coins;
	/// <summary>
	/// Value currently drawn; trails coins while counting up.
	/// </summary>
	private int displayCoins;
		
	void OnEnable(){
	}
	
	void Update(){
		
		if(displayCoins<coins){
			// Step grows with the gap: from 0 to 100 the first frame adds 1+5, reaching 6, and the
			// next adds 1+4, reaching 11; gaps under 20 advance by 1 per frame.
			int catchup = Mathf.FloorToInt((coins-displayCoins)/20f);
			displayCoins += 1+catchup;
			if(displayCoins>coins){
				displayCoins = coins;
			}
			ShowCoins(displayCoins);
		}
		// A total lowered without redrawing, such as by a negative AddCoins, snaps the shown value
		// down here without calling ShowCoins.
		if(displayCoins>coins){
			displayCoins = coins;
		}
	}
		
	public void AddCoins(int addition){
		// Only the target changes; Update animates the display toward it.
		coins += addition;
	}
	
	public int GetCoins(){
		return coins;
	}
	
	public void DeductCoins(int deduction){
		// Redraws the new total at once; the next Update then snaps displayCoins down to match.
		coins -= deduction;
		ShowCoins(coins);
	}
	
	public void SetCoins(int newCoins){
		displayCoins=coins=newCoins;
		ShowCoins(coins);
	}
		
	private void ShowCoins(int newCoins){
		// Negative values show as 0 and anything above six digits shows as 999999.
		newCoins = Mathf.Clamp(newCoins,0,999999);
		// Each branch enables only as many slots as there are digits and sets their x offsets so
		// the number sits roughly centred; the ones digit uses slot 3 for up to three digits, slot
		// 4 for four or five, and slot 5 for six.
		if(newCoins<10){
			digits[0].GetComponent<Renderer>().enabled = false;
			digits[1].GetComponent<Renderer>().enabled = false;
			digits[2].GetComponent<Renderer>().enabled = false;
			digits[3].GetComponent<Renderer>().enabled = true;
			digits[4].GetComponent<Renderer>().enabled = false;
			digits[5].GetComponent<Renderer>().enabled = false;
			
			digits[3].transform.localPosition = new Vector2(0,0);			
			
			digits[3].sprite = numbers[GetDigit(newCoins,1)];
		} else if(newCoins<100){
			digits[0].GetComponent<Renderer>().enabled = false;
			digits[1].GetComponent<Renderer>().enabled = false;
			digits[2].GetComponent<Renderer>().enabled = true;
			digits[3].GetComponent<Renderer>().enabled = true;
			digits[4].GetComponent<Renderer>().enabled = false;
			digits[5].GetComponent<Renderer>().enabled = false;
			
			digits[2].transform.localPosition = new Vector2(-0.09f,0);			
			digits[3].transform.localPosition = new Vector2(0.1f,0);			
			
			digits[2].sprite = numbers[GetDigit(newCoins,2)];
			digits[3].sprite = numbers[GetDigit(newCoins,1)];
		} else if (newCoins < 1000){
			digits[0].GetComponent<Renderer>().enabled = false;
			digits[1].GetComponent<Renderer>().enabled = true;
			digits[2].GetComponent<Renderer>().enabled = true;
			digits[3].GetComponent<Renderer>().enabled = true;
			digits[4].GetComponent<Renderer>().enabled = false;
			digits[5].GetComponent<Renderer>().enabled = false;
			
			digits[1].transform.localPosition = new Vector2(-0.19f,0);			
			digits[2].transform.localPosition = new Vector2(0,0);			
			digits[3].transform.localPosition = new Vector2(0.19f,0);			
			
			digits[1].sprite = numbers[GetDigit(newCoins,3)];
			digits[2].sprite = numbers[GetDigit(newCoins,2)];
			digits[3].sprite = numbers[GetDigit(newCoins,1)];
		} else if (newCoins < 10000){
			digits[0].GetComponent<Renderer>().enabled = false;
			digits[1].GetComponent<Renderer>().enabled = true;
			digits[2].GetComponent<Renderer>().enabled = true;
			digits[3].GetComponent<Renderer>().enabled = true;
			digits[4].GetComponent<Renderer>().enabled = true;
			digits[5].GetComponent<Renderer>().enabled = false;
			
			digits[1].transform.localPosition = new Vector2(-0.28f,0);			
			digits[2].transform.localPosition = new Vector2(-0.09f,0);			
			digits[3].transform.localPosition = new Vector2(0.1f,0);			
			digits[4].transform.localPosition = new Vector2(0.29f,0);			
			
			digits[1].sprite = numbers[GetDigit(newCoins,4)];
			digits[2].sprite = numbers[GetDigit(newCoins,3)];
			digits[3].sprite = numbers[GetDigit(newCoins,2)];
			digits[4].sprite = numbers[GetDigit(newCoins,1)];
		} else if (newCoins < 100000){
			digits[0].GetComponent<Renderer>().enabled = true;
			digits[1].GetComponent<Renderer>().enabled = true;
			digits[2].GetComponent<Renderer>().enabled = true;
			digits[3].GetComponent<Renderer>().enabled = true;
			digits[4].GetComponent<Renderer>().enabled = true;
			digits[5].GetComponent<Renderer>().enabled = false;
			
			digits[0].transform.localPosition = new Vector2(-0.38f,0);			
			digits[1].transform.localPosition = new Vector2(-0.19f,0);			
			digits[2].transform.localPosition = new Vector2(0,0);			
			digits[3].transform.localPosition = new Vector2(0.19f,0);			
			digits[4].transform.localPosition = new Vector2(0.38f,0);			
			
			digits[0].sprite = numbers[GetDigit(newCoins,5)];
			digits[1].sprite = numbers[GetDigit(newCoins,4)];
			digits[2].sprite = numbers[GetDigit(newCoins,3)];
			digits[3].sprite = numbers[GetDigit(newCoins,2)];
			digits[4].sprite = numbers[GetDigit(newCoins,1)];
		
		} else {
			if(newCoins>999999){
				newCoins=999999;
			}
			digits[0].GetComponent<Renderer>().enabled = true;
			digits[1].GetComponent<Renderer>().enabled = true;
			digits[2].GetComponent<Renderer>().enabled = true;
			digits[3].GetComponent<Renderer>().enabled = true;
			digits[4].GetComponent<Renderer>().enabled = true;
			digits[5].GetComponent<Renderer>().enabled = true;
			
			digits[0].transform.localPosition = new Vector2(-0.4f,0);			
			digits[1].transform.localPosition = new Vector2(-0.22f,0);			
			digits[2].transform.localPosition = new Vector2(-0.04f,0);			
			digits[3].transform.localPosition = new Vector2(0.14f,0);			
			digits[4].transform.localPosition = new Vector2(0.32f,0);			
			digits[5].transform.localPosition = new Vector2(0.5f,0);			
			
			digits[0].sprite = numbers[GetDigit(newCoins,6)];
			digits[1].sprite = numbers[GetDigit(newCoins,5)];
			digits[2].sprite = numbers[GetDigit(newCoins,4)];
			digits[3].sprite = numbers[GetDigit(newCoins,3)];
			digits[4].sprite = numbers[GetDigit(newCoins,2)];
			digits[5].sprite = numbers[GetDigit(newCoins,1)];
			
		}
	}
	
	private int GetDigit(int number, int digit){
		// Digit 1 is the ones place: for 4725 and digit 3, 4725 / 100 = 47, and 47 % 10 = 7.
		number/=(int)Mathf.Pow(10,digit-1);
		number%=10;
		return number;
	}
	
}
