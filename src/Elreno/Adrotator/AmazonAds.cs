using UnityEngine;
using com.amazon.mas.cpt.ads;

namespace Elreno.Adrotator {
    /// <summary>
    /// Amazon Mobile Ads adapter: floating banner and interstitial. The SDK is set up on the first
    /// use, or early by the config's "amazinit". Readiness of the interstitial is the
    /// InterstitialLoaded flag, which MyAdRotator keeps from the "amazon-interstitial-*" events.
    /// </summary>
    class AmazonAds : MonoBehaviour, INetwork {

        public static AmazonAds current = null;
        void Awake() {
            if (current == null) {
                current = this;
            }
        }

        AmazonMobileAdsImpl mobileAds;
        Ad bannerAd;

        public bool isEnabled = true;
        public bool InterstitialLoaded = false;

        public string GetName() {
            return "amazon";
        }

        public void SetEnabled(bool enabled) {
            this.isEnabled = enabled;
        }

        public void Init() {
            if (mobileAds != null)
                return;
            mobileAds = AmazonMobileAdsImpl.Instance;
            mobileAds.SetApplicationKey(AdRotatorAdSettings.Amazon_Android_App_Key);
            mobileAds.EnableTesting(AdRotatorAdSettings.Amazon_Test_Mode);
            mobileAds.AddAdLoadedListener(this.OnAdLoaded);
            mobileAds.AddAdFailedToLoadListener(this.OnAdFailed);
        }

        public void CreateBanner() {
            if (!isEnabled) {
                MyAdRotator.current.OnAdEvent("amazon-no");
                return;
            }
            Init();
            if (bannerAd == null) {
                Placement placement = new Placement();
                placement.Dock = MyAdRotator.current.BannerAlign == MyAdRotator.VerticalAligns.Top ? Dock.TOP : Dock.BOTTOM;
                bannerAd = mobileAds.CreateFloatingBannerAd(placement);
            }
            mobileAds.LoadAndShowFloatingBannerAd(bannerAd);
        }

        public void HideBanner(bool hide) {
            if (hide && bannerAd != null) {
                mobileAds.CloseFloatingBannerAd(bannerAd);
                bannerAd = null;
            }
        }

        public void RequestInterstitial() {
            if (IsInterstitialReady())
                return;
            Init();
            mobileAds.CreateInterstitialAd();
            mobileAds.LoadInterstitialAd();
        }

        /// <summary>
        /// A shown interstitial is used up, so the flag drops until the next load.
        /// </summary>
        public void ShowInterstitial() {
            if (IsInterstitialReady()) {
                InterstitialLoaded = false;
                mobileAds.ShowInterstitialAd();
            }
        }

        public bool IsInterstitialReady() {
            return InterstitialLoaded;
        }

        // Amazon serves no rewarded video.
        public void RequestVideo() {
        }

        public bool IsVideoReady() {
            return false;
        }

        public void ShowVideo() {
        }

        public bool IsBannerEnabled() {
            return isEnabled;
        }

        public bool IsInterstitialEnabled() {
            return isEnabled;
        }

        public bool IsVideoEnabled() {
            return false;
        }

        public void Destroy() {
            HideBanner(true);
        }

        /// <summary>
        /// The SDK outlives scene loads, so the listeners go with this object.
        /// </summary>
        void OnDestroy() {
            if (mobileAds != null) {
                mobileAds.RemoveAdLoadedListener(this.OnAdLoaded);
                mobileAds.RemoveAdFailedToLoadListener(this.OnAdFailed);
            }
        }

        public void OnAdLoaded(Ad ad) {
            MyAdRotator.current.OnAdEvent(ad.AdType == AdType.FLOATING ? "amazon-yes" : "amazon-interstitial-yes");
        }

        public void OnAdFailed(Ad ad) {
            MyAdRotator.current.OnAdEvent(ad.AdType == AdType.FLOATING ? "amazon-no" : "amazon-interstitial-no");
        }
    }
}
