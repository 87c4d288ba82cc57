using UnityEngine;
using UnityEngine.Advertisements;

namespace Elreno.Adrotator {
    /// <summary>
    /// Unity Ads adapter: interstitial from the picture zone, rewarded video from the video zone.
    /// The SDK loads its zones itself after Initialize, so a request only starts the SDK (on the
    /// first use, or early by the config's "unitinit") and reports whether the zone is ready.
    /// </summary>
    class UnityAds : MonoBehaviour, INetwork {

        public static UnityAds current = null;
        void Awake() {
            if (current == null) {
                current = this;
            }
        }

        public bool isEnabled = true;

        public string GetName() {
            return "unity";
        }

        public void SetEnabled(bool enabled) {
            this.isEnabled = enabled;
        }

        public void Init() {
            if (!Advertisement.isInitialized)
                Advertisement.Initialize(AdRotatorAdSettings.UnityAds_Android_Game_ID);
        }

        public void CreateBanner() {
        }

        public void HideBanner(bool hide) {
        }

        public void RequestInterstitial() {
            Init();
            MyAdRotator.current.OnAdEvent(IsInterstitialReady() ? "unity-interstitial-yes" : "unity-interstitial-no");
        }

        public void ShowInterstitial() {
            if (IsInterstitialReady())
                Advertisement.Show(AdRotatorAdSettings.UnityAds_Android_Picture_Zone_Id, new ShowOptions());
        }

        public bool IsInterstitialReady() {
            return Advertisement.IsReady(AdRotatorAdSettings.UnityAds_Android_Picture_Zone_Id);
        }

        public void RequestVideo() {
            Init();
            MyAdRotator.current.OnAdEvent(IsVideoReady() ? "unity-video-yes" : "unity-video-no");
        }

        public bool IsVideoReady() {
            return Advertisement.IsReady(AdRotatorAdSettings.UnityAds_Android_Video_Zone_Id);
        }

        public void ShowVideo() {
            if (IsVideoReady()) {
                ShowOptions options = new ShowOptions();
                options.resultCallback = this.OnVideoResult;
                Advertisement.Show(AdRotatorAdSettings.UnityAds_Android_Video_Zone_Id, options);
            }
        }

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

        /// <summary>
        /// Only a video watched to the end pays; a skipped or failed one gives nothing.
        /// </summary>
        public void OnVideoResult(ShowResult result) {
            if (result == ShowResult.Finished)
                MyAdRotator.current.OnVideoReward(AdRotatorAdSettings.RewardPerVideo);
        }
    }
}
