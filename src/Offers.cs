using System.Collections;
using UnityEngine;

public class Offers : MonoBehaviour
{
	public static Offers current;
	
	public GameObject[] OfferObjects;
	private static string ShowOfferCookieName = "Show-OfferTime-";
	private static string BuyOfferCookieName = "Buy-OfferTime-";
	
	public GameObject CaptainPrefab;
	private Captain captain;
	private bool allowClick = true;
	
	private bool didLeftApp;
	
	public GameObject[] CoinNumbers;
	
	public GameObject[] RemoveAdTexts;
	
	public string OfferCode = string.Empty;
	
	// Use this for initialization
	void Awake()
	{
		current = this;
	}
	
	void Start()
	{
		GameObject captainInstance = Instantiate(CaptainPrefab);
		captainInstance.transform.parent = gameObject.transform;
		captainInstance.transform.localPosition = new Vector3(-2.94f, 2.72f, 0);
		captainInstance.transform.localScale = new Vector3(1, 1, 1);
		
		captainInstance.GetComponent<Renderer>().sortingLayerName = "Inventory";
		captainInstance.GetComponent<Renderer>().sortingOrder = 25;
		
		// Child renderers need the same layer and order or they draw behind the panel.
		foreach (Transform child in captainInstance.transform)
  		{
			child.GetComponent<Renderer>().sortingLayerName = "Inventory";
			child.GetComponent<Renderer>().sortingOrder = 25;
  		}
		
		adjustCamera();
		
		captain = captainInstance.GetComponent<Captain>();
		
		// Hide AdButtons
		if(SessionManager.current.LifeTimePurchases > 0){
			for(int i = 0;i < RemoveAdTexts.Length;i++){
				RemoveAdTexts[i].SetActive(false);
			}
		}
		
	}
	
	void OnApplicationPause(bool inIsPause)
	{
		// Remember that the app was left
		if (inIsPause)
		{
			didLeftApp = true;
		}
	}
	
	// Display the offer to the player
	public void ShowOffer(int index) {
		// Indexes below 4 are social windows; the shown flag is what keeps GetNextSocialWindow
		// from returning the same window again.
		if(index < 4) {
			PlayerPrefs.SetInt("Social-Offer-Shown-" + index, 1);
			PlayerPrefs.Save();
		}
		
		OfferCode = GetOfferCode(index);
		// For social indexes GetOfferCode returns an empty string, so no offer time is stored for
		// them.
		SetOfferShownTime(OfferCode);
		
		StartCoroutine(intro(index));
	}
	
	private IEnumerator intro(int index)
	{
		OfferObjects[index].SetActive(true);
		yield return new WaitForSeconds(1f);
		captain.SayAha(0);
		yield return new WaitForSeconds(0.6f);
		captain.Idle();
		yield return new WaitForSeconds(1f);
		captain.Mumble(index);
		yield return null;
	}

	// Update is called once per frame
	void Update()
	{
		bool isClick = false;
		Vector3 clickPosition = new Vector3(0,0,0);
		if (Input.GetMouseButtonDown(0))
		{
			clickPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			isClick = true;
		}
		
		if (Input.touchCount == 1)
		{
			if (Input.GetTouch(0).phase == TouchPhase.Began) {
				clickPosition = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
                isClick = true;
            }
		}
		
		if(isClick) {
			Collider2D hit = Physics2D.OverlapPoint(new Vector2(clickPosition.x,clickPosition.y));
			if(hit != null) {
				// Close is checked before allowClick so the pop-up can still be closed while
				// another action is running.
				if(hit.gameObject.name == "CloseOffer") {
					allowClick = false;
					hit.gameObject.GetComponent<Button>().ShowClickEffect();
					SoundManager.current.PlayClickSound();
					CloseOffer();
				}
				
				// Each action clears allowClick so a second tap cannot start a second coroutine on
				// top of it.
				if(allowClick) {
					if(hit.gameObject.name == "OfferFacebook") {
						allowClick = false;
						hit.gameObject.GetComponent<Button>().ShowClickEffect();
						SoundManager.current.PlayClickSound();
						StartCoroutine(LikeFacebookPage());
					}
				
					if(hit.gameObject.name == "OfferTwitter") {
						allowClick = false;
						hit.gameObject.GetComponent<Button>().ShowClickEffect();
						SoundManager.current.PlayClickSound();
						StartCoroutine(FollowTwitter());
					}
				
					if(hit.gameObject.name == "OfferGPlus") {
						allowClick = false;
						hit.gameObject.GetComponent<Button>().ShowClickEffect();
						SoundManager.current.PlayClickSound();
						StartCoroutine(OpenGooglePlusPage());
					}
				
					if(hit.gameObject.name == "OfferYouTube") {
						allowClick = false;
						hit.gameObject.GetComponent<Button>().ShowClickEffect();
						SoundManager.current.PlayClickSound();
						StartCoroutine(OpenYouTubeChannel());
					}
				
					if(hit.gameObject.name == "OpenShopPage") {
						allowClick = false;
						hit.gameObject.GetComponent<Button>().ShowClickEffect();
						SoundManager.current.PlayClickSound();
						StartCoroutine(OpenShop());
					}
				}
			}
		}
	}
	
	private void adjustCamera()
	{
		// if there is a level already loaded resize the image according to level
		// This is to prevent visibility of the background at the top
		if (GameManager.current != null)
		{
			Level level = GameManager.current.getLevel();
			if (level != null)
			{
				// Scale follows the larger board side, with 8 as scale 1. Example: a 9x7 level
				// gives scale 1.125 and moves the pop-up down by 1 unit from 65% of screen height.
				int max = level.Columns;
				if (level.Rows > max) {
					max = level.Rows;
				}
				
				transform.localScale = new Vector3(max/8f, max/8f, 1f);
				
				float height = Camera.main.ViewportToWorldPoint(new Vector3(0f, 0.65f, 0f)).y;
				height -= max/9f;
				
				transform.position = new Vector3(Camera.main.transform.position.x, height, 0f);
			}
		}
	}
	
	private void CloseOffer()
	{
		Destroy(gameObject);
	}
	
	private IEnumerator LikeFacebookPage()
	{
		PlayerPrefs.SetInt("Social-Facebook-Click", 1);
		
		yield return new WaitForSeconds(0.4f);
		// Reset right before opening the native link, so only a pause caused by that link counts.
		// If the app is still in front after a second, the native app is taken as missing and the
		// web page opens instead.
		didLeftApp = false;
		Application.OpenURL(URLManager.FacebookPageNativeURL);
		yield return new WaitForSeconds(1f);
		if (!didLeftApp)
		{
			Application.OpenURL(URLManager.FacebookPageURL);
		}
		yield return new WaitForSeconds(0.4f);
		CloseOffer();
		yield return null;
	}
	
	private IEnumerator FollowTwitter()
	{
		PlayerPrefs.SetInt("Social-Twitter-Click", 1);
		
		yield return new WaitForSeconds(0.4f);
		didLeftApp = false;
		Application.OpenURL(URLManager.TwitterNativeURL);

		// Same fallback as the Facebook link, with a shorter wait before the web page opens.
		yield return new WaitForSeconds(0.2f);
		if (!didLeftApp)
		{
			Application.OpenURL(URLManager.TwitterURL);
		}
		yield return new WaitForSeconds(0.4f);
		CloseOffer();
		yield return null;
	}
	
	private IEnumerator OpenGooglePlusPage()
	{
		PlayerPrefs.SetInt("Social-GooglePlus-Click", 1);
		
		yield return new WaitForSeconds(0.4f);
		Application.OpenURL(URLManager.GooglePlusURL);
		yield return new WaitForSeconds(0.4f);
		CloseOffer();
		yield return null;
	}
	
	private IEnumerator OpenYouTubeChannel()
	{
		PlayerPrefs.SetInt("Social-YouTube-Click", 1);
		
		yield return new WaitForSeconds(0.4f);
		Application.OpenURL(URLManager.YouTubeURL);
		yield return new WaitForSeconds(0.4f);
		CloseOffer();
		yield return null;
	}
	
	private IEnumerator OpenShop()
	{
		captain.StopSounds();
		GameManager.current.OpenShop();
		
		// Waits frame by frame for the shop to close; the pop-up closes only if a level purchase
		// happened, otherwise buttons are enabled again.
		while(Shop.IsShopActive) {
			yield return null;
		}
		
		if(SessionManager.current.LevelPurchases > 0) {
			CloseOffer();
		}else{
			allowClick = true;
		}
		yield return null;
	}
	
	// Returns -1 if no window is available
	public static int GetNextSocialWindow() {
		if(PlayerPrefs.GetInt("Social-Facebook-Click", 0) == 0 && PlayerPrefs.GetInt("Social-Offer-Shown-" + 0, 0) == 0) {
			return 0;
		}
		return -1;
	}
	
	// Check if special offers are allowed to display, give a value between 4-9
	public static int GetNextSpecialOffer() {
		// First check if you are allowed to show the offer based on time
		// Each offer has to be shown and bought each 48 hours. If only shown each 24 hours
		
		// Check if we can show the adrotator special offer
		if(GameManager.current != null && Elreno.Adrotator.MyAdRotator.current != null) {
			if(GameManager.current.GameMode == GameManager.GameModes.OutOfMoves || GameManager.current.GameMode == GameManager.GameModes.MissionFailed || GameManager.current.GameMode == GameManager.GameModes.TimeUp)
			{
				// After a failed level, the offer appears only on exactly the fifth loss in a row;
				// any other loss count returns -1 without falling through to the level check
				// below.
				if(SessionManager.current.LastLevelLoses == 5)
				{
					int type = Elreno.Adrotator.MyAdRotator.current.OfferType;
					if(AllowShowOffer(type))
					{
						return type;
					}
				}
				return -1;
			}
		}
				
		// After level 10, show the adrotator offer
		if(LevelFactory.CurrentLevel > 10 && Elreno.Adrotator.MyAdRotator.current != null)
		{
			// Check if we can show the adrotator special offer
			int type = Elreno.Adrotator.MyAdRotator.current.OfferType;
			if(AllowShowOffer(type))
			{
				return type;
			}
		}
		
		return -1;
	}
	
	// Check if we are allowed to show the offer
	/// <summary>
	/// The rules for an offer are simple. It will be showed to the user max once every day.
	/// And it will not be shown again within two days after the user bought it.
	/// </summary>
	/// <param name="index">
	/// A <see cref="System.Int32"/>
	/// </param>
	/// <returns>
	/// A <see cref="System.Boolean"/>
	/// </returns>
	private static bool AllowShowOffer(int index) {
		// Only indexes 4 to 9 map to coin offer codes; anything else has no timestamps to test.
		if(index < 4 || index > 9) {
			return false;
		}
		
		int timestamp = SessionManager.current.GetCurrentServerTime();
		// Without a positive server time the windows cannot be checked, so no offer is shown.
		if(timestamp <= 0) {
			return false;
		}
		
		string offerCode = GetOfferCode(index);
		
		// Check if 24h is over
		if(PlayerPrefs.GetInt(ShowOfferCookieName + offerCode, 0) > timestamp-(24*60*60)) {
			return false;
		}
		
		// Check if 48h is over
		if(PlayerPrefs.GetInt(BuyOfferCookieName + offerCode, 0) > timestamp-(48*60*60)) {
			return false;
		}
		return true;
	}
	
	private static void SetOfferShownTime(string _code) {
		if(_code != string.Empty) {
			PlayerPrefs.SetInt(ShowOfferCookieName + _code, SessionManager.current.GetCurrentServerTime());
			SessionManager.current.OnViewOffer(_code);
		}
	}
	
	public static void SetOfferBuyTime(string _code) {
		if(_code != string.Empty) {
			PlayerPrefs.SetInt(BuyOfferCookieName + _code, SessionManager.current.GetCurrentServerTime());
			SessionManager.current.OnBuyOffer(_code);
		}
	}
	
	public static string GetOfferCode(int index) {
		switch(index) {
			case 4: return "100coins";
			case 5: return "250coins";
			case 6: return "400coins";
			case 7: return "1000coins";
			case 8: return "2000coins";
			case 9: return "5000coins";
			default: return string.Empty;
		}
	}
	
	public static int GetOfferCoins(string code) {
		switch(code) {
			// Codes and coin amounts differ: both "100coins" and "250coins" grant 150.
			case "100coins": return 150;
			case "250coins": return 150;
			case "400coins": return 400;
			case "1000coins": return 1000;
			case "2000coins": return 2000;
			case "5000coins": return 5000;
			default: return 0;
		}
	}
}
