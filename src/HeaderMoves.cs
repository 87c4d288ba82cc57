/*
 * Shows the remaining move count in the header as up to two digit sprites. Every change stores the
 * count in moveCountRef through JMUtil.EncryptInt. GetMovesLeft and OnMove read the count back
 * from moveCountRef with DecryptInt, not from the public MoveCount field.
 */
using UnityEngine;

public class HeaderMoves : MonoBehaviour 
{
	/// <summary>
	/// Awake sets this, so it points at the last instance to wake.
	/// </summary>
	public static HeaderMoves current = null;
	
	public SpriteRenderer[] digits;
	public Sprite[] numbers;
	public int MoveCount;
	
	public GameObject MoveAddEffect;
	
	public GameObject[] ParticleEffects;
	
	string moveCountRef = string.Empty;
	
	void Awake()
	{
		current = this;
		for (int i = 0; i < ParticleEffects.Length; i ++)
		{
			ParticleEffects[i].GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "GameHeader";
			ParticleEffects[i].GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder = 10;
		}
	}
	
	public void SetMoves(int newMoves)
	{
		MoveCount = newMoves;
		moveCountRef = JMUtil.EncryptInt(MoveCount);
		ShowMoves(MoveCount);
	}
	
	public void ShowAddMoveEffect()
	{
		MoveAddEffect.SetActive(true);
	}
	
	public int GetMovesLeft()
	{
		return JMUtil.DecryptInt(moveCountRef, 0);
	}
	
	public void OnMove()
	{
		MoveCount = JMUtil.DecryptInt(moveCountRef, 0);
		ShowMoves(MoveCount - 1);
	}
	
	public void ShowMoves(int newMoves)
	{
		if (newMoves < 0)
		{
			newMoves = 0;
		}
		MoveCount = newMoves;
		moveCountRef = JMUtil.EncryptInt(MoveCount);
		// Below 10 the tens sprite is hidden and the units digit sits at x 0. For example, 37
		// shows numbers[3] at x 0 and numbers[7] at x 0.3. Counts above 99 are displayed as 99.
		if (MoveCount < 10)
		{
			digits[0].GetComponent<Renderer>().enabled = false;
			digits[1].transform.localPosition = new Vector2(0 , 0);
		}
		else
		{
			digits[0].GetComponent<Renderer>().enabled = true;
			digits[0].transform.localPosition = new Vector2(0,0);
			digits[1].transform.localPosition = new Vector2(0.3f, 0);
		}
		digits[0].sprite = numbers[Mathf.FloorToInt(Mathf.Clamp(MoveCount,0, 99) / 10)];
		digits[1].sprite = numbers[Mathf.FloorToInt(Mathf.Clamp(MoveCount,0, 99) % 10)];
	}
}
