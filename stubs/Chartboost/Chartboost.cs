// Stands in for the Chartboost Unity SDK, namespace ChartboostSDK: only the members ChartboostAds.cs and
// LevelMapUIManager call. Caching succeeds at once unless Chartboost.FailLoads; a shown ad prints
// "[ad] chartboost <kind> shown" and closes; a rewarded video reports its reward before it closes.
using System;
using UnityEngine;

namespace ChartboostSDK
{
	public enum CBImpressionError { NoAdFound }

	public class CBLocation
	{
		public static readonly CBLocation Default = new CBLocation("Default");
		readonly string name;
		CBLocation(string name) { this.name = name; }
		public override string ToString() { return name; }
	}

	public static class Chartboost
	{
		// Test switch: every cache request fails with NoAdFound.
		public static bool FailLoads;

		public static event Action<CBLocation> didCacheInterstitial;
		public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial;
		public static event Action<CBLocation> didCacheRewardedVideo;
		public static event Action<CBLocation, CBImpressionError> didFailToLoadRewardedVideo;
		public static event Action<CBLocation, int> didCompleteRewardedVideo;

		static bool initialized, interstitialCached, videoCached, viewVisible;

		public static void CreateWithAppId(string appId, string appSignature) { initialized = true; }

		public static bool isInitialized() { return initialized; }

		public static bool isAnyViewVisible() { return viewVisible; }

		public static void cacheInterstitial(CBLocation location)
		{
			interstitialCached = !FailLoads;
			if (interstitialCached) { if (didCacheInterstitial != null) didCacheInterstitial(location); }
			else if (didFailToLoadInterstitial != null) didFailToLoadInterstitial(location, CBImpressionError.NoAdFound);
		}

		public static bool hasInterstitial(CBLocation location) { return interstitialCached; }

		public static void showInterstitial(CBLocation location)
		{
			if (!interstitialCached) return;
			interstitialCached = false;
			viewVisible = true;
			Debug.Log("[ad] chartboost interstitial shown");
			// viewVisible is reset before the call returns, so isAnyViewVisible never reports true
			// outside it, while in Chartboost it stays true as long as an ad is on screen.
			viewVisible = false;
		}

		public static void cacheRewardedVideo(CBLocation location)
		{
			videoCached = !FailLoads;
			if (videoCached) { if (didCacheRewardedVideo != null) didCacheRewardedVideo(location); }
			else if (didFailToLoadRewardedVideo != null) didFailToLoadRewardedVideo(location, CBImpressionError.NoAdFound);
		}

		public static bool hasRewardedVideo(CBLocation location) { return videoCached; }

		public static void showRewardedVideo(CBLocation location)
		{
			if (!videoCached) return;
			videoCached = false;
			viewVisible = true;
			Debug.Log("[ad] chartboost video shown");
			// The reward is always 1 in this stub, where Chartboost passes the reward amount set
			// up for the ad.
			if (didCompleteRewardedVideo != null) didCompleteRewardedVideo(location, 1);
			viewVisible = false;
		}
	}
}
