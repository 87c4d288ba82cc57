// Stands in for the Google Mobile Ads (AdMob) Unity plugin, namespace GoogleMobileAds.Api: only the members
// Admob.cs calls. Loads succeed at once unless MobileAds.FailLoads; shown ads print "[ad] admob <kind> shown".
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public static class MobileAds
	{
		// Test switch: every load fails.
		public static bool FailLoads;

		internal static void Load(object sender, ref bool loaded, EventHandler<EventArgs> onLoaded, EventHandler<AdFailedToLoadEventArgs> onFailed)
		{
			loaded = !FailLoads;
			if (loaded) { if (onLoaded != null) onLoaded(sender, EventArgs.Empty); }
			else if (onFailed != null) onFailed(sender, new AdFailedToLoadEventArgs());
		}
	}

	public class AdFailedToLoadEventArgs : EventArgs { }

	public class Reward : EventArgs { }

	public enum AdPosition { Top, Bottom }

	public class AdSize
	{
		public static readonly AdSize SmartBanner = new AdSize();
	}

	public class AdRequest
	{
		public List<string> TestDevices { get; private set; }

		AdRequest() { TestDevices = new List<string>(); }

		public class Builder
		{
			public AdRequest Build() { return new AdRequest(); }
		}
	}

	public class BannerView
	{
		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		bool loaded;

		public BannerView(string adUnitId, AdSize adSize, AdPosition position) { }

		public void LoadAd(AdRequest request)
		{
			MobileAds.Load(this, ref loaded, OnAdLoaded, OnAdFailedToLoad);
			if (loaded) Debug.Log("[ad] admob banner shown");
		}

		public void Destroy() { loaded = false; }
	}

	public class InterstitialAd
	{
		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		bool loaded;

		public InterstitialAd(string adUnitId) { }

		public void LoadAd(AdRequest request) { MobileAds.Load(this, ref loaded, OnAdLoaded, OnAdFailedToLoad); }

		public bool IsLoaded() { return loaded; }

		// Shown and closed at once; an interstitial is used up by showing it.
		public void Show()
		{
			if (!loaded) return;
			loaded = false;
			Debug.Log("[ad] admob interstitial shown");
		}

		public void Destroy() { loaded = false; }
	}

	public class RewardBasedVideoAd
	{
		public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();

		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<Reward> OnAdRewarded;
		bool loaded;

		public void LoadAd(AdRequest request, string adUnitId) { MobileAds.Load(this, ref loaded, OnAdLoaded, OnAdFailedToLoad); }

		public bool IsLoaded() { return loaded; }

		// Plays to the end: the reward, then closed.
		public void Show()
		{
			if (!loaded) return;
			loaded = false;
			Debug.Log("[ad] admob video shown");
			if (OnAdRewarded != null) OnAdRewarded(this, new Reward());
		}
	}
}
