/*
 * Wraps Audience Network banners and interstitials behind INetwork. A banner view is built once
 * and loaded again on each CreateBanner, and it goes on screen only when its load callback fires,
 * docked at the rotator's BannerAlign; hiding disposes it. Interstitial loads and failures report
 * "facebook-*" strings to MyAdRotator.current.OnAdEvent, and ShowInterstitial clears the readiness
 * flag. Init does nothing, so no call order is needed before a request.
 */
using UnityEngine;
using AudienceNetwork;

namespace Elreno.Adrotator {
    /// <summary>
    /// Facebook Audience Network adapter: banner and interstitial. Like Amazon, readiness of the
    /// interstitial is the InterstitialLoaded flag kept by MyAdRotator.
    /// </summary>
    class FacebookAds : MonoBehaviour, INetwork {

        public static FacebookAds current = null;
        void Awake() {
            if (current == null) {
                current = this;
            }
        }

        AdView adView;
        InterstitialAd interstitialAd;

        public bool isEnabled = true;
        public bool InterstitialLoaded = false;

        public string GetName() {
            return "facebook";
        }

        public void SetEnabled(bool enabled) {
            this.isEnabled = enabled;
        }

        /// <summary>
        /// The SDK needs no setup call here; each ad object carries its own placement id.
        /// </summary>
        public void Init() {
        }

        public void CreateBanner() {
            // When disabled it reports "facebook-no" at once instead of loading.
            if (!isEnabled) {
                MyAdRotator.current.OnAdEvent("facebook-no");
                return;
            }
            // The view and its callbacks are made once and reused; each later call only loads
            // again.
            if (adView == null) {
                adView = new AdView(AdRotatorAdSettings.Facebook_Android_Banner_Id, AdSize.BANNER_HEIGHT_50);
                adView.AdViewDidLoad = this.OnBannerLoaded;
                adView.AdViewDidFailWithError = this.OnBannerFailed;
            }
            adView.LoadAd();
        }

        public void HideBanner(bool hide) {
            // Only hide == true acts: the view is disposed and nulled, so the next CreateBanner
            // builds a new one.
            if (hide && adView != null) {
                adView.Dispose();
                adView = null;
            }
        }

        /// <summary>
        /// A new ad object replaces the old one for every load, as the SDK's ads are single use.
        /// </summary>
        public void RequestInterstitial() {
            // An interstitial that loaded but has not been shown yet is kept.
            if (IsInterstitialReady())
                return;
            // The previous ad object is released before its field is overwritten.
            if (interstitialAd != null)
                interstitialAd.Dispose();
            interstitialAd = new InterstitialAd(AdRotatorAdSettings.Facebook_Android_Interstitial_Id);
            interstitialAd.InterstitialAdDidLoad = this.OnInterstitialLoaded;
            interstitialAd.InterstitialAdDidFailWithError = this.OnInterstitialFailed;
            interstitialAd.LoadAd();
        }

        public void ShowInterstitial() {
            // The flag is cleared before Show, so a second call cannot show the same ad object
            // again.
            if (IsInterstitialReady()) {
                InterstitialLoaded = false;
                interstitialAd.Show();
            }
        }

        public bool IsInterstitialReady() {
            return InterstitialLoaded;
        }

        // The rotator takes no rewarded video from Facebook.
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

        /// <summary>
        /// Releases the banner view and any interstitial object.
        /// </summary>
        public void Destroy() {
            HideBanner(true);
            if (interstitialAd != null)
                interstitialAd.Dispose();
        }

        /// <summary>
        /// The banner appears only here, after its load succeeds, docked at the rotator's
        /// BannerAlign.
        /// </summary>
        public void OnBannerLoaded() {
            adView.Show(MyAdRotator.current.BannerAlign == MyAdRotator.VerticalAligns.Top ? AdPosition.TOP : AdPosition.BOTTOM);
            MyAdRotator.current.OnAdEvent("facebook-yes");
        }

        public void OnBannerFailed(string error) {
            MyAdRotator.current.OnAdEvent("facebook-no");
        }

        /// <summary>
        /// Raises the event only; this class never sets InterstitialLoaded to true itself, so
        /// readiness depends on the handler of that event.
        /// </summary>
        public void OnInterstitialLoaded() {
            MyAdRotator.current.OnAdEvent("facebook-interstitial-yes");
        }

        public void OnInterstitialFailed(string error) {
            MyAdRotator.current.OnAdEvent("facebook-interstitial-no");
        }
    }
}
