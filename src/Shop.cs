using UnityEngine;
using System.Collections;
using Billing;
using Elreno.Adrotator;

/// <summary>
/// Coin shop window (Resources "Shop"). It drops in by itself, lists the coin packs of ShopManager
/// and buys them through the store; "CloseShop" or Escape lifts it and destroys it.
/// </summary>
public class Shop : MonoBehaviour
{
	/// <summary>
	/// True from OnEnable to OnDisable; the openers wait on it.
	/// </summary>
	public static bool IsShopActive = false;

	public TextMesh CoinsText;
	/// <summary>
	/// One entry per pack of ShopManager.PackCoins; the pack buttons are "BuyPack1" to "BuyPack6".
	/// </summary>
	public TextMesh[] PackCoinTexts;
	public TextMesh[] PackPriceTexts;

	private DroppingWindow window;
	private bool allowClick = true;
	private GameManager.GameModes lastMode;
	private int shownCoins = -1;

	void Awake()
	{
		window = GetComponent<DroppingWindow>();
	}

	void OnEnable()
	{
		IsShopActive = true;
		// Board input stops while the shop is open, as with the inventory.
		if (GameManager.current != null)
		{
			lastMode = GameManager.current.GameMode;
			GameManager.current.GameMode = GameManager.GameModes.Paused;
		}
	}

	void OnDisable()
	{
		IsShopActive = false;
	}

	void Start()
	{
		string offerCode = Offers.current != null ? Offers.current.OfferCode : string.Empty;
		for (int i = 0; i < PackCoinTexts.Length; i++)
		{
			PackCoinTexts[i].text = GetPackCoins(i, offerCode) + " coins";
			int price = ShopManager.PackPrices[i];
			PackPriceTexts[i].text = "$" + (price / 100) + "." + (price % 100).ToString("00");
		}
		window.DropBoard();
	}

	void Update()
	{
		if (shownCoins != ShopManager.current.GetCoins())
		{
			shownCoins = ShopManager.current.GetCoins();
			CoinsText.text = shownCoins.ToString();
		}

		if (!allowClick || !window.isLanded)
			return;

		if (Input.GetKeyDown(KeyCode.Escape))
		{
			allowClick = false;
			StartCoroutine(CloseShop());
		}

		bool clicked = false;
		Vector3 clickPosition = Vector3.zero;
		if (Input.GetMouseButtonDown(0))
		{
			clickPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			clicked = true;
		}
		if (Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Began)
		{
			clickPosition = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
			clicked = true;
		}
		if (!clicked)
			return;

		Collider2D hit = Physics2D.OverlapPoint(new Vector2(clickPosition.x, clickPosition.y));
		if (hit == null)
			return;
		if (hit.gameObject.name == "CloseShop")
		{
			allowClick = false;
			hit.gameObject.GetComponent<Button>().ShowClickEffect();
			StartCoroutine(CloseShop());
		}
		for (int i = 0; i < PackCoinTexts.Length; i++)
		{
			if (hit.gameObject.name == "BuyPack" + (i + 1))
			{
				hit.gameObject.GetComponent<Button>().ShowClickEffect();
				BuyPack(i);
			}
		}
	}

	/// <summary>
	/// The pack shown by an open special offer gives the offer's coins (Offers.GetOfferCoins).
	/// </summary>
	private int GetPackCoins(int pack, string offerCode)
	{
		string productId = ShopManager.GetProductId(pack);
		return productId == offerCode ? Offers.GetOfferCoins(offerCode) : ShopManager.PackCoins[pack];
	}

	private void BuyPack(int pack)
	{
		SoundManager.current.PlayClickSound();
		allowClick = false;
		Store.Purchase(ShopManager.GetProductId(pack), delegate(Receipt receipt) {
			// Orders are checked with the store unless the ad config turned it off for this device.
			bool verify = MyAdRotator.current == null || MyAdRotator.current.verifyOrders;
			if (receipt.State == PurchaseState.Paid && (!verify || Store.VerifyOrder(receipt)))
			{
				OnPackBought(pack);
			}
			allowClick = true;
		});
	}

	private void OnPackBought(int pack)
	{
		string productId = ShopManager.GetProductId(pack);
		int packCoins = ShopManager.PackCoins[pack];
		string offerCode = Offers.current != null ? Offers.current.OfferCode : string.Empty;

		ShopManager.current.AddCoins(GetPackCoins(pack, offerCode));
		SessionManager.current.OnCoinBuy(packCoins);
		Offers.SetOfferBuyTime(productId);
		SocialManager.current.LogEvent(SocialManager.AppEventName.Purchase, ShopManager.current.GetCoinsPrice(packCoins) / 100f, productId);
		// Any purchase removes the ads (Offers hides its "remove ads" texts after one).
		if (MyAdRotator.current != null)
		{
			MyAdRotator.current.RemoveAds();
		}
		SoundManager.current.PlaySound(SoundManager.current.BuyItemSuccessSound);
	}

	private IEnumerator CloseShop()
	{
		SoundManager.current.PlayClickSound();
		window.MoveUp();
		while (window.isMovingUp)
		{
			yield return null;
		}
		if (GameManager.current != null)
		{
			GameManager.current.GameMode = lastMode;
		}
		Destroy(gameObject);
	}
}
