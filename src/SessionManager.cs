/*
 * Keeps per-session and lifetime play statistics in one lazily created MonoBehaviour that survives
 * scene loads. The static current getter builds the object and calls init, which loads lifetime
 * counters from PlayerPrefs, counts one more session and writes everything back through SaveData.
 * Game code reports events through the On... methods, which bump counters; some of them persist at
 * once. Update accumulates session time, and pause and quit flush all values. A server time
 * accepted by SetServerTime anchors the free-spin timer that GetTimeToNextSpin and IsFreeSpinReady
 * read.
 */
using UnityEngine;
using System;

public class SessionManager : MonoBehaviour {
	
	/// <summary>
	/// Per-level counters; OnLevelWasLoaded zeroes these, along with ExtraMovesBought and
	/// LevelPurchases, on each scene load.
	/// </summary>
	public int Booster1Use = 0;
	public int Booster2Use = 0;
	public int Booster3Use = 0;
	public int Booster4Use = 0;
	public int Booster5Use = 0;
	public int ExtraMovesBought = 0;

	/// <summary>
	/// Sums of prices from ShopManager.GetCoinsPrice, not coin counts; LevelPurchases restarts at 0
	/// on each scene load.
	/// </summary>
	public int LifeTimePurchases = 0;
	public int LevelPurchases = 0;

    public int LifeTimePromoCoins = 0;

	public int LifeTimeAdViews = 0;
	public int LifeTimeExtraMoveAdViews = 0;

	/// <summary>
	/// Both grow by Time.deltaTime in Update; only LifeTimeSessionTime is written to PlayerPrefs.
	/// </summary>
	public float SessionTime = 0;
	public float LifeTimeSessionTime = 0;
	public int LifeTimeSessions = 0;

    public int LifetimeLevelPlays = 0;
    public int SessionLevelPlays = 0;
    public int LifeTimeLevelWins = 0;
    public int SessionLevelWins = 0;

	public int LifeTimeFreeSpins = 0;
	public int LifeTimePaidSpins = 0;
	public int LifeTimeSpinWins = 0;
	public int LifeTimeGiftCoins = 0;

	/// <summary>
	/// Server-time stamp of the last free spin, stored under "lastspin" and compared against the
	/// current estimate in GetTimeToNextSpin.
	/// </summary>
	private int LastFreeSpin = 0;
	/// <summary>
	/// Stays 0 until SetServerTime accepts a value; the spin checks treat 0 as "no server time
	/// yet".
	/// </summary>
	public int ServerTime = 0;
	// Time.realtimeSinceStartup when ServerTime was accepted.
	private float ServerTimeReceived = 0f;

	public int LastLevel = 0;
	public int LastLevelLoses = 0;

	public string LastOfferViewed = String.Empty;
	public int LastOfferViewTime = 0;

	private static SessionManager _current = null;
	public static SessionManager current
	{
		get{

			// init is private and called only here, so the session count rises once for each
			// object this getter creates; DontDestroyOnLoad keeps the counters across scene
			// changes.
			if( _current == null )
			{
				GameObject o = new GameObject();
				o.name = "SessionManager";
				DontDestroyOnLoad( o );
				_current = o.AddComponent<SessionManager>();
				_current.init();
			}
			return _current;
		}
	}

	private void init()
	{
		LifeTimeSessionTime = PlayerPrefs.GetFloat( "totalsessiontime" , 0 );
		LifeTimeSessions = PlayerPrefs.GetInt( "totalsessions" , 0 );
		// Counting this session before saving means a fresh install starts at 1.
		LifeTimeSessions++;
		PlayerPrefs.SetInt( "totalsessions" , LifeTimeSessions );

        LifeTimeLevelWins = PlayerPrefs.GetInt("totallevelwins", 0);
        LifetimeLevelPlays = PlayerPrefs.GetInt("totallevelplays", 0);

		// Each lifetime value is read through JMUtil.DecryptInt and written back through
		// JMUtil.EncryptInt in SaveData, so both must use the same keys.
		LifeTimePurchases = JMUtil.DecryptInt(  PlayerPrefs.GetString( "lifetime-purchases" , String.Empty ) , 0 );
		LifeTimeAdViews =  JMUtil.DecryptInt(  PlayerPrefs.GetString( "lifetime-adviews" , String.Empty ) , 0 );
		LifeTimeExtraMoveAdViews = JMUtil.DecryptInt(  PlayerPrefs.GetString( "lifetime-extramoveadviews" , String.Empty ) , 0 );
        LifeTimePromoCoins = JMUtil.DecryptInt(PlayerPrefs.GetString("lifetime-promos", String.Empty), 0 );

		LifeTimeFreeSpins = JMUtil.DecryptInt( PlayerPrefs.GetString( "lifetime-spins" , String.Empty ) , 0 );
		LifeTimePaidSpins = JMUtil.DecryptInt( PlayerPrefs.GetString( "lifetime-paidspins" , String.Empty ) , 0 );
		LifeTimeSpinWins = JMUtil.DecryptInt( PlayerPrefs.GetString( "lifetime-spinswins" , String.Empty ) , 0 );
		LifeTimeGiftCoins = JMUtil.DecryptInt( PlayerPrefs.GetString( "lifetime-giftcoins" , String.Empty ) , 0 );
		LastFreeSpin = JMUtil.DecryptInt( PlayerPrefs.GetString( "lastspin" , String.Empty ) , 0 );

		LastOfferViewed = PlayerPrefs.GetString( "lastoffer" , String.Empty  );
		LastOfferViewTime = JMUtil.DecryptInt( PlayerPrefs.GetString( "lastoffer-time" , String.Empty ) , 0 );
		
		// Calls PlayerPrefs.Save, which also puts the incremented session count on disk.
		SaveData();
	}

	void Update()
	{
		LifeTimeSessionTime += Time.deltaTime;
		SessionTime += Time.deltaTime;
	}

	public void OnLevelStart()
	{
		SessionLevelPlays++;
		LifetimeLevelPlays++;
        // Only set in PlayerPrefs here; it reaches disk with the next PlayerPrefs.Save, such as
        // the one in SaveData.
        PlayerPrefs.SetInt("totallevelplays", LifetimeLevelPlays);
	}

    public void OnLevelCompleted()
    {
        SessionLevelWins++;
        LifeTimeLevelWins++;
        PlayerPrefs.SetInt("totallevelwins", LifeTimeLevelWins);
		// A win clears the failure streak kept by OnMissionFailed.
		LastLevelLoses = 0;
		LastLevel = 0;
	}

	public void OnMissionFailed()
	{
		// Counts consecutive failures on one level: failing level 5 twice gives LastLevel 5 and
		// LastLevelLoses 2; failing level 6 next sets them to 6 and 1.
		if(LastLevel == LevelFactory.CurrentLevel)
		{
			LastLevelLoses++;
		}
		else
		{
			LastLevel = LevelFactory.CurrentLevel;
			LastLevelLoses = 1;
		}
	}

	void OnLevelWasLoaded(int level)
	{
		Booster1Use = 0;
		Booster2Use = 0;
		Booster3Use = 0;
		Booster4Use = 0;
		Booster5Use = 0;
		ExtraMovesBought = 0;
		LevelPurchases = 0;

		// Stores session time on each scene load but does not call PlayerPrefs.Save.
		PlayerPrefs.SetFloat( "totalsessiontime" , LifeTimeSessionTime );
	}

	void OnApplicationPause( bool paused )
	{
		// Saves only when the app is going into the background, not on resume.
		if( paused )
		{
			SaveData();
		}
	}

	void OnApplicationQuit()
	{
		SaveData();
	}

	public void OnViewOffer( string offerCode )
	{
		LastOfferViewed = offerCode;
		// Stamped with the estimated server clock, or with uptime seconds if no server time has
		// been accepted.
		LastOfferViewTime = GetCurrentServerTime();
		SaveData();
	}

	public void OnBuyOffer( string offerCode )
	{
	}

	public void SaveData()
	{
		PlayerPrefs.SetFloat( "totalsessiontime" , LifeTimeSessionTime );
		PlayerPrefs.SetString( "lifetime-purchases" , JMUtil.EncryptInt( LifeTimePurchases ) );
		PlayerPrefs.SetString( "lifetime-adviews" , JMUtil.EncryptInt( LifeTimeAdViews ) );
		PlayerPrefs.SetString( "lifetime-extramoveadviews" , JMUtil.EncryptInt( LifeTimeExtraMoveAdViews ) );
        PlayerPrefs.SetString("lifetime-promos", JMUtil.EncryptInt(LifeTimePromoCoins));

		PlayerPrefs.SetString( "lifetime-spins" , JMUtil.EncryptInt( LifeTimeFreeSpins ) );
		PlayerPrefs.SetString( "lifetime-paidspins" , JMUtil.EncryptInt( LifeTimePaidSpins ) );
		PlayerPrefs.SetString( "lifetime-spinswins" , JMUtil.EncryptInt( LifeTimeSpinWins ) );
		PlayerPrefs.SetString( "lifetime-giftcoins" , JMUtil.EncryptInt( LifeTimeGiftCoins ) );
		PlayerPrefs.SetString( "lastspin" , JMUtil.EncryptInt( LastFreeSpin ) );
		
		PlayerPrefs.SetString( "lastoffer" , LastOfferViewed );
		PlayerPrefs.SetString( "lastoffer-time" , JMUtil.EncryptInt( LastOfferViewTime ) );

		PlayerPrefs.Save();
	}

	public void OnCoinBuy( int coins )
	{
		// Records the price ShopManager reports for this coin amount, not the amount itself.
		int price = ShopManager.current.GetCoinsPrice( coins );
		LevelPurchases += price;
		LifeTimePurchases += price;
		SaveData();
	}

	public void OnAdView( bool extraMoves )
	{
		if(extraMoves)
		{
			LifeTimeExtraMoveAdViews++;
		}
		else
		{
			LifeTimeAdViews++;
		}
		SaveData();
	}

	public void OnPromoRedeem( int coins )
	{
		LifeTimePromoCoins += coins;
    }

    public void RegisterNotifications()
    {
    }

	public void OnSpin( bool free )
	{
		if( free )
		{
			LifeTimeFreeSpins++;
			ResetSpinTimer();
			// Only free spins restart the spin timer.
			ScheduleNotification( GetTimeToNextSpin() );
		}
		else
		{
			LifeTimePaidSpins++;
		}
	}

	/// <summary>
	/// Adds to the last accepted server time the whole seconds since it arrived. With ServerTime
	/// still 0, this is just the uptime.
	/// </summary>
	public int GetCurrentServerTime()
	{
		return ServerTime + Mathf.FloorToInt( Time.realtimeSinceStartup - ServerTimeReceived );
	}
	
	public void SetServerTime( int _serverTime )
	{
		// Values at or below 1,000,000,000 are ignored, leaving the previous ServerTime and its
		// receipt time in place.
		if( _serverTime > 1000000000 )
		{
			ServerTime = _serverTime;
			ServerTimeReceived = Time.realtimeSinceStartup;
		}
	}

	public void ResetSpinTimer()
	{
		// Same estimate as GetCurrentServerTime; with ServerTime still 0 it stores the uptime.
		LastFreeSpin = ServerTime + Mathf.FloorToInt( Time.realtimeSinceStartup - ServerTimeReceived );
		SaveData();
	}

	public int GetTimeToNextSpin()
	{
		// With no server time the full 86,399 s is reported, so the spin never counts as due.
		if( ServerTime == 0 )
		{
			return 86399;
		}
		else
		{
			// Example: ServerTime 1,700,000,000, 100 s since it arrived and LastFreeSpin
			// 1,699,990,000 gives 10,100 s elapsed and returns 76,299. Past 86,399 s elapsed, the
			// spin is due and this returns 0.
			if( ServerTime + Mathf.FloorToInt( Time.realtimeSinceStartup - ServerTimeReceived ) - LastFreeSpin > 86399 )
			{
				return 0;
			}
			else
			{
				int secondFromLast = ServerTime + Mathf.FloorToInt( Time.realtimeSinceStartup - ServerTimeReceived ) - LastFreeSpin;
				int timeLeft = 86399 - secondFromLast;
				// Clamp catches a negative elapsed time, e.g. LastFreeSpin 50 s ahead of the
				// estimate gives timeLeft 86,449, cut to 86,399.
				return Mathf.Clamp( timeLeft , 0 , 86399 );
			}
		}
	}

	public bool IsFreeSpinReady()
	{
		// True only with a server time accepted and at least 86,399 s elapsed since LastFreeSpin,
		// the point where GetTimeToNextSpin reaches 0.
		if( GetTimeToNextSpin() == 0 && IsFreeSpinInit())
		{
			return true;
		}
		return false;
	}

	public bool IsFreeSpinInit()
	{
		if( ServerTime == 0 )
		{
			return false;
		}	

		return true;
	}

	private void CancelNotification()
	{
		// -1 is the stored "no notification" value; any other stored ID is replaced by -1.
		int notificationID = PlayerPrefs.GetInt("spin-notification", -1);
		if( notificationID != -1)
		{
			PlayerPrefs.SetInt("spin-notification", -1);
		}
	}

	private void ScheduleNotification( int seconds )
	{
		if( ServerTime == 0 )
		{
			return;
		}
	}
}
