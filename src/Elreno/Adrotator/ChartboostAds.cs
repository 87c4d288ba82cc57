/*
 * Wraps the static Chartboost SDK behind INetwork for interstitials and rewarded videos at the
 * default location, with no banner. Requests start caching and return at once, initializing the
 * SDK on demand. The SDK's cache and failure events, subscribed only while the component is
 * enabled, come back as "chartboost-*" strings to MyAdRotator.current.OnAdEvent, and a completed
 * video pays through OnVideoReward. Readiness is asked of the SDK's cache on each call rather than
 * kept in a field.
 */
using UnityEngine;
using ChartboostSDK;

namespace Elreno.Adrotator {
    /// <summary>
    /// Chartboost adapter: interstitial and rewarded video, no banner. It sits on
    /// AdRotatorConfig.ChartboostObj, which the config activates unless "nochartboost" is set.
    /// </summary>
    class ChartboostAds : MonoBehaviour, INetwork {

        /// <summary>
        /// The first component to wake claims current; later ones leave it unchanged.
        /// </summary>
        public static ChartboostAds current = null;
        void Awake() {
            if (current == null) {
                current = this;
            }
        }

        public bool isEnabled = true;

        /// <summary>
        /// Handlers are added here and removed in OnDisable as a pair, so disabling and re-enabling
        /// the object never leaves a second subscription on the SDK's static events.
        /// </summary>
        void OnEnable() {
            Chartboost.didCacheInterstitial += this.OnInterstitialLoaded;
            Chartboost.didFailToLoadInterstitial += this.OnInterstitialFailed;
            Chartboost.didCacheRewardedVideo += this.OnVideoLoaded;
            Chartboost.didFailToLoadRewardedVideo += this.OnVideoFailed;
            Chartboost.didCompleteRewardedVideo += this.OnVideoReward;
        }

        void OnDisable() {
            Chartboost.didCacheInterstitial -= this.OnInterstitialLoaded;
            Chartboost.didFailToLoadInterstitial -= this.OnInterstitialFailed;
            Chartboost.didCacheRewardedVideo -= this.OnVideoLoaded;
            Chartboost.didFailToLoadRewardedVideo -= this.OnVideoFailed;
            Chartboost.didCompleteRewardedVideo -= this.OnVideoReward;
        }

        public string GetName() {
            return "chartboost";
        }

        public void SetEnabled(bool enabled) {
            this.isEnabled = enabled;
        }

        /// <summary>
        /// Creates the SDK once; later calls find it initialized and do nothing.
        /// </summary>
        public void Init() {
            if (!Chartboost.isInitialized())
                Chartboost.CreateWithAppId(AdRotatorAdSettings.Chartboost_Android_App_Id, AdRotatorAdSettings.Chartboost_Android_App_Signature);
        }

        public void CreateBanner() {
        }

        public void HideBanner(bool hide) {
        }

        /// <summary>
        /// A cached interstitial is kept rather than fetched again; otherwise the outcome arrives
        /// later through didCacheInterstitial or didFailToLoadInterstitial.
        /// </summary>
        public void RequestInterstitial() {
            if (IsInterstitialReady())
                return;
            Init();
            Chartboost.cacheInterstitial(CBLocation.Default);
        }

        /// <summary>
        /// With nothing cached the call does nothing and raises no event.
        /// </summary>
        public void ShowInterstitial() {
            if (IsInterstitialReady())
                Chartboost.showInterstitial(CBLocation.Default);
        }

        public bool IsInterstitialReady() {
            return Chartboost.hasInterstitial(CBLocation.Default);
        }

        public void RequestVideo() {
            if (IsVideoReady())
                return;
            Init();
            Chartboost.cacheRewardedVideo(CBLocation.Default);
        }

        public bool IsVideoReady() {
            return Chartboost.hasRewardedVideo(CBLocation.Default);
        }

        public void ShowVideo() {
            if (IsVideoReady())
                Chartboost.showRewardedVideo(CBLocation.Default);
        }

        /// <summary>
        /// There is no banner support, so the banner methods are empty and this stays false even
        /// while the network is enabled.
        /// </summary>
        public bool IsBannerEnabled() {
            return false;
        }

        public bool IsInterstitialEnabled() {
            return isEnabled;
        }

        public bool IsVideoEnabled() {
            return isEnabled;
        }

        public void Destroy() {
        }

        public void OnInterstitialLoaded(CBLocation location) {
            MyAdRotator.current.OnAdEvent("chartboost-interstitial-yes");
        }

        public void OnInterstitialFailed(CBLocation location, CBImpressionError error) {
            MyAdRotator.current.OnAdEvent("chartboost-interstitial-no");
        }

        public void OnVideoLoaded(CBLocation location) {
            MyAdRotator.current.OnAdEvent("chartboost-video-yes");
        }

        public void OnVideoFailed(CBLocation location, CBImpressionError error) {
            MyAdRotator.current.OnAdEvent("chartboost-video-no");
        }

        /// <summary>
        /// The SDK's own reward amount is ignored; every completed video pays the configured
        /// RewardPerVideo.
        /// </summary>
        public void OnVideoReward(CBLocation location, int reward) {
            MyAdRotator.current.OnVideoReward(AdRotatorAdSettings.RewardPerVideo);
        }
    }
}
