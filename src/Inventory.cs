/*
 * Runs a pop-up booster inventory that pauses the game while open, shows the chosen booster with
 * prices for packs of 1, 3 and 9, and trades shop coins for boosters. OnEnable saves the current
 * game mode, pauses, fits the panel to the level size and starts polling the ad rotator so the
 * ViewAd buttons dim while no video is loaded. Update mirrors the shop coin total into the
 * on-screen counter and turns taps on named colliders into actions, with allowClick blocking
 * further taps until a shop visit or an ad completes. Closing restores the saved mode and destroys
 * the object, which clears the static current and IsActive.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using System.Collections;
using System.Collections.Generic;

public class Inventory : MonoBehaviour
{

		/// <summary>
		/// Set while an inventory is enabled and cleared on disable, so other code can tell whether
		/// one is showing.
		/// </summary>
		public static bool IsActive = false;

		public GameObject ShopCoinsObject;
		/// <summary>
		/// Taken from ShopCoinsObject in Awake; it is animated here and brought back in line with
		/// the shop total by Update.
		/// </summary>
		private ShopCoins coinCounter;

		/// <summary>
		/// Saved in OnEnable before pausing and written back by CloseInventory.
		/// </summary>
		public GameManager.GameModes LastMode;
		public Sprite[] BoosterIcons;
		public SpriteRenderer[] InventoryIconSprites;
		public SpriteRenderer[] Digits1;
		public SpriteRenderer[] Digits2;
		public SpriteRenderer[] Digits3;
		public Sprite[] AllNumbers;
		/// <summary>
		/// Indexes both BoosterIcons and GetBoosterName; the value set before enabling decides
		/// which booster OnEnable shows.
		/// </summary>
		public int BoosterId = 0;

		/// <summary>
		/// Cleared by the action buttons so one tap starts one action; set again when the shop
		/// closes or an ad completes.
		/// </summary>
		private bool allowClick = true;
		private Transform myTransform;
		/// <summary>
		/// Last shop total copied to the counter; Update compares against it to spot changes made
		/// elsewhere.
		/// </summary>
		private int displayCoins = 0;

		public static Inventory current;

		private bool videoAdReady = false;
		public GameObject[] ViewAdButtons;

		// Use this for initialization
		void Awake ()
		{
				coinCounter = ShopCoinsObject.GetComponent<ShopCoins> ();
				myTransform = transform;
				// Sets the ad buttons' alpha once before the first frame, ahead of the repeating
				// checks started in OnEnable.
				CheckVideoAds ();
		}

		void OnEnable ()
		{
				current = this;
				IsActive = true;

				// Only with a running game is the mode saved, the game paused and the panel fitted
				// to the level.
				if (GameManager.current != null) {
						LastMode = GameManager.current.GameMode;
						GameManager.current.GameMode = GameManager.GameModes.Paused;

						adjustCamera ();
				}

				SetBooster (BoosterId);

				displayCoins = ShopManager.current.GetCoins ();
				coinCounter.SetCoins (displayCoins);

				// Polls video readiness every 0.5 s from now and requests a video every 2 s after
				// a 1 s delay; both methods are found by their string names.
				InvokeRepeating ("CheckVideoAds", 0.0f, 0.5f);
				InvokeRepeating ("LoadVideoAds", 1.0f, 2.0f);
		}

		void OnDisable ()
		{
				// Also runs when CloseInventory destroys the object, so the statics stop pointing
				// at this panel.
				current = null;
				IsActive = false;
		}

		private void CheckVideoAds ()
		{
				if (Elreno.Adrotator.MyAdRotator.current != null) {
						if (Elreno.Adrotator.MyAdRotator.current.IsVideoLoaded ()) {
								videoAdReady = true;
								// Full alpha marks the ViewAd buttons usable; 0.3 dims them.
								SetVideoAdAlpha (1f);
						} else {
								videoAdReady = false;
								SetVideoAdAlpha (0.3f);
						}
				} else {
						videoAdReady = false;
						SetVideoAdAlpha (0.3f);
				}
		}

		private void LoadVideoAds ()
		{
				if (Elreno.Adrotator.MyAdRotator.current != null) {
						Elreno.Adrotator.MyAdRotator.current.RequestVideo ();
				}
		}

		private void SetVideoAdAlpha (float alpha)
		{
				for (int i = 0; i < ViewAdButtons.Length; i++) {
						// The color is read, changed and written back so that only its alpha
						// changes; each button needs a Renderer.
						Color color = ViewAdButtons [i].GetComponent<Renderer> ().material.color;
						color.a = alpha;
						ViewAdButtons [i].GetComponent<Renderer> ().material.color = color;
				}
		}

		// Update is called once per frame
		void Update ()
		{
				// watch if displayed coins should be updated
				if (displayCoins != ShopManager.current.GetCoins ()) {
						displayCoins = ShopManager.current.GetCoins ();
						// Adds only the gap between the shop total and the counter, so the counter
						// ends at the shop total whether coins were gained or spent.
						coinCounter.AddCoins (displayCoins - coinCounter.GetCoins ());
				}

				// check clicks only if allowed
				if (!allowClick) {
						return;
				}

				// detect escape for quitting
				if (Input.GetKeyDown (KeyCode.Escape)) {
						allowClick = false;
						StartCoroutine (CloseInventory ());
				}

				// detect click/clicktap
				bool clicked = false;
				Vector3 clickPosition = new Vector3 (0, 0, 0);
				if (Input.GetMouseButtonDown (0)) {
						clickPosition = Camera.main.ScreenToWorldPoint (Input.mousePosition);
						clicked = true;
				}

				// Only a single finger at the start of its touch counts; if a mouse click and a
				// touch begin in the same frame, the touch position is used.
				if (Input.touchCount == 1) {
						if (Input.GetTouch (0).phase == TouchPhase.Began) {
								clickPosition = Camera.main.ScreenToWorldPoint (Input.GetTouch (0).position);
								clicked = true;
						}
				}

				// if click registered
				if (clicked) {
						// The action is chosen by the hit object's name, so these strings must
						// match the scene objects.
						Collider2D checkHit = Physics2D.OverlapPoint (new Vector2 (clickPosition.x, clickPosition.y));

						if (checkHit != null) {

								if (checkHit.gameObject.name == "CloseInventory") {
										allowClick = false;
										StartCoroutine (CloseInventory ());
								}

								if (checkHit.gameObject.name == "OpenShop") {
										allowClick = false;
										checkHit.gameObject.GetComponent<Button> ().ShowClickEffect ();
										StartCoroutine (OpenShop ());
								}

								// Taps stay allowed here; dropping videoAdReady and dimming the
								// buttons at once makes repeat taps do nothing until a new video
								// loads.
								if (checkHit.gameObject.name == "ViewAd" && videoAdReady) {
										videoAdReady = false;
										CheckVideoAds ();
										checkHit.gameObject.GetComponent<Button> ().ShowClickEffect ();
										StartCoroutine (ViewAd ());
								}

								if (checkHit.gameObject.name == "BuyPlan1") {
										allowClick = false;
										checkHit.gameObject.GetComponent<Button> ().ShowClickEffect ();
										// Plans buy 1, 3 or 9 boosters, matching the three price
										// rows filled by SetBooster.
										OnBoosterExchange (1);
								}
								if (checkHit.gameObject.name == "BuyPlan2") {
										allowClick = false;
										checkHit.gameObject.GetComponent<Button> ().ShowClickEffect ();
										OnBoosterExchange (3);
								}
								if (checkHit.gameObject.name == "BuyPlan3") {
										allowClick = false;
										checkHit.gameObject.GetComponent<Button> ().ShowClickEffect ();
										OnBoosterExchange (9);
								}

						}

				}
		}

		// set booster in sprites
		public void SetBooster (int boosterIndex)
		{
				BoosterId = boosterIndex;
				for (int i = 0; i < InventoryIconSprites.Length; i++) {
						InventoryIconSprites [i].sprite = BoosterIcons [BoosterId];
				}

				// set booster prize
				int cost = ShopManager.current.GetBoosterCost (BoosterId);

				// Rows hold the prices for 1, 3 and 9 boosters, each in up to three digit slots
				// filled from the left, with unused slots hidden. For cost 15, row 0 shows 1 and
				// 5, row 1 shows 4 and 5, and row 2 shows 1, 3 and 5.
				SpriteRenderer[][] digits = new SpriteRenderer[3][]{ Digits1, Digits2, Digits3 };
				for (int i = 0; i < digits.Length; i++) {
						int showCount = cost;
						if (i == 1) {
								showCount = cost * 3;
						}
						if (i == 2) {
								showCount = cost * 9;
						}
						digits [i] [0].gameObject.SetActive (true);
						digits [i] [1].gameObject.SetActive (true);
						digits [i] [2].gameObject.SetActive (true);
						if (showCount < 10) {
								// AllNumbers is indexed by digit value, so it must hold the
								// sprites for 0 to 9 in order.
								digits [i] [0].sprite = AllNumbers [showCount];
								digits [i] [1].gameObject.SetActive (false);
								digits [i] [2].gameObject.SetActive (false);
						} else if (showCount < 100) {
								digits [i] [0].sprite = AllNumbers [GetDigit (showCount, 2)];
								digits [i] [1].sprite = AllNumbers [GetDigit (showCount, 1)];
								digits [i] [2].gameObject.SetActive (false);
						} else {
								digits [i] [0].sprite = AllNumbers [GetDigit (showCount, 3)];
								digits [i] [1].sprite = AllNumbers [GetDigit (showCount, 2)];
								digits [i] [2].sprite = AllNumbers [GetDigit (showCount, 1)];
						}
				}
		}

		private void OnBoosterExchange (int count)
		{
				SoundManager.current.PlayClickSound ();
				// When the total exceeds the coins held, the shop opens instead, and OpenShop
				// restores allowClick once the shop closes.
				int cost = ShopManager.current.GetBoosterCost (BoosterId) * count;
				if (cost > ShopManager.current.GetCoins ()) {
						StartCoroutine (OpenShop ());
				} else {
						StartCoroutine (OnExchangeSucceed (count, cost));
				}
		}

	IEnumerator OnExchangeSucceed (int count, int cost)
	{
		SoundManager.current.PlaySound (SoundManager.current.CoinSound);

		int deductions = 0;
		// Each frame takes one twentieth of what remains, rounded down, plus one. For cost 100 the
		// first step takes 6, leaving 94, the next takes 5, and once under 20 remain each step
		// takes 1.
		while (deductions < cost) {
			// multiply deductions before reaching 'cost' / constants determine the multiplication and speed of change
			int diff = Mathf.FloorToInt ((cost - deductions) / 20f);
			deductions += diff + 1;
			if (deductions > cost) {
				deductions = cost;
			}
			// right side change
			coinCounter.DeductCoins (diff + 1);

			yield return null; // let it update the visuals in next frame
		}

		// log coin spend
		SocialManager.current.LogEvent (SocialManager.AppEventName.CoinSpend, cost / 100f, GetBoosterName (BoosterId));

		// buy
		ShopManager.current.DeductCoins (cost);
		ScoreManager.instance ().AddBooster (BoosterId, count);

		// visual update to header and booster
		Header.current.HighlightBooster (BoosterId);
		Header.current.ShowBoosterCounts ();

		// activate booster unless it is storm
		if (BoosterId != 4) {
			Header.current.ActivateBooster (GetBoosterName (BoosterId));
		}

		// close
		StartCoroutine (CloseInventory ());
		yield return null;
	}
	
	private void adjustCamera ()
		{
				if (GameManager.current != null) {
						Level level = GameManager.current.getLevel ();
				
						// Scale is the larger of columns and rows over 9.5: a 10 by 8 level gives
						// about 1.05. The panel sits at the camera's x, at the view's vertical
						// middle lowered by 10/9, about 1.11 units.
						int adjust = level.Columns;
						if (level.Rows > adjust) {
								adjust = level.Rows;
						}
			
						myTransform.localScale = new Vector3 (adjust / 9.5f, adjust / 9.5f, 1);
			
						float bottom = Camera.main.ViewportToWorldPoint (new Vector3 (0, 0.5f, 0)).y;
						bottom -= adjust / 9.0f;
			
						myTransform.position = new Vector3 (Camera.main.transform.position.x, bottom, 0);
				}
		}

		private IEnumerator ViewAd ()
		{
				SoundManager.current.PlayClickSound ();
				// The click sound gets 0.2 s before the video is shown.
				yield return new WaitForSeconds (0.2f);
				Elreno.Adrotator.MyAdRotator.current.ShowVideo (true);
				yield return null;
		}

		/// <summary>
		/// Grants 2 coins to both the counter and the shop total, reopens taps and requests the
		/// next video.
		/// </summary>
		public void OnViewAdCompleted ()
		{
				SoundManager.current.PlaySound (SoundManager.current.BuyItemSuccessSound);
				coinCounter.AddCoins (2);
				ShopManager.current.AddCoins (2);
				SessionManager.current.OnAdView (false);
				SocialManager.current.LogEvent (SocialManager.AppEventName.AdView, 1f, string.Empty);

				allowClick = true;
				if (Elreno.Adrotator.MyAdRotator.current != null) {
						Elreno.Adrotator.MyAdRotator.current.RequestVideo ();
				}
		}

		private IEnumerator OpenShop ()
		{
				SoundManager.current.PlayClickSound ();
				// Taps stay blocked while Shop.IsShopActive, polled every 0.5 s after a 0.1 s
				// wait.
				GameManager.current.OpenShop ();
				allowClick = false;
				yield return new WaitForSeconds (0.1f);
				while (Shop.IsShopActive) {
						yield return new WaitForSeconds (0.5f);
				}
				allowClick = true;
				yield return null;
		}

		private IEnumerator CloseInventory ()
		{
				SoundManager.current.PlayClickSound ();
				if (GameManager.current != null) {
						// LastMode was only saved if OnEnable saw a GameManager, matching this
						// check.
						GameManager.current.GameMode = LastMode;
				}
				Destroy (gameObject);
				yield return null;
		}

	#region Helper Functions

	private string GetBoosterName (int boosterId)
	{
		// Ids 0 to 4 give the names used for logging and activation; any other id gives an empty
		// string.
		if (boosterId == 0) {
			return "Lightening";
		}
		if (boosterId == 1) {
			return "SilverBooster";
		} if (boosterId == 2) {
			return "GoldBooster";
		} if (boosterId == 3) {
			return "OrbBooster";
		} if (boosterId == 4) {
			return "Storm";
		} 
		return string.Empty;
	}

		/* @param number The number whose digit you want to get
 * @param digit    The digit you want to get. This is 1-based, so 
                   the first digit is 1, not 0
 * returns        The digit specified by digit from number number 
 */
		private int GetDigit (int number, int digit)
		{
				// For 135 and digit 2: 135 / 10 = 13, and 13 % 10 = 3.
				return number / (int)Mathf.Pow (10, digit - 1) % 10;
		}


		#endregion
}
