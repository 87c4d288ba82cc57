// Stands in for the Facebook Audience Network Unity SDK, namespace AudienceNetwork: only the members
// FacebookAds.cs calls. LoadAd succeeds at once unless AdSettings.FailLoads; a shown ad prints
// "[ad] facebook <kind> shown" (an interstitial then closes).
using System;
using UnityEngine;

namespace AudienceNetwork
{
	public static class AdSettings
	{
		// Test switch: every load fails with "No fill".
		public static bool FailLoads;

		internal static void Load(Action loaded, Action<string> failed)
		{
			if (!FailLoads) { if (loaded != null) loaded(); }
			else if (failed != null) failed("No fill");
		}
	}

	public enum AdSize { BANNER_HEIGHT_50, BANNER_HEIGHT_90, RECTANGLE_HEIGHT_250 }

	public enum AdPosition { TOP, BOTTOM }

	public class AdView : IDisposable
	{
		public Action AdViewDidLoad;
		public Action<string> AdViewDidFailWithError;
		bool loaded;

		public AdView(string placementId, AdSize size) { }

		public void LoadAd()
		{
			// Loaded first, since the listener shows the view from AdViewDidLoad.
			loaded = !AdSettings.FailLoads;
			AdSettings.Load(AdViewDidLoad, AdViewDidFailWithError);
		}

		public bool Show(AdPosition position)
		{
			if (loaded) Debug.Log("[ad] facebook banner shown");
			return loaded;
		}

		public void Dispose() { loaded = false; }
	}

	public class InterstitialAd : IDisposable
	{
		public Action InterstitialAdDidLoad;
		public Action<string> InterstitialAdDidFailWithError;
		bool loaded;

		public InterstitialAd(string placementId) { }

		public void LoadAd()
		{
			loaded = !AdSettings.FailLoads;
			AdSettings.Load(InterstitialAdDidLoad, InterstitialAdDidFailWithError);
		}

		public bool Show()
		{
			if (!loaded) return false;
			loaded = false;
			Debug.Log("[ad] facebook interstitial shown");
			return true;
		}

		public void Dispose() { loaded = false; }
	}
}
