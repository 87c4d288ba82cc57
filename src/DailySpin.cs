/*
 * Runs a daily prize wheel window: a tap on the board's spin button starts a free or paid spin, a
 * second tap stops it, and the slot the wheel settles on pays coins or one booster. Update moves
 * everything frame by frame from flags that the coroutines set and then wait on: clampSpinButton
 * raises the board, dropSpinBoard lowers it, isSpinning turns the wheel and stoppingSpin decays
 * Speed. SpinButtons holds the free-spin, stop and paid-spin buttons in that order, and whichever
 * is active decides what a tap does. allowClick blocks input while a sequence runs and comes back
 * when the board finishes dropping or the shop closes.
 */
using UnityEngine;
using System.Collections;

public class DailySpin : MonoBehaviour {

	/// <summary>
	/// Set by OnEnable and cleared by OnDisable, so it is true only while this component is
	/// enabled.
	/// </summary>
	public static bool IsDailySpinActive = false;

	public GameObject Wheel;
	public GameObject Flipper;
	public GameObject CloseButton;

	/// <summary>
	/// Degrees per second that Update turns the Wheel; SpinWheel resets it to 250 and the stopping
	/// phase decays it to 0.
	/// </summary>
	public float Speed = 200.0f;

	public GameObject PrizeBoard;
	/// <summary>
	/// ShowDigit fills these from index 0 with the most significant digit, so the ones digit lands
	/// on the highest enabled index; AllDigits is indexed by digit value.
	/// </summary>
	public SpriteRenderer[] PrizeDigits;
	public Sprite[] AllDigits;

	/// <summary>
	/// StopSpin shows index 0 for every coin prize and indices 1 to 5 for the booster prizes.
	/// </summary>
	public GameObject[] PrizeIcons;


	private DroppingWindow window;
	/// <summary>
	/// While true, Update pushes SpinBoardPivot upward until its local y reaches -8, and SpinWheel
	/// and StopSpin wait on it turning false.
	/// </summary>
	private bool clampSpinButton = false;
	public GameObject SpinBoardPivot;
	/// <summary>
	/// Shared by the raise and drop phases; StopSpin reuses whatever the last drop left here
	/// instead of resetting it.
	/// </summary>
	private Vector3 SpinButtonVelocity;
	private bool isSpinning = false;
	private bool dropSpinBoard = false;
	private bool stoppingSpin = false;
	private float maxVelocity = 15.0f;
	/// <summary>
	/// Update subtracts this, so the y velocity grows by 19.6 per second (doubled) and is capped by
	/// maxVelocity.
	/// </summary>
	private Vector3 gravity = new Vector3(0, -9.8f, 0);
	private AudioSource scoreSound;
	public GameObject[] SpinButtons;
	/// <summary>
	/// Gates taps and Escape while a spin, purchase or close sequence runs.
	/// </summary>
	private bool allowClick = true;
	/// <summary>
	/// Slot objects on the wheel; the one whose world z rotation ends within 10 degrees of zero is
	/// taken as the win.
	/// </summary>
	public GameObject[] Prizes;
	public GameObject[] WinEffect;

	public AudioClip[] LaughSounds;

	void Awake(){
		
		window = GetComponent<DroppingWindow> ();
		scoreSound = GetComponent<AudioSource>();
		// Maps the 0 to 100 sound setting onto the 0 to 1 range of AudioSource.volume.
		scoreSound.volume = SoundManager.current.SoundVolume / 100.0f;

		for(int i = 0; i < WinEffect.Length; i++)
		{
			// Puts each win particle renderer on the "Shop" sorting layer at order 16.
			WinEffect[i].GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "Shop";
			WinEffect[i].GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder = 16;
		}
	}

	void OnEnable()
	{
		IsDailySpinActive = true;
	}
	
	void OnDisable()
	{
		IsDailySpinActive = false;
	}

	/// <summary>
	/// Shows the paid-spin button unless a free spin is ready, in which case the free-spin button
	/// replaces it, then lets DroppingWindow bring the window in.
	/// </summary>
	public void DropBoard(){
		SpinButtons[0].SetActive(false);
		SpinButtons[1].SetActive(false);
		SpinButtons[2].SetActive(true);

		if(SessionManager.current.IsFreeSpinReady())
		{
			SpinButtons[0].SetActive(true);
			SpinButtons[2].SetActive(false);
		}
		window.DropBoard ();
	}

	/// <summary>
	/// Starts the wheel turning at once, then raises the board: velocity starts at -2 and gravity
	/// in Update flips it upward until y passes -8. After that it swaps in the stop button, waits a
	/// second and drops the board starting at velocity 5; the drop's end in Update re-enables
	/// clicks.
	/// </summary>
	IEnumerator SpinWheel(){
		Speed = 250.0f;
		stoppingSpin = false;
		isSpinning = true;
		SoundManager.current.PlayClickSound ();
		SoundManager.current.PlayBoardMoveUpSound();
		SpinButtonVelocity = new Vector3 (0, -2.0f, 0);
		clampSpinButton = true;
		Flipper.transform.rotation = Quaternion.Euler (0, 0, -40.0f);
		while (clampSpinButton) {
			yield return null;
		}
		SpinButtons[0].SetActive(false);
		SpinButtons [1].SetActive (true);
		SpinButtons[2].SetActive(false);
		yield return new WaitForSeconds(1.0f);
		SpinButtonVelocity = new Vector3 (0, 5, 0);
		SoundManager.current.PlayBoardDropSound();
		
		dropSpinBoard = true;
		yield return null;
	}

	/// <summary>
	/// Raises the board, waits a random 0.1 to 0.5 seconds, and lets Update decay Speed to zero.
	/// isSpinning stays true, but the wheel halts because it turns at Speed.
	/// </summary>
	IEnumerator StopSpin(){

		clampSpinButton = true;
		SoundManager.current.PlayClickSound();
		SoundManager.current.PlayBoardMoveUpSound();
		yield return new WaitForSeconds(Random.Range(0.1f, 0.5f));
		stoppingSpin = true;
		while (Speed > 0) {
			yield return null;
		}
		yield return new WaitForSeconds(1.0f);

		// Slots are 36 degrees wide, so the wheel is nudged at 5 degrees per second until its
		// angle within a slot reaches 26; e.g. z=100 gives 28 and turns back to about 98, and z=80
		// gives 8 and turns forward to about 98.
		float alignDegree = Wheel.transform.rotation.eulerAngles.z % 36;
		
		if(alignDegree > 26.0f)
		{
			while(Wheel.transform.rotation.eulerAngles.z % 36 > 26.0f)
			{
				Wheel.transform.Rotate (new Vector3 (0, 0, -5.0f * Time.deltaTime));
				yield return null;
			}
		}
		else
		{
			while(Wheel.transform.rotation.eulerAngles.z % 36 < 26.0f)
			{
				Wheel.transform.Rotate (new Vector3 (0, 0, 5.0f * Time.deltaTime));
				yield return null;
			}
		}
		
		SoundManager.current.PlayItemRevealSound(2);
		yield return new WaitForSeconds(0.7f);
		// Fallback index from the wheel angle: z=98 gives 2.72, rounded to 3, minus 1 gives 2. The
		// loop below overrides it with any slot whose own rotation is below 10 or above 350
		// degrees, and the last such slot wins.
		float degree = Wheel.transform.rotation.eulerAngles.z / 36.0f;
		int prizeIndex = Mathf.RoundToInt (degree) - 1;

		for(int i = 0; i < Prizes.Length; i++)
		{
			if(Mathf.Abs(Prizes[i].transform.rotation.eulerAngles.z) < 10.0f)
			{
				prizeIndex = i;
			}
			
			if(Mathf.Abs(Prizes[i].transform.rotation.eulerAngles.z) > 350.0f)
			{
				prizeIndex = i;
			}
		}
		
		WinEffect[0].transform.position = Prizes [prizeIndex].transform.position;
		WinEffect[0].SetActive (true);
		yield return new WaitForSeconds(0.5f);
		PrizeBoard.SetActive (true);

		for(int i = 0; i < PrizeIcons.Length; i++)
		{
			PrizeIcons[i].SetActive(false);
		}
		
		int coinAddition = 0;
		int boosterIndex = -1;

		// Even slots pay coins (10, 200, 25, 5, 15) and odd slots pay one booster; an index
		// outside 0 to 9 leaves both at their defaults and pays nothing.
		switch (prizeIndex) {

		case 0:
			PrizeIcons [0].SetActive (true);
			coinAddition = 10;
			break;
		case 1:
			PrizeIcons [1].SetActive (true);
			boosterIndex = 0;
			break;
		case 2:
			PrizeIcons [0].SetActive (true);
			coinAddition = 200;
			break;
		case 3:
			PrizeIcons [2].SetActive (true);
			boosterIndex = 1;
			break;
		case 4:
			PrizeIcons [0].SetActive (true);
			coinAddition = 25;
			break;
		case 5:
			PrizeIcons [4].SetActive (true);
			boosterIndex = 3;
			break;
		case 6:
			PrizeIcons [0].SetActive (true);
			coinAddition = 5;
			break;
		case 7:
			PrizeIcons [5].SetActive (true);
			boosterIndex = 4;
			break;
		case 8:
			PrizeIcons [0].SetActive (true);
			coinAddition = 15;
			break;
		case 9:
			PrizeIcons [3].SetActive (true);
			boosterIndex = 2;
			break;
		}

		// Counts up one coin per frame on the prize board and the map counter, so 25 coins take 25
		// frames. Only then are the coins added to the shop and the lifetime total, and the data
		// saved.
		if (coinAddition > 0) {
			ShowDigit(ShopManager.current.GetCoins());
			yield return new WaitForSeconds(0.5f);
			scoreSound.Play ();
			int lastScore = ShopManager.current.GetCoins();
			for(int i = 0; i < coinAddition; i++)
			{
				lastScore++;
				ShowDigit(lastScore);
				LevelMapUIManager.current.ShowCoinsCount(lastScore);
				yield return null;
			}
			SessionManager.current.LifeTimeSpinWins += coinAddition;
			ShopManager.current.AddCoins(coinAddition);
			SessionManager.current.SaveData();
		} else if (boosterIndex >= 0) {
			// Shows the booster count before and after adding one.
			ShowDigit(ScoreManager.instance().GetBoosterCount(boosterIndex));
			yield return new WaitForSeconds(0.5f);
			scoreSound.Play ();
			ScoreManager.instance().AddBooster(boosterIndex, 1);
			ShowDigit(ScoreManager.instance().GetBoosterCount(boosterIndex));
			yield return new WaitForSeconds(0.1f);
		}

		scoreSound.Stop();
		SoundManager.current.PlaySound(LaughSounds[Random.Range(0, LaughSounds.Length)]);

		yield return new WaitForSeconds(1.5f);

		PrizeBoard.SetActive (false);


		// Returns to the paid-spin state and drops the board; Update then swaps in the free-spin
		// button if one becomes ready once clicks are allowed again.
		SpinButtons [0].SetActive (false);
		SpinButtons [1].SetActive (false);
		SpinButtons [2].SetActive (true);
		SpinButtonVelocity = new Vector3 (0, 5, 0);
		SoundManager.current.PlayBoardDropSound();
		dropSpinBoard = true;
		CloseButton.SetActive (true);

		yield return null;
	}

	/// <summary>
	/// Shows numbers from 0 to 999999 on the six digit renderers, enabling only as many as the
	/// number has digits. Example: 347 enables three, with [0]=3, [1]=4 and [2]=7.
	/// </summary>
	void ShowDigit(int number){

		number = Mathf.Clamp (number, 0, 999999);
		if (number < 10) {
			PrizeDigits [0].GetComponent<Renderer> ().enabled = true;
			PrizeDigits [1].GetComponent<Renderer> ().enabled = false;
			PrizeDigits [2].GetComponent<Renderer> ().enabled = false;
			PrizeDigits [3].GetComponent<Renderer> ().enabled = false;
			PrizeDigits [4].GetComponent<Renderer> ().enabled = false;
			PrizeDigits [5].GetComponent<Renderer> ().enabled = false;

			PrizeDigits [0].sprite = AllDigits [GetDigit (number, 1)];
		}else if (number < 100) {
			PrizeDigits [0].GetComponent<Renderer> ().enabled = true;
			PrizeDigits [1].GetComponent<Renderer> ().enabled = true;
			PrizeDigits [2].GetComponent<Renderer> ().enabled = false;
			PrizeDigits [3].GetComponent<Renderer> ().enabled = false;
			PrizeDigits [4].GetComponent<Renderer> ().enabled = false;
			PrizeDigits [5].GetComponent<Renderer> ().enabled = false;

			PrizeDigits [0].sprite = AllDigits [GetDigit (number, 2)];
			PrizeDigits [1].sprite = AllDigits [GetDigit (number, 1)];
		}else if (number < 1000) {
			PrizeDigits [0].GetComponent<Renderer> ().enabled = true;
			PrizeDigits [1].GetComponent<Renderer> ().enabled = true;
			PrizeDigits [2].GetComponent<Renderer> ().enabled = true;
			PrizeDigits [3].GetComponent<Renderer> ().enabled = false;
			PrizeDigits [4].GetComponent<Renderer> ().enabled = false;
			PrizeDigits [5].GetComponent<Renderer> ().enabled = false;

			PrizeDigits [0].sprite = AllDigits [GetDigit (number, 3)];
			PrizeDigits [1].sprite = AllDigits [GetDigit (number, 2)];
			PrizeDigits [2].sprite = AllDigits [GetDigit (number, 1)];
		}else if (number < 10000) {
			PrizeDigits [0].GetComponent<Renderer> ().enabled = true;
			PrizeDigits [1].GetComponent<Renderer> ().enabled = true;
			PrizeDigits [2].GetComponent<Renderer> ().enabled = true;
			PrizeDigits [3].GetComponent<Renderer> ().enabled = true;
			PrizeDigits [4].GetComponent<Renderer> ().enabled = false;
			PrizeDigits [5].GetComponent<Renderer> ().enabled = false;

			PrizeDigits [0].sprite = AllDigits [GetDigit (number, 4)];
			PrizeDigits [1].sprite = AllDigits [GetDigit (number, 3)];
			PrizeDigits [2].sprite = AllDigits [GetDigit (number, 2)];
			PrizeDigits [3].sprite = AllDigits [GetDigit (number, 1)];
		}else if (number < 100000) {
			PrizeDigits [0].GetComponent<Renderer> ().enabled = true;
			PrizeDigits [1].GetComponent<Renderer> ().enabled = true;
			PrizeDigits [2].GetComponent<Renderer> ().enabled = true;
			PrizeDigits [3].GetComponent<Renderer> ().enabled = true;
			PrizeDigits [4].GetComponent<Renderer> ().enabled = true;
			PrizeDigits [5].GetComponent<Renderer> ().enabled = false;

			PrizeDigits [0].sprite = AllDigits [GetDigit (number, 5)];
			PrizeDigits [1].sprite = AllDigits [GetDigit (number, 4)];
			PrizeDigits [2].sprite = AllDigits [GetDigit (number, 3)];
			PrizeDigits [3].sprite = AllDigits [GetDigit (number, 2)];
			PrizeDigits [4].sprite = AllDigits [GetDigit (number, 1)];
		}else{
			if(number > 999999)
				number = 999999;
			PrizeDigits [0].GetComponent<Renderer> ().enabled = true;
			PrizeDigits [1].GetComponent<Renderer> ().enabled = true;
			PrizeDigits [2].GetComponent<Renderer> ().enabled = true;
			PrizeDigits [3].GetComponent<Renderer> ().enabled = true;
			PrizeDigits [4].GetComponent<Renderer> ().enabled = true;
			PrizeDigits [5].GetComponent<Renderer> ().enabled = true;

			PrizeDigits [0].sprite = AllDigits [GetDigit (number, 6)];
			PrizeDigits [1].sprite = AllDigits [GetDigit (number, 5)];
			PrizeDigits [2].sprite = AllDigits [GetDigit (number, 4)];
			PrizeDigits [3].sprite = AllDigits [GetDigit (number, 3)];
			PrizeDigits [4].sprite = AllDigits [GetDigit (number, 2)];
			PrizeDigits [5].sprite = AllDigits [GetDigit (number, 1)];
		}
	}

	int GetDigit(int number, int digit){
		// digit 1 is the ones place: GetDigit(347, 2) is 347 / 10 = 34, and 34 % 10 = 4.
		return (number / (int)Mathf.Pow (10, digit - 1)) % 10;
	}

	void Update () {
		
		// Swaps the paid-spin button for the free one only while idle, so a free spin that becomes
		// ready mid-sequence does not change the buttons.
		if (SessionManager.current.IsFreeSpinReady() && allowClick && SpinButtons [2].activeInHierarchy) {
			SpinButtons [0].SetActive (true);
			SpinButtons [2].SetActive (false);
		} 

		if (clampSpinButton) {
			SpinButtonVelocity -= gravity * Time.deltaTime * 2.0f;
			SpinButtonVelocity = Vector3.ClampMagnitude (SpinButtonVelocity, maxVelocity);
			// The board rises while its local y is below -8; the drop below lowers it until y
			// reaches -12, then clears the flag and re-enables clicks.
			if (SpinBoardPivot.transform.localPosition.y < -8.0f) {
				SpinBoardPivot.transform.localPosition += SpinButtonVelocity * Time.deltaTime;
			} else {
				clampSpinButton = false;
			}
		}

		if (dropSpinBoard) {
			SpinButtonVelocity -= gravity * Time.deltaTime * 2.0f;
			SpinButtonVelocity = Vector3.ClampMagnitude (SpinButtonVelocity, maxVelocity);
			if (SpinBoardPivot.transform.localPosition.y > -12.0f) {
				SpinBoardPivot.transform.localPosition -= SpinButtonVelocity * Time.deltaTime;
			} else {
				dropSpinBoard = false;
				allowClick = true;
			}
		}

		if (isSpinning) {
			Wheel.transform.Rotate (new Vector3 (0, 0, Time.deltaTime * Speed));		
		}

		if (stoppingSpin) {
			if(Speed > 0.0f)
			{
				// Deceleration combines a part proportional to speed with a constant 15 per
				// second. At 250 and a frame of 0.02 seconds it drops by 0.02 × (62.5 + 15) =
				// 1.55. The clamp keeps Speed from going negative.
				Speed -= (Time.deltaTime * (Speed / 4.0f)) + (Time.deltaTime * 15.0f);
				Speed = Mathf.Clamp(Speed, 0.0f, 1000.0f);
			}
		}

		// Escape closes the window only when the close button is visible.
		if(Input.GetKeyDown(KeyCode.Escape) && allowClick && CloseButton.activeInHierarchy)
		{
			allowClick = false;
			StartCoroutine(CloseDailySpin());
		}

		bool detectTouch = false;
		Vector3 touchPos = new Vector3 (0, 0, 0);
		// A mouse press or the start of a single touch is converted to world space and hit-tested
		// against 2D colliders; the objects are told apart by name.
		if (Input.GetMouseButtonDown (0)) {
			touchPos = Camera.main.ScreenToWorldPoint (Input.mousePosition);
			detectTouch = true;
		} 
		if (Input.touchCount == 1) {
			if (Input.GetTouch (0).phase == TouchPhase.Began) {
				touchPos = Camera.main.ScreenToWorldPoint (Input.GetTouch (0).position);
				detectTouch = true;
			}
		}
		if (detectTouch) {

			Collider2D col = Physics2D.OverlapPoint (new Vector2(touchPos.x, touchPos.y));
			if(col != null)
			{
				if(col.gameObject.name == "SpinButton" && allowClick)
				{
					// The active spin button decides the action: the free spin records
					// OnSpin(true), the stop button ends the spin and the paid button goes through
					// BuySpin.
					if(SpinButtons[0].activeInHierarchy)
					{
						CloseButton.SetActive (false);
						allowClick = false;
						col.gameObject.GetComponent<Button>().ShowClickEffect();
						SessionManager.current.OnSpin(true);
						StartCoroutine(SpinWheel ());
					}
					else if(SpinButtons[1].activeInHierarchy)
					{
						CloseButton.SetActive(false);
						allowClick = false;
						col.gameObject.GetComponent<Button>().ShowClickEffect();
						StartCoroutine(StopSpin ());
					}
					else if(SpinButtons[2].activeInHierarchy)
					{
						allowClick = false;
						col.gameObject.GetComponent<Button>().ShowClickEffect();
						CloseButton.SetActive(false);
						StartCoroutine(BuySpin());
					}
				}

				if(col.gameObject.name == "CloseSpin" && allowClick)
				{
					allowClick = false;
					col.gameObject.GetComponent<Button>().ShowClickEffect();
					StartCoroutine(CloseDailySpin());
				}
			}
		}
	}

	/// <summary>
	/// A spin costs 50 coins. With enough coins it records a paid spin, deducts the cost and spins.
	/// Otherwise it moves this window far off-screen, opens the Shop prefab under the main camera
	/// sized by its orthographic size, and waits for it to be destroyed. It then restores the
	/// position, refreshes the coin counter and re-enables input.
	/// </summary>
	IEnumerator BuySpin()
	{
		if(ShopManager.current.GetCoins() >= 50)
		{
			SessionManager.current.OnSpin(false);
			ShopManager.current.DeductCoins(50);
			LevelMapUIManager.current.ShowCoinsCount(ShopManager.current.GetCoins());
			SoundManager.current.PlaySound(SoundManager.current.CoinSound);
			CloseButton.SetActive(false);
			StartCoroutine(SpinWheel());
		}else{
			LevelMapUIManager.current.CoinsCounter.SetActive(false);
			
			Vector2 defPos = transform.position;
			transform.position = new Vector2(1000000, 1);
			GameObject ShopPrefab = (GameObject)Resources.Load("Shop");
			GameObject shopInstanceObject = Instantiate(ShopPrefab);
			shopInstanceObject.GetComponent<DroppingWindow>().HideYPositionMargin = 20.0f;
			shopInstanceObject.GetComponent<DroppingWindow>().CalculateHideMargin();
			shopInstanceObject.GetComponent<DroppingWindow>().gravity = new Vector3(0.0f, -Camera.main.orthographicSize * 3.0f, 0.0f);
			shopInstanceObject.transform.parent = Camera.main.transform;
			shopInstanceObject.transform.localScale = new Vector3(0.16f * Camera.main.orthographicSize, 0.16f * Camera.main.orthographicSize, 1.0f);
			shopInstanceObject.transform.localPosition = new Vector3(0.0f, Camera.main.orthographicSize * 2.0f, 12.0f);
			
			// A destroyed Unity object compares as false, so this loop ends when the shop closes
			// itself.
			while(shopInstanceObject)
			{
				yield return null;
			}
			
			transform.position = defPos;
			
			LevelMapUIManager.current.ShowCoinsCount(ShopManager.current.GetCoins());
			LevelMapUIManager.current.CoinsCounter.SetActive(true);
			
			allowClick = true;
			CloseButton.SetActive(true);
		}
		yield return null;
	}

	/// <summary>
	/// Waits for DroppingWindow to finish moving up before destroying the object, which also clears
	/// IsDailySpinActive through OnDisable.
	/// </summary>
	IEnumerator CloseDailySpin(){
		SoundManager.current.PlayClickSound();
		window.MoveUp ();
		while (window.isMovingUp) {
			yield return null;
		}
		Destroy (gameObject);
	}
}
