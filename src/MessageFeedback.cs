/*
 * Singleton that flashes a feedback sprite and sound during play. It sizes and places the message
 * from the larger side of the current level, then hides it two seconds later.
 */
using UnityEngine;

public class MessageFeedback : MonoBehaviour
{
	public static MessageFeedback current;
	
	public GameObject messageObject;
	public Camera gameCamera;
	
	public Sprite[] messages;
	public AudioClip[] MessageSounds;
	public SpriteRenderer mySpriteRenderer;
	
	
	private GameObject myGameObject;
	private Transform myTransform;
	
	
	void Awake()
	{
		current = this;
		myGameObject = this.gameObject;
		myTransform = myGameObject.transform;
	}
	
	void adjustCamera()
	{
		Level level = GameManager.current.getLevel();
		
		int levelSize = level.Columns;
		if(level.Rows > levelSize)
		{
			levelSize = level.Rows;
		}
		
		// An 11-cell side gives scale 1. The message is centred on the camera at 55% of the
		// viewport height, lowered by levelSize/9.
		myTransform.localScale = new Vector3(levelSize/11f, levelSize/11f, 1);
		
		float yPosition = gameCamera.ViewportToWorldPoint(new Vector3(0,0.55f,0)).y;
		yPosition = yPosition - levelSize/9f;
		myTransform.position = new Vector3(gameCamera.transform.position.x, yPosition, 0);
	}
	
	public void ShowMessage(int level)
	{
		if(GameManager.current.GameMode != GameManager.GameModes.Play)
		{
			return;
		}
		
		messageObject.SetActive(true);
		
		adjustCamera();
		// Random.Range with ints excludes its maximum, so most inputs pick 0 or 1, while inputs 2
		// to 6 map to indices 3 to 7. The clamped index also picks the sound.
		int randNum = Random.Range(0, 2);
		
		if(level == 2) { randNum = 3; }
		if(level == 3) { randNum = 4; }
		if(level == 4) { randNum = 5; }
		if(level == 5) { randNum = 6; }
		if(level == 6) { randNum = 7; }
		
		randNum = Mathf.Clamp(randNum, 0, messages.Length - 1);
		
		mySpriteRenderer.sprite = messages[randNum];
		myGameObject.SetActive(true);
		SoundManager.current.PlaySound(MessageSounds[randNum]);
		Invoke("Destroy", 2);
	}
	
	void Destroy()
	{
		messageObject.SetActive(false);
	}
}
