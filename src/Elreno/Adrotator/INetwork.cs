namespace Elreno.Adrotator {
    /// <summary>
    /// One ad network as the rotator sees it. Outcomes come back as string events to
    /// MyAdRotator.current.OnAdEvent, rewards to MyAdRotator.current.OnVideoReward.
    /// </summary>
    public interface INetwork {
        string GetName();
        void SetEnabled(bool enabled);
        void Init();
        void CreateBanner();
        void HideBanner(bool hide);
        void RequestInterstitial();
        void ShowInterstitial();
        bool IsInterstitialReady();
        void RequestVideo();
        bool IsVideoReady();
        void ShowVideo();
        bool IsBannerEnabled();
        bool IsInterstitialEnabled();
        bool IsVideoEnabled();
        void Destroy();
    }
}
