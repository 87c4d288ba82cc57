using System.IO;
using GoogleMobileAds.Api;
using UnityEngine.Advertisements;
using Xunit;

namespace GameTests
{
	public class AdTests : GameTest
	{
		public override void Dispose()
		{
			MobileAds.FailLoads = false;
			Advertisement.FailLoads = false;
			base.Dispose();
		}

		// Ads: a lost level ends with an interstitial, and a won one too once the interval (60 s in this config) has passed.
		[Fact]
		public void LostAndWonLevelsEndWithAnInterstitial()
		{
			ReachLevel(5);
			PlayLevel(5);
			GameManager.current.OnMissionFailed(false); // the game's own entry for a lost level (as a bomb going off calls it)
			Assert.Contains("[ad] facebook interstitial shown", Do("wait 8"));
			Do("tap Retry", "wait 5", "tap Play", "wait 50");
			RateTests.Win();
			Assert.Contains("[ad] facebook interstitial shown", Do("wait 10"));
		}

		// Ads: a network that fails hands over to the next, for the map's banner (AdMob to Amazon) and its coin video
		// (Unity Ads first in this config, to Chartboost); the video pays the config's 4 coins.
		[Fact]
		public void AFailingNetworkHandsOverToTheNext()
		{
			Directory.CreateDirectory(ServerData);
			File.WriteAllText(Path.Combine(ServerData, "adconfig.txt"), "bcfg-ad-am fcfg-fa vcfg-un-ch mapcoins4 mapvideoads unitinit");
			MobileAds.FailLoads = true;
			Advertisement.FailLoads = true;
			string o = Boot() + Do("tap Play", "wait 2", "tap SkipButton", "wait 3");
			Assert.Contains("[ad] amazon banner shown", o);
			Assert.DoesNotContain("[ad] admob banner shown", o);
			o = Do("click VideoAd", "wait 3");
			Assert.Contains("[ad] chartboost video shown", o);
			Assert.DoesNotContain("[ad] unity", o);
			Assert.Equal(4, ShopManager.current.GetCoins());
			File.WriteAllText(Path.Combine(ServerData, "adconfig.txt"), "bcfg-ad-am fcfg-fa vcfg-un-ch mapcoins4 unitinit");
			Boot();
			Assert.Contains("no button VideoAd", Do("tap Play", "wait 2", "tap SkipButton", "wait 3", "click VideoAd"));
		}

		// Ads: the cross-promotion icon from the config shows on the map and opens its link, then stays away for that game.
		[Fact]
		public void CrossPromotionIconOpensItsLinkOnce()
		{
			Boot();
			Do("tap Play", "wait 2", "tap SkipButton", "wait 3");
			Assert.True(NativeAdLevelMap.current.NewGameObject.activeSelf);
			Assert.NotNull(NativeAdLevelMap.current.NewGameIcon.sprite);
			Assert.Contains("OpenURL: appstore://com.example.crosspromo", Do("click NewGame"));
			Boot();
			Do("tap Play", "wait 2", "tap SkipButton", "wait 3");
			Assert.False(NativeAdLevelMap.current.NewGameObject.activeSelf);
		}
	}
}
