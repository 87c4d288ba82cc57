/*
 * Shows a single-digit fruit count as a sprite and copies it into the current level's BananaLeft.
 * OnDrop lowers the count by one and plays DropEffect.
 */
using UnityEngine;

public class FruitCounter : MonoBehaviour {
	public int Count;
	public Sprite[] digits;
	public SpriteRenderer spriteRenderer;
	
	public GameObject DropEffect;
	
	public GameObject[] ParticleEffects;
	void Awake()
	{
		for (int i = 0; i < ParticleEffects.Length; i ++)
		{
			ParticleEffects[i].GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "GameHeader";
			ParticleEffects[i].GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder = 10;
		}
	}
	
	public void SetCount(int _count)
	{
		// The count is clamped to 0–9 because it indexes digits directly; for example, 12 is shown
		// and stored as 9.
		Count = Mathf.Clamp(_count, 0, 9);
		spriteRenderer.sprite = digits[Count];
		GameManager.current.getLevel().BananaLeft = Count;
	}
	
	public void OnDrop()
	{
		if (Count > 0)
		{
			SetCount(Count - 1);
			DropEffect.SetActive(true);
		}
	}
}
