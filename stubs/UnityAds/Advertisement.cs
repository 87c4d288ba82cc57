// Stands in for the Unity Ads SDK (zones era), namespace UnityEngine.Advertisements: only the members
// UnityAds.cs calls. After Initialize every zone is ready unless Advertisement.FailLoads; Show prints
// "[ad] unity <kind> shown" and closes with ShowResult.Finished (a rewarded zone's video watched to the end).
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		// Test switch: no zone ever gets an ad.
		public static bool FailLoads;

		public static bool isInitialized { get; private set; }

		public static void Initialize(string appId) { isInitialized = true; }

		public static bool IsReady(string zoneId) { return isInitialized && !FailLoads; }

		public static void Show(string zoneId, ShowOptions options)
		{
			if (!IsReady(zoneId)) return;
			// The game's dashboard has the default zones: "rewardedVideoZone" is the rewarded one.
			Debug.Log("[ad] unity " + (zoneId.StartsWith("rewarded") ? "video" : "interstitial") + " shown");
			if (options != null && options.resultCallback != null) options.resultCallback(ShowResult.Finished);
		}
	}
}
