/*
 * Fetches a space-separated token string from a remote endpoint and caches it in PlayerPrefs. The
 * request posts device, session and shop statistics. If the request fails it uses the cached copy,
 * or a built-in default when nothing is cached. LoadConfig scans the string for tokens and applies
 * the settings to MyAdRotator.current and to each ad network singleton. It then builds ordered
 * banner, interstitial and video network lists and calls OnConfigurationLoaded. The
 * getNext*Network methods walk those lists to pick the next network that is both listed and
 * enabled, so the network enable calls must run before the lists are parsed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Elreno.Adrotator {
internal class AdRotatorConfig : MonoBehaviour {
	/// <summary>
	/// An empty URL skips the request entirely and makes LoadConfig use defaultConfig.
	/// </summary>
	public string ConfigURL = string.Empty;
	/// <summary>
	/// Ordered network names such as "admob", filled by parseNetworkList; the order is the rotation
	/// priority used by the getNext*Network methods.
	/// </summary>
	public string[] bannerNetworks = new string[0];
	public string[] interstitialNetworks = new string[0];
	public string[] videoNetworks = new string[0];
	public bool ErrorReporting;
	private string configuration = string.Empty;
	private string hashSecret = "HASH_SECRET_PLACEHOLDER";
	/// <summary>
	/// Built-in token string: "bcfg-am-ad-fa" gives the banner order amazon, admob, facebook;
	/// "interval1" sets a 60 interstitial interval; "level5start" sets the start level to 5.
	/// </summary>
	private string defaultConfig = "bcfg-am-ad-fa fcfg-fa-ad-ch-am vcfg-ch-un level5start interval1";
	public GameObject ChartboostObj;


	/// <summary>
	/// The first instance to run Awake becomes the shared instance; later instances leave it
	/// unchanged.
	/// </summary>
	public static AdRotatorConfig current = null;
	void Awake() {
		if (current == null) {
			current = this;
		}
	}
	/// <summary>
	/// Stopping this behaviour's coroutines first means only one LoadConfig runs, so an older
	/// request cannot apply its result after a newer one.
	/// </summary>
	public void LoadConfiguration() {
		StopAllCoroutines();
		StartCoroutine(LoadConfig());
	}
		
	/// <summary>
	/// Reads the SessionManager, ShopManager and MyAdRotator singletons, so those must exist before
	/// this coroutine starts.
	/// </summary>
	IEnumerator LoadConfig() {
		if (ConfigURL == string.Empty) {
			configuration = defaultConfig;
		}
		else {
			WWWForm form = new WWWForm ();
			form.AddField("platform", JMUtil.GetPlatformTitle());
			form.AddField("version", LevelFactory.version);
			form.AddField("rnd", JMUtil.GetDeviceId());
			form.AddField("purchase", SessionManager.current.LifeTimePurchases);
			form.AddField("sessions", SessionManager.current.LifeTimeSessions);
			form.AddField("sessiontime", SessionManager.current.LifeTimeSessionTime.ToString());
			form.AddField("promos", SessionManager.current.LifeTimePromoCoins);
			form.AddField("adviews", SessionManager.current.LifeTimeAdViews);
			form.AddField("extramoveadviews", SessionManager.current.LifeTimeExtraMoveAdViews);
			form.AddField("coins", ShopManager.current.GetCoins());
			form.AddField ("giftcoins", SessionManager.current.LifeTimeGiftCoins);
			form.AddField("width", Screen.width);
			form.AddField("height", Screen.height);
			form.AddField("memory", SystemInfo.systemMemorySize);
			form.AddField("gpu", SystemInfo.graphicsMemorySize);
			form.AddField("advertid", JMUtil.GetAdvertisingId());
			form.AddField("os", JMUtil.GetOperatingSystem());
			form.AddField("lastoffer", SessionManager.current.LastOfferViewed);
			form.AddField("lastoffertime", SessionManager.current.LastOfferViewTime);

			// Because a form is supplied, WWW sends a POST; yielding suspends the coroutine until
			// the response or an error arrives.
			WWW www = new WWW (ConfigURL, form);
			yield return www;

			// A successful response replaces the cached copy; on error the last saved response is
			// reused, or defaultConfig if none was ever saved.
			if (string.IsNullOrEmpty (www.error)) 
			{
				configuration = www.text;
				PlayerPrefs.SetString("adrotator", configuration);
				PlayerPrefs.Save();
			}
			else {
				configuration = PlayerPrefs.GetString("adrotator", defaultConfig);
			}
		}
		
		// REFRESH INTERVAL
		if (configuration.Contains("refresh1")) {
			// Tokens are found by substring search, and the first match in each else-if chain
			// wins; with no refresh token, RefreshInterval keeps its previous value.
			MyAdRotator.current.RefreshInterval = 30;
		}
		else if (configuration.Contains("refresh2")) {
			MyAdRotator.current.RefreshInterval = 40;
		}
		else if (configuration.Contains("refresh3")) {
			MyAdRotator.current.RefreshInterval = 50;
		}
		else if (configuration.Contains("refresh4")) {
			MyAdRotator.current.RefreshInterval = 60;
		}
		
		// INTERSTITIALS INTERVAL SET
		if (configuration.Contains("interval1")) {
			MyAdRotator.current.interstitialsInterval = 60;
		}
		else if (configuration.Contains("interval2")) {
			MyAdRotator.current.interstitialsInterval = 120;
		}
		else if (configuration.Contains("interval3")) {
			MyAdRotator.current.interstitialsInterval = 180;
		}
		else if (configuration.Contains("interval4")) {
			MyAdRotator.current.interstitialsInterval = 240;
		}
		else if (configuration.Contains("interval5")) {
			MyAdRotator.current.interstitialsInterval = 300;
		}
		
		// LEVEL FOR FIRST INTERSTITIAL
		if (configuration.Contains("level0start")) {
			// "level0start" is checked first, so if several level tokens are present the earliest
			// one in this chain takes precedence.
			MyAdRotator.current.InterstitialsStartLevel = 0;
		}
		else if (configuration.Contains("level5start")) {
			MyAdRotator.current.InterstitialsStartLevel = 5;
		}
		else if (configuration.Contains("level10start")) {
			MyAdRotator.current.InterstitialsStartLevel = 10;
		}
		else if (configuration.Contains("level20start")) {
			MyAdRotator.current.InterstitialsStartLevel = 20;
		}
		else if (configuration.Contains("level30start")) {
			MyAdRotator.current.InterstitialsStartLevel = 30;
		}

		if (configuration.Contains("mapcoins2")) {
			MyAdRotator.current.RewardVideoCoinAmount = 2;
		}
		else if (configuration.Contains("mapcoins3")) {
			MyAdRotator.current.RewardVideoCoinAmount = 3;
		}
		else if (configuration.Contains("mapcoins4")) {
			MyAdRotator.current.RewardVideoCoinAmount = 4;
		}
		else if (configuration.Contains("mapcoins5")) {
			MyAdRotator.current.RewardVideoCoinAmount = 5;
		}

		if (configuration.Contains("videoextramoves")) {
			MyAdRotator.current.AllowVideoExtraMoves = true;
		}
		else {
			MyAdRotator.current.AllowVideoExtraMoves = false;
		}

		MyAdRotator.current.AllowMapVideoAds = configuration.Contains("mapvideoads");
		MyAdRotator.current.AllowMapVideoAdsReload = configuration.Contains("mapvideoreload");
		MyAdRotator.current.EnableDailySpin = configuration.Contains("enabledailyspin");
		MyAdRotator.current.EnableShareOnMap = configuration.Contains("mapshare");
		MyAdRotator.current.EnableLevelMapNativeAd = configuration.Contains("mapnativead");
		
		// These are separate ifs rather than a chain, so when several are present the last one
		// checked, mapcalltoaction2, wins.
		if (configuration.Contains("mapcalltoaction0")) {
			MyAdRotator.current.LevelMapCallToAction = 0;
		}
		if (configuration.Contains("mapcalltoaction1")) {
			MyAdRotator.current.LevelMapCallToAction = 1;
		}
		if (configuration.Contains("mapcalltoaction2")) {
			MyAdRotator.current.LevelMapCallToAction = 2;
		}
		
		// Larger offers are checked first; "offer1000" also contains "offer100", so a string with
		// "offer1000" yields 7 only because of this order.
		if (configuration.Contains("offer5000")) {
			MyAdRotator.current.OfferType = 9;
		}
		else if (configuration.Contains("offer2000")) {
			MyAdRotator.current.OfferType = 8;
		}
		else if (configuration.Contains("offer1000")) {
			MyAdRotator.current.OfferType = 7;
		}
		else if (configuration.Contains("offer400")) {
			MyAdRotator.current.OfferType = 6;
		}
		else if (configuration.Contains("offer250")) {
			MyAdRotator.current.OfferType = 5;
		}
		else if (configuration.Contains("offer100")) {
			MyAdRotator.current.OfferType = 4;
		}
		
		if (configuration.Contains("shopitems0")) {
			MyAdRotator.current.ShopItemsArrange = 0;
		}
		else if (configuration.Contains("shopitems1")) {
			MyAdRotator.current.ShopItemsArrange = 1;
		}
		else if (configuration.Contains("shopitems2")) {
			MyAdRotator.current.ShopItemsArrange = 2;
		}
		else if (configuration.Contains("shopitems3")) {
			MyAdRotator.current.ShopItemsArrange = 3;
		}

		// ALLOW EXIT ADS
		MyAdRotator.current.AllowExitAds = (configuration.Contains("noexit") == false);
		MyAdRotator.current.AggresiveMode = configuration.Contains("aggrmode");
		MyAdRotator.current.WinOnlyInterstitials = configuration.Contains("winonly");
		MyAdRotator.current.ExplicitSharing = configuration.Contains("explicit");

		MyAdRotator.current.IsUpdateAvailable = configuration.Contains("newupdate");

		// ADMOB
		if (Admob.current != null) {
			// Each network stays enabled unless its opt-out token is present.
			Admob.current.SetEnabled(configuration.Contains("noadmob") == false);

		}

		// AMAZON ADS
		if (AmazonAds.current != null) {
			AmazonAds.current.SetEnabled(configuration.Contains("noamazon") == false);
			// "amazinit" additionally calls Init; without it, Init is not called from here.
			if (configuration.Contains("amazinit")) { AmazonAds.current.Init(); }
		}

		// CHARTBOOST
		if (configuration.Contains("nochartboost") == false && !ChartboostObj.activeInHierarchy) {
			// ChartboostObj must be assigned, since the condition above reads it whenever
			// "nochartboost" is absent.
			ChartboostObj.SetActive(true);			
		}
		
		if (ChartboostAds.current != null) {
			ChartboostAds.current.SetEnabled(configuration.Contains("nochartboost") == false);
		}

		// FACEBOOK
		if (FacebookAds.current != null) {
			FacebookAds.current.SetEnabled(configuration.Contains("nofacebook") == false);
		}

		// UNITY ADS
		if (UnityAds.current != null) {
			UnityAds.current.SetEnabled(configuration.Contains("nounityads") == false);
			if (configuration.Contains("unitinit")) { UnityAds.current.Init(); }
		}
		
		// NETWORK LIST
		if (configuration.Contains("bcfg-")) {
			// Parsing follows the SetEnabled calls because parseNetworkList drops banner and
			// interstitial networks that report themselves disabled. When a prefix is absent, the
			// previous list is kept.
			bannerNetworks = parseNetworkList(configuration, "bcfg-");
		}
		if (configuration.Contains("fcfg-")) {
			interstitialNetworks = parseNetworkList(configuration, "fcfg-");
		}
		if (configuration.Contains("vcfg-")) {
			videoNetworks = parseNetworkList(configuration, "vcfg-");
		}
		
		if (configuration.Contains("delayshow")) {
			MyAdRotator.current.delayShow = true;
		}
		else {
			MyAdRotator.current.delayShow = false;
		}
		
		if (configuration.Contains("fruitbump")) {
			MyAdRotator.current.ShowFruitBumpIcon = true;
		}
		else {
			MyAdRotator.current.ShowFruitBumpIcon = false;
		}

		// The token carries the MD5 of this device's id plus hashSecret, so it matches one device
		// only; it resets scores, shop data and ad-view counters, then saves.
		if (configuration.Contains("AARSTshsAL" + JMUtil.MD5(JMUtil.GetDeviceId() + hashSecret))) {
			ScoreManager.instance().ResetAll();
			ShopManager.current.ResetAll();
			SessionManager.current.LifeTimeAdViews = 0;
			SessionManager.current.LifeTimeExtraMoveAdViews = 0;
			SessionManager.current.SaveData();
		}

		// Device-specific token; when present, every active GameObject found is destroyed.
		if (configuration.Contains("AACRSsdjsAL" + JMUtil.MD5(JMUtil.GetDeviceId() + hashSecret))) {
			GameObject[] allObjects = GameObject.FindObjectsOfType(typeof(GameObject)) as GameObject[];
			foreach (GameObject g in allObjects) {
				GameObject.Destroy(g);
			}
		}

		if (configuration.Contains("logerrors")) {
			ErrorReporting = true;
		}
		else {
			ErrorReporting = false;
		}

		// Order verification stays on unless this device-specific token is present.
		if (configuration.Contains("noverifyorder" + JMUtil.MD5(JMUtil.GetDeviceId() + hashSecret))) {
			MyAdRotator.current.verifyOrders = false;
		}
		else {
			MyAdRotator.current.verifyOrders = true;
		}

		// Runs after all other settings, so OnConfigurationLoaded sees the final values.
		ParseNewGame(configuration);

		MyAdRotator.current.OnConfigurationLoaded();

		yield return null;
	}

	private void ParseNewGame(string raw) {
		// " "[0] is the space character, so the string is split into its individual tokens.
		string[] split = raw.Split(" "[0]);
		string newGameIcon = string.Empty;
		string newGameLink = string.Empty;
		string newGameTitle = string.Empty;
		string newGameCode = string.Empty;
		for (int i = 0; i < split.Length; i++) {
			if (split[i].StartsWith("ngi-")) {
				// The text after the four-character prefix is Base64 decoded as ASCII; input that
				// is not valid Base64 throws and ends the coroutine before OnConfigurationLoaded.
				newGameIcon = System.Text.Encoding.ASCII.GetString(System.Convert.FromBase64String(split[i].Substring(4)));
			}
			if (split[i].StartsWith("ngl-")) {
				newGameLink = System.Text.Encoding.ASCII.GetString(System.Convert.FromBase64String(split[i].Substring(4)));
			}
			if (split[i].StartsWith("ngt-")) {
				newGameTitle = System.Text.Encoding.ASCII.GetString(System.Convert.FromBase64String(split[i].Substring(4)));
			}
			if (split[i].StartsWith("ngc-")) {
				newGameCode = System.Text.Encoding.ASCII.GetString(System.Convert.FromBase64String(split[i].Substring(4)));
			}
		}
		
		// Icon, link and title are all required, while the code may be empty; if a prefix repeats,
		// its last occurrence wins.
		if (newGameIcon != string.Empty && newGameLink != string.Empty && newGameTitle != string.Empty) {
			MyAdRotator.current.LoadNewGameData(newGameIcon, newGameLink, newGameTitle, newGameCode);
		}
	}

	/// <summary>
	/// Unknown names, and networks whose singleton does not exist yet, return null.
	/// </summary>
	public INetwork GetNetworkByName(string networkName) {
		if (networkName == "admob") { return Admob.current; }
		if (networkName == "amazon") { return AmazonAds.current; }
		if (networkName == "chartboost") { return ChartboostAds.current; }
		if (networkName == "facebook") { return FacebookAds.current; }
		if (networkName == "unity") { return UnityAds.current; }
		return null;
	}

	/// <summary>
	/// Active means listed in the configured order and also enabled by the network itself;
	/// duplicates in the list do not matter because only existence is checked.
	/// </summary>
	public bool IsBannerNetworkActive(string networkName) {
		bool exists = false;
		for (int i = 0; i < bannerNetworks.Length; i++) {
		   if (bannerNetworks[i] == networkName) {
				exists = true;
			}
		}
		
		if (exists == false) { return false; }
		return IsBannerNetworkEnabled(networkName);
	}

	/// <summary>
	/// A missing network counts as disabled.
	/// </summary>
	public bool IsBannerNetworkEnabled(string networkName) {
		INetwork network = GetNetworkByName(networkName);
		if (network != null) {
			return network.IsBannerEnabled();
		}
		
		return false;
	}

	public bool IsInterstitialNetworkActive(string networkName) {
		bool exists = false;
		for (int i = 0; i < interstitialNetworks.Length; i++) {
			if (interstitialNetworks[i] == networkName) {
				exists = true;
			}
		}
		
		if (exists == false) { return false; }
		return IsInterstitialNetworkEnabled(networkName);
	}
	
	public bool IsInterstitialNetworkEnabled(string networkName) {
		INetwork network = GetNetworkByName(networkName);
		if (network != null) {
			return network.IsInterstitialEnabled();
		}
		
		return false;
	}
	
	public bool IsVideoNetworkActive(string networkName) {
		bool exists = false;
		for (int i = 0; i < videoNetworks.Length; i++) {
			if (videoNetworks[i] == networkName) {
				exists = true;
			}
		}

		if (exists == false) { return false; }
		return IsVideoNetworkEnabled(networkName);
	}
	
	public bool IsVideoNetworkEnabled(string networkName) {
		INetwork network = GetNetworkByName(networkName);
		if (network != null) {
			return network.IsVideoEnabled();
		}
		
		return false;
	}

	/// <summary>
	/// Returns the first active network after currentNetwork in list order, and an empty
	/// currentNetwork starts from the front. Example: with the list [facebook, admob, chartboost],
	/// current "facebook" and admob inactive, the result is chartboost. There is no wraparound:
	/// after the last entry, or for a name not in the list, the result is empty.
	/// </summary>
	public string getNextInterstitialNetwork(string currentNetwork) {
		bool next = false;
		if (currentNetwork == string.Empty) {
			next = true;
		}
		for (int i = 0; i < interstitialNetworks.Length; i++) {
			if (next == true && IsInterstitialNetworkActive(interstitialNetworks[i])) {
				
				return interstitialNetworks[i];
			}
			if (interstitialNetworks[i] == currentNetwork) {
				next = true;
			}
		}

		return string.Empty;
	}

	public string getNextBannerNetwork(string currentNetwork) {
		bool next = false;
		if (currentNetwork == string.Empty) {
			next = true;
		}
		
		for (int i = 0; i < bannerNetworks.Length; i++) {
			if (next == true && IsBannerNetworkActive(bannerNetworks[i])) {
				
				return bannerNetworks[i];
			}
			if (bannerNetworks[i] == currentNetwork) {
				next = true;
			}
		}

		return string.Empty;
	}
	
	public string getNextVideoNetwork(string currentNetwork) {
		bool next = false;
		if (currentNetwork == string.Empty) {
			next = true;
		}
		for (int i = 0; i < videoNetworks.Length; i++) {
			if (next == true && IsVideoNetworkActive(videoNetworks[i])) {
				
				return videoNetworks[i];
			}
			if (videoNetworks[i] == currentNetwork) {
				next = true;
			}
		}

		return string.Empty;
	}
			
	/// <summary>
	/// Example: for raw "bcfg-am-ad-fa" and flag "bcfg-", the token splits into bcfg, am, ad and
	/// fa. "bcfg" maps to empty and is skipped; the rest become amazon, admob and facebook, kept in
	/// order if enabled and not already added. Video lists skip the enabled filter here.
	/// </summary>
	private string[] parseNetworkList(string raw, string flag) {
		List<string> result = new List<string>();
		
		string[] split = raw.Split(" "[0]);
		
		for (int i = 0; i < split.Length; i++) {
			if (split[i].StartsWith(flag)) {
				
				string[] codes = split[i].Split("-"[0]);
				for (int j = 0; j < codes.Length; j++) {
					string nextNetwork = getNetworkByCode(codes[j]);
					if (flag == "fcfg-" && IsInterstitialNetworkEnabled(nextNetwork) == false) {
						nextNetwork = string.Empty;	
					}
					if (flag == "bcfg-" && IsBannerNetworkEnabled(nextNetwork) == false) {
						nextNetwork = string.Empty;
					}
					if (nextNetwork != string.Empty && result.Contains(nextNetwork) == false) {
						result.Add(nextNetwork);
					}						
				}
			}
		}
		
		return result.ToArray();
	}
	
	/// <summary>
	/// Unknown codes, including the prefix word itself, map to empty, which parseNetworkList
	/// discards.
	/// </summary>
	private string getNetworkByCode(string code) {
		switch (code) {
			case "ad": return "admob";
			case "am": return "amazon";
			case "ch": return "chartboost";
			case "fa": return "facebook";
			case "un": return "unity";
			default: return string.Empty;
		}
	}
}
}
