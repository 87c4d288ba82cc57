/*
 * Implements the AdMob side of the rotator's INetwork contract. It creates and loads a smart
 * banner, an interstitial and the shared rewarded video object, and turns each SDK load callback
 * into a fixed string event sent to MyAdRotator.current.OnAdEvent. Ad unit ids come from
 * AdRotatorAdSettings, and every request gets the optional TestDevices entries. CreateBanner must
 * run before Refresh has any effect. The Show methods play only ads the SDK already reports as
 * loaded, so the matching Request call has to come first.
 */
using System;
using UnityEngine;
using GoogleMobileAds.Api;

namespace Elreno.Adrotator {
    class Admob : MonoBehaviour, INetwork {

        public static Admob current = null;
        /// <summary>
        /// The first instance to wake becomes Admob.current; later instances leave it unchanged and
        /// are not destroyed here.
        /// </summary>
        void Awake() {
            if (current == null) {
                current = this;
            }
        }

        BannerView bannerView;
        InterstitialAd interstitial;

        RewardBasedVideoAd rewardVideo;

        /// <summary>
        /// When false, CreateBanner reports a banner failure at once and IsBannerEnabled and
        /// IsInterstitialEnabled return false, so the rotator passes this network over.
        /// </summary>
        public bool isEnabled = true;

        /// <summary>
        /// Handlers are attached to the shared RewardBasedVideoAd.Instance only once; without this
        /// flag each RequestVideo would add another set and every video event would be handled
        /// several times.
        /// </summary>
        bool rewardVideoInit = false;

        /// <summary>
        /// Empty by default, in which case requests carry no test device ids.
        /// </summary>
        public string[] TestDevices = new string[0];

        public string GetName() {
            return "admob";
        }

        public void SetEnabled(bool enabled) {
            this.isEnabled = enabled;
        }

        public void Init() {
        }

        public void CreateBanner() {
            if (!isEnabled) {
                // This message is delivered synchronously and the rotator treats it as a failed
                // banner, scheduling the next banner network after one second.
                MyAdRotator.current.OnAdEvent("admob-no");
                return;
            }

            // The view is built once and reused, so later calls only reload it. Its position is
            // read from BannerAlign here, so a changed alignment applies only after DestroyBanner
            // clears the view.
            if (bannerView == null) {
                this.bannerView = new BannerView(AdRotatorAdSettings.Admob_Android_Banner_Id, AdSize.SmartBanner, GetPosition());
                // Register for ad events.
                this.bannerView.OnAdLoaded += this.OnBannerLoaded;
                this.bannerView.OnAdFailedToLoad += this.OnBannerFailed;
            }

            Refresh();
        }

        public void Refresh() {
            if (bannerView != null) {
                // A fresh request is built on every call. Nothing is loaded while no banner view
                // exists.
                AdRequest adRequest = new AdRequest.Builder().Build();
                for (int i = 0; i < TestDevices.Length; i++) {
                    adRequest.TestDevices.Add(TestDevices[i]);
                }
                bannerView.LoadAd(adRequest);
            }

        }

        public void DestroyBanner() {
            if (bannerView != null) {
                bannerView.Destroy();
                // Clearing the field makes the next CreateBanner build a new view with new
                // handlers instead of reusing the destroyed one.
                bannerView = null;
            }
        }

        public void HideBanner(bool hide) {
            // Only hide == true has an effect: the banner is destroyed rather than hidden, and a
            // later CreateBanner rebuilds it.
            if (hide)
                DestroyBanner();
        }

        /// <summary>
        /// An already loaded ad is kept. Otherwise a new ad object replaces the old one, which is
        /// destroyed, dropping any pending load.
        /// </summary>
        public void RequestInterstitial() {
            if (IsInterstitialReady())
                return;
            if (interstitial != null)
                interstitial.Destroy();
            interstitial = new InterstitialAd(AdRotatorAdSettings.Admob_Android_Interstitial_Id);
            interstitial.OnAdLoaded += this.OnInterstitialLoaded;
            interstitial.OnAdFailedToLoad += this.OnInterstitialFailed;
            AdRequest adRequest = new AdRequest.Builder().Build();
            for (int i = 0; i < TestDevices.Length; i++) {
                adRequest.TestDevices.Add(TestDevices[i]);
            }
            interstitial.LoadAd(adRequest);
        }

        public void ShowInterstitial() {
            // If nothing is loaded this returns without showing anything or requesting a new ad.
            if (IsInterstitialReady()) {
                interstitial.Show();
            }


        }

        public bool IsInterstitialReady() {
            if (interstitial == null)
                return false;
            return interstitial.IsLoaded();
        }

        public void RequestVideo() {
            
            // A video that is already loaded is kept and no new request is sent.
            if (IsVideoReady())
                return;
            if (!rewardVideoInit) {
                rewardVideoInit = true;
                // Unlike the interstitial, the video object is a shared instance, so the ad unit
                // id is supplied with each LoadAd call.
                rewardVideo = RewardBasedVideoAd.Instance;
                rewardVideo.OnAdLoaded += this.OnVideoLoaded;
                rewardVideo.OnAdFailedToLoad += this.OnVideoFailed;
                rewardVideo.OnAdRewarded += this.OnVideoReward;
            }

            AdRequest adRequest = new AdRequest.Builder().Build();
            for (int i = 0; i < TestDevices.Length; i++) {
                adRequest.TestDevices.Add(TestDevices[i]);
            }
            rewardVideo.LoadAd(adRequest, AdRotatorAdSettings.Admob_Android_Video_Id);
        }

        public bool IsVideoReady() {
            if (rewardVideo == null)
                return false;
            return rewardVideo.IsLoaded();
        }

        public void ShowVideo() {
            if (IsVideoReady())
                rewardVideo.Show();
        }

        public bool IsBannerEnabled() {
            if (!isEnabled)
                return false;
            return true;
        }
        public bool IsInterstitialEnabled() {
            if (!isEnabled)
                return false;
            return true;
        }

        public bool IsVideoEnabled() {
            if (!isEnabled)
                return false;
            return false;
        }

        AdPosition GetPosition() {
            // Only Top maps to AdPosition.Top; any other value gives Bottom.
            if (MyAdRotator.current.BannerAlign == MyAdRotator.VerticalAligns.Top)
                return AdPosition.Top;
            return AdPosition.Bottom;
        }
        public void Destroy() {
        }

        /// <summary>
        /// Each SDK callback below forwards a fixed message that MyAdRotator.OnAdEvent matches by
        /// exact string comparison.
        /// </summary>
        public void OnBannerLoaded(object sender, EventArgs args) {
            MyAdRotator.current.OnAdEvent("admob-yes");
        }

        public void OnBannerFailed(object sender, AdFailedToLoadEventArgs args) {
            MyAdRotator.current.OnAdEvent("admob-no");
        }

        public void OnInterstitialLoaded(object sender, EventArgs args) {
            MyAdRotator.current.OnAdEvent("admob-interstitial-yes");
        }

        public void OnInterstitialFailed(object sender, AdFailedToLoadEventArgs args) {
            MyAdRotator.current.OnAdEvent("admob-interstitial-no");
        }
        public void OnVideoLoaded(object sender, EventArgs args) {
            MyAdRotator.current.OnAdEvent("admob-video-yes");
        }

        public void OnVideoFailed(object sender, AdFailedToLoadEventArgs args) {
            MyAdRotator.current.OnAdEvent("admob-video-no");
        }

        public void OnVideoReward(object sender, Reward args) {
            // The fixed RewardPerVideo is passed regardless of args. The receiving OnVideoReward ignores
            // its parameter.
            MyAdRotator.current.OnVideoReward(AdRotatorAdSettings.RewardPerVideo);
        }

    }
}
