/*
 * Colours a crate: SetColor sets both the GameObject tag and the sprite, indexed blue, red, green,
 * pink, yellow, white as 0 to 5. An unknown colour still becomes the tag but leaves the sprite as
 * it was.
 */
using UnityEngine;

public class ColorCrate : MonoBehaviour {

	public Sprite[] crateSprites;
	SpriteRenderer spriteRenderer;

	void Awake(){
		// SetColor depends on this, so it must not be called before Awake.
		spriteRenderer = GetComponent<SpriteRenderer> ();
	}

	public void SetColor(string color){
		tag = color;
		switch (color) {
		case "blue":
			this.spriteRenderer.sprite = crateSprites [0];
			break;
		case "red":
			this.spriteRenderer.sprite = crateSprites [1];
			break;
		case "green":
			this.spriteRenderer.sprite = crateSprites [2];
			break;
		case "pink":
			this.spriteRenderer.sprite = crateSprites [3];
			break;
		case "yellow":
			this.spriteRenderer.sprite = crateSprites [4];
			break;
		case "white":
			this.spriteRenderer.sprite = crateSprites [5];
			break;
		}
	}
}
