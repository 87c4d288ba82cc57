using UnityEngine;

/// <summary>
/// Coin balance and prices. The balance is saved obscured under "coins", like the other counters.
/// Created lazily on first access and kept across scene loads, like SessionManager.
/// </summary>
public class ShopManager : MonoBehaviour {

	/// <summary>
	/// Coin packs sold in the shop. Their product ids ("100coins" ... "5000coins") are also the
	/// special offer codes of Offers.GetOfferCode.
	/// </summary>
	public static readonly int[] PackCoins = { 100, 250, 400, 1000, 2000, 5000 };
	/// <summary>
	/// Store prices of the packs in cents (a coin spend is logged as coins / 100 dollars).
	/// </summary>
	public static readonly int[] PackPrices = { 99, 199, 299, 599, 999, 1999 };
	/// <summary>
	/// Coins per booster: Lightening, SilverBooster, GoldBooster, OrbBooster, Storm. Inventory shows
	/// the x9 bundle with three digits, so every cost stays below 112.
	/// </summary>
	private static readonly int[] BoosterCosts = { 10, 15, 20, 30, 40 };

	private int coins = 0;

	private static ShopManager _current = null;
	public static ShopManager current
	{
		get{
			if( _current == null )
			{
				GameObject o = new GameObject();
				o.name = "ShopManager";
				DontDestroyOnLoad( o );
				_current = o.AddComponent<ShopManager>();
				_current.coins = JMUtil.DecryptInt( PlayerPrefs.GetString( "coins" , string.Empty ) , 0 );
			}
			return _current;
		}
	}

	public static string GetProductId( int pack )
	{
		return PackCoins[pack] + "coins";
	}

	public int GetCoins()
	{
		return coins;
	}

	public void AddCoins( int addition )
	{
		coins += addition;
		Save();
	}

	public void DeductCoins( int deduction )
	{
		coins -= deduction;
		Save();
	}

	/// <summary>
	/// Price in cents of the pack with this many coins; 0 for a size the shop does not sell.
	/// </summary>
	public int GetCoinsPrice( int packCoins )
	{
		int i = System.Array.IndexOf( PackCoins , packCoins );
		return i < 0 ? 0 : PackPrices[i];
	}

	public int GetBoosterCost( int boosterId )
	{
		return BoosterCosts[boosterId];
	}

	/// <summary>
	/// A server gift such as "100coins": the coins are added and counted as gift coins.
	/// </summary>
	public void RedeemGift( string gift )
	{
		int giftCoins = JMUtil.StrToInteger( gift.Substring( 0 , gift.Length - "coins".Length ) , 0 );
		AddCoins( giftCoins );
		SessionManager.current.LifeTimeGiftCoins += giftCoins;
		SessionManager.current.SaveData();
	}

	public void ResetAll()
	{
		coins = 0;
		Save();
	}

	private void Save()
	{
		PlayerPrefs.SetString( "coins" , JMUtil.EncryptInt( coins ) );
		PlayerPrefs.Save();
	}
}
