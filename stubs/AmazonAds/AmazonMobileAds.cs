// Stands in for the Amazon Mobile Ads Unity plugin, namespace com.amazon.mas.cpt.ads: only the members
// AmazonAds.cs calls. Loads succeed at once unless AmazonMobileAdsImpl.FailLoads; a shown ad prints
// "[ad] amazon <kind> shown" (an interstitial then closes).
using UnityEngine;

namespace com.amazon.mas.cpt.ads
{
	public enum AdType { FLOATING, INTERSTITIAL }

	public enum Dock { TOP, BOTTOM }

	public class Placement
	{
		public Dock Dock;
	}

	public class Ad
	{
		public AdType AdType;
	}

	public delegate void AdDelegate(Ad ad);

	public class AmazonMobileAdsImpl
	{
		// Test switch: every load fails.
		public static bool FailLoads;

		public static AmazonMobileAdsImpl Instance { get; } = new AmazonMobileAdsImpl();

		event AdDelegate adLoaded, adFailedToLoad;
		Ad interstitial;
		bool interstitialReady;

		public void SetApplicationKey(string key) { }
		public void EnableTesting(bool enable) { }

		public void AddAdLoadedListener(AdDelegate listener) { adLoaded += listener; }
		public void RemoveAdLoadedListener(AdDelegate listener) { adLoaded -= listener; }
		public void AddAdFailedToLoadListener(AdDelegate listener) { adFailedToLoad += listener; }
		public void RemoveAdFailedToLoadListener(AdDelegate listener) { adFailedToLoad -= listener; }

		public Ad CreateFloatingBannerAd(Placement placement) { return new Ad { AdType = AdType.FLOATING }; }

		public void LoadAndShowFloatingBannerAd(Ad ad)
		{
			if (Load(ad)) Debug.Log("[ad] amazon banner shown");
		}

		public void CloseFloatingBannerAd(Ad ad) { }

		public Ad CreateInterstitialAd()
		{
			interstitial = new Ad { AdType = AdType.INTERSTITIAL };
			interstitialReady = false;
			return interstitial;
		}

		public void LoadInterstitialAd() { interstitialReady = interstitial != null && Load(interstitial); }

		public void ShowInterstitialAd()
		{
			if (!interstitialReady) return;
			interstitialReady = false;
			Debug.Log("[ad] amazon interstitial shown");
		}

		bool Load(Ad ad)
		{
			AdDelegate listener = FailLoads ? adFailedToLoad : adLoaded;
			if (listener != null) listener(ad);
			return !FailLoads;
		}
	}
}
