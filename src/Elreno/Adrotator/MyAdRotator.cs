/*
 * Coordinates banner, interstitial and rewarded video ads across several network objects that it
 * looks up by name through AdRotatorConfig.current. Awake makes the first instance a persistent
 * singleton and schedules configuration loading. Once OnConfigurationLoaded runs, repeating timers
 * cache interstitials and videos and rotate banners. Networks report results as strings to
 * OnAdEvent, which routes them to loaded and failed handlers; a failure moves on to the next
 * network the config names, and showing walks that order until a ready network is found.
 * Interstitials and videos share one timestamp, lastInterstitialShown, which throttles how often
 * either is shown.
 */
using UnityEngine;
using System.Collections;

namespace Elreno.Adrotator {
    public class MyAdRotator : MonoBehaviour {

        /// <summary>
        /// Read by Admob.GetPosition when a banner view is created.
        /// </summary>
        public enum VerticalAligns {
            Top = 0,
            Bottom = 1
        }

        /// <summary>
        /// Set by the first instance in Awake; networks send their events through it.
        /// </summary>
        public static MyAdRotator current = null;

        bool IsInit;
        float lastConfigLoadedTime;
        public int delayToFirstInterstitial;
        float lastInterstitialShown;
        float lastBannerTime;
        public bool AllowMapVideoAds;
        public bool AllowMapVideoAdsReload;
        public bool AggresiveMode;
        public bool WinOnlyInterstitials;
        public bool ExplicitSharing;
        public bool IsReady;
        public bool adsRemoved;
        public bool IsUpdateAvailable;
        public bool EnableDailySpin;
        public bool EnableShareOnMap;
        public bool AllowVideoExtraMoves;
        public bool ExtraMoveVideoWatched;
        public bool EnableLevelMapNativeAd;
        public int LevelMapCallToAction;
        public int ShopItemsArrange;
        public bool delayShow;
        bool isDestroyed;
        public bool ShowFruitBumpIcon;
        public Sprite NewGameIcon;
        public string NewGameURL;
        public string NewGameTitle;
        public string NewGameCode;

        /// <summary>
        /// These names drive the shutdown, banner-hiding and ready-check loops, and the same names
        /// are the prefixes of the messages OnAdEvent matches.
        /// </summary>
        string[] networkList = new string[] { "admob", "amazon", "chartboost", "facebook", "unity" };
        int reloadConfigSeconds = 300;
        /// <summary>
        /// Minimum seconds between shown interstitials or videos, unless a caller passes noDelay.
        /// </summary>
        public int interstitialsInterval = 120;
        /// <summary>
        /// Used as the repeat period of both the interstitial and the video request timers.
        /// </summary>
        public int cacheInterstitialsInterval = 30;
        public int RefreshInterval = 40;
        public int InterstitialsStartLevel = 10;
        public bool AllowExitAds = true;
        public bool DebugMode = true;
        public VerticalAligns BannerAlign = VerticalAligns.Bottom;
        public string CurrentNetwork = "";
        public int RewardVideoCoinAmount = 2;
        public int OfferType = -1;
        public bool verifyOrders = true;

        void Awake() {
            // Any later instance destroys its own GameObject, so only the first survives scene
            // loads.
            if (current == null) {
                if (!IsInit) {
                    current = this;
                    gameObject.name = "ElrenoAdRotator";
                    DontDestroyOnLoad(this);
                    // InvokeRepeating finds the method by its name string, so renaming
                    // LoadConfiguration would silently stop configuration loading.
                    InvokeRepeating("LoadConfiguration", 0.1f, reloadConfigSeconds);
                    // This backdates the last show so the first interstitial waits about
                    // delayToFirstInterstitial seconds: with delay 60 and interval 120 it is -60,
                    // and Time.time + 60 > 120 first holds after 60 seconds. If both values are
                    // equal the result is 0, which the == 0 check treats as never shown, so a show
                    // is allowed at once.
                    lastInterstitialShown = delayToFirstInterstitial - interstitialsInterval;
                    IsInit = true;
                }
            } else {
                Destroy(gameObject);
            }
        }

        public void LoadNewGameData(string icon, string link, string title, string code) {
            StartCoroutine(_LoadNewGameData(icon, link, title, code));
        }

        /// <summary>
        /// Downloads the icon over WWW and builds a sprite with a centred pivot.
        /// </summary>
        IEnumerator _LoadNewGameData(string icon, string link, string title, string code) {
            WWW www = new WWW(icon);
            yield return www;
            // All four fields are assigned together and only after a successful download, so a
            // failure leaves the previous game data intact.
            if (string.IsNullOrEmpty(www.error) && www.texture != null) {
                NewGameIcon = Sprite.Create(www.texture, new Rect(0f, 0f, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f));
                NewGameTitle = title;
                NewGameURL = link;
                NewGameCode = code;
            }
            yield return null;
        }

        void OnApplicationQuit() {
            ShutDown();
        }

        public void ShutDown() {
            // The flag makes shutdown run once, even when both OnApplicationQuit and another
            // caller invoke it.
            if (isDestroyed)
                return;
            isDestroyed = true;
            for (int i = 0; i < networkList.Length; i++) {
                INetwork network = AdRotatorConfig.current.GetNetworkByName(networkList[i]);
                if (network != null)
                    network.Destroy();
            }
        }

        /// <summary>
        /// Called every RefreshInterval by the timer set in OnConfigurationLoaded, so it rotates
        /// banners rather than only showing the first. Each run asks the config for the next banner
        /// network given an empty name.
        /// </summary>
        void ShowFirstBanner() {
            if (AllowBannerReload()) {
                lastBannerTime = Time.time;
                ShowBanner(AdRotatorConfig.current.getNextBannerNetwork(""));
            }
        }

        public bool AllowBannerReload() {
            // A zero timestamp means no banner has been shown yet.
            if (lastBannerTime == 0f || Time.time > lastBannerTime + RefreshInterval)
                return true;
            return false;
        }

        public void LoadConfiguration() {
            // Loads only if nothing has been loaded yet or more than reloadConfigSeconds have
            // passed, which also limits direct callers.
            if (lastConfigLoadedTime == 0f || Time.time > lastConfigLoadedTime + reloadConfigSeconds) {
                lastConfigLoadedTime = Time.time;
                AdRotatorConfig.current.LoadConfiguration();
            }
        }

        public void OnConfigurationLoaded() {
            // The timers are scheduled only on the first load; later configuration reloads only
            // keep IsReady set. Caching starts after 5 seconds and the banner timer starts at
            // once.
            if (!IsReady) {
                InvokeRepeating("RequestInterstitials", 5f, cacheInterstitialsInterval);
                InvokeRepeating("RequestVideo", 5f, cacheInterstitialsInterval);
                InvokeRepeating("ShowFirstBanner", 0f, RefreshInterval);
            }
            IsReady = true;
        }

        /// <summary>
        /// Banners, interstitial requests and shows, and IsInterstitialsLoaded check this flag; the
        /// video methods do not.
        /// </summary>
        public void RemoveAds() {
            adsRemoved = true;
            HideBanners("");
        }

        void HideBanners(string exception) {
            for (int i = 0; i < networkList.Length; i++) {
                // The network named by exception keeps its banner, so ShowBanner can hide the
                // others without touching the one it is about to create.
                if (exception != networkList[i]) {
                    INetwork network = AdRotatorConfig.current.GetNetworkByName(networkList[i]);
                    if (network != null)
                        network.HideBanner(true);
                }
            }
        }

        public void ShowBanner(string networkName) {
            if (adsRemoved)
                return;
            HideBanners(networkName);
            // This stays empty until that network reports a loaded banner through OnBannerLoaded.
            CurrentNetwork = "";
            INetwork network = AdRotatorConfig.current.GetNetworkByName(networkName);
            if (network != null)
                network.CreateBanner();
        }

        public void RequestInterstitials() {
            if (adsRemoved)
                return;
            string networkName = AdRotatorConfig.current.getNextInterstitialNetwork("");
            // An empty name means the config offers no interstitial network, so nothing is
            // requested.
            if (networkName != "")
                RequestInterstitialByNetwork(networkName);
        }

        public void RequestVideo() {
            string networkName = AdRotatorConfig.current.getNextVideoNetwork("");
            if (networkName != "")
                RequestVideoByNetwork(networkName);
        }

        void RequestInterstitialByNetwork(string networkName) {
            INetwork network = AdRotatorConfig.current.GetNetworkByName(networkName);
            if (network != null) {
                // A disabled network counts as a failure, so OnInterstitialsFailed moves the
                // request on to the next network in the config's order.
                if (network.IsInterstitialEnabled())
                    network.RequestInterstitial();
                else
                    OnInterstitialsFailed(networkName);
            }
        }

        public void ShowInterstitials(bool noDelay, bool allowVideo) {
            if (AggresiveMode)
                noDelay = true;
            if (adsRemoved)
                return;
            // The condition allows a show when more than interstitialsInterval seconds have
            // passed, when nothing has been shown yet, or when noDelay is set.
            if (Time.time - lastInterstitialShown > interstitialsInterval || lastInterstitialShown == 0f || noDelay) {
                if (ShowInterstitialByName(AdRotatorConfig.current.getNextInterstitialNetwork(""), allowVideo)) {
                    lastInterstitialShown = Time.time;
                    // Five seconds after a show, a new interstitial is requested to refill the
                    // cache.
                    Invoke("RequestInterstitials", 5f);
                }
            }
        }

        bool ShowInterstitialByName(string networkName, bool allowVideo) {
            if (networkName == "")
                return false;
            INetwork network = AdRotatorConfig.current.GetNetworkByName(networkName);
            if (network != null && network.IsInterstitialReady() && network.IsInterstitialEnabled()) {
                network.ShowInterstitial();
                return true;
            }
            // The recursion walks the config's order from the current network and ends only when a
            // network shows an ad or the lookup returns an empty name.
            return ShowInterstitialByName(AdRotatorConfig.current.getNextInterstitialNetwork(networkName), allowVideo);
        }

        void RequestVideoByNetwork(string networkName) {
            INetwork network = AdRotatorConfig.current.GetNetworkByName(networkName);
            if (network != null) {
                if (network.IsVideoEnabled())
                    network.RequestVideo();
                else
                    OnVideoFailed(networkName);
            }
        }

        public void ShowVideo(bool noDelay) {
            // This uses the same timestamp and interval as interstitials, so a video show also
            // delays the next interstitial and the reverse. adsRemoved and AggresiveMode are not
            // checked here.
            if (Time.time - lastInterstitialShown > interstitialsInterval || lastInterstitialShown == 0f || noDelay) {
                if (ShowVideoByName(AdRotatorConfig.current.getNextVideoNetwork(""))) {
                    lastInterstitialShown = Time.time;
                    Invoke("RequestVideo", 5f);
                }
            }
        }

        public bool IsVideoLoaded() {
            for (int i = 0; i < networkList.Length; i++) {
                INetwork network = AdRotatorConfig.current.GetNetworkByName(networkList[i]);
                // A network counts only if the config marks it active for video and it reports a
                // loaded video.
                if (network != null && AdRotatorConfig.current.IsVideoNetworkActive(networkList[i]) && network.IsVideoReady())
                    return true;
            }
            return false;
        }

        bool ShowVideoByName(string networkName) {
            if (networkName == "")
                return false;
            INetwork network = AdRotatorConfig.current.GetNetworkByName(networkName);
            // Unlike the interstitial path, this does not check whether video is enabled, only
            // whether a video is loaded.
            if (network != null && network.IsVideoReady()) {
                network.ShowVideo();
                return true;
            }
            return ShowVideoByName(AdRotatorConfig.current.getNextVideoNetwork(networkName));
        }

        public bool IsInterstitialsLoaded() {
            if (adsRemoved)
                return false;
            for (int i = 0; i < networkList.Length; i++) {
                INetwork network = AdRotatorConfig.current.GetNetworkByName(networkList[i]);
                if (network != null && AdRotatorConfig.current.IsInterstitialNetworkActive(networkList[i]) && network.IsInterstitialReady())
                    return true;
            }
            return false;
        }

        bool IsInterstitialsNetworkLoaded(string networkName) {
            INetwork network = AdRotatorConfig.current.GetNetworkByName(networkName);
            if (network != null)
                return network.IsInterstitialReady();
            return false;
        }

        bool IsVideoNetworkLoaded(string networkName, bool reward) {
            INetwork network = AdRotatorConfig.current.GetNetworkByName(networkName);
            if (network != null)
                return network.IsVideoReady();
            return false;
        }

        void OnBannerLoaded(string network) {
            CurrentNetwork = network;
        }

        /// <summary>
        /// Admob.CreateBanner sends this failure directly when that network is disabled.
        /// </summary>
        void OnBannerFailed(string network) {
            CurrentNetwork = "";
            StartCoroutine(ShowNextBanner(network));
        }

        IEnumerator ShowNextBanner(string network) {
            // The one-second wait spaces out attempts, so a chain of failing networks does not
            // retry them all in the same frame.
            yield return new WaitForSeconds(1f);
            ShowBanner(AdRotatorConfig.current.getNextBannerNetwork(network));
            yield return null;
        }

        void OnInterstitialsLoaded(string network) {
            // Only the amazon and facebook objects keep their own loaded flag, so other networks'
            // load events have no effect here.
            if (network == "amazon")
                AmazonAds.current.InterstitialLoaded = true;
            if (network == "facebook")
                FacebookAds.current.InterstitialLoaded = true;
        }

        void OnInterstitialsFailed(string network) {
            if (network == "amazon")
                AmazonAds.current.InterstitialLoaded = false;
            if (network == "facebook")
                FacebookAds.current.InterstitialLoaded = false;
            // The next interstitial network after the failed one is tried; an empty name ends the
            // chain.
            string nextNetwork = AdRotatorConfig.current.getNextInterstitialNetwork(network);
            if (nextNetwork != "")
                RequestInterstitialByNetwork(nextNetwork);
        }

        void OnVideoFailed(string network) {
            // A failed video moves to the next video network in the config's order, and an empty
            // name stops the chain.
            string nextNetwork = AdRotatorConfig.current.getNextVideoNetwork(network);
            if (nextNetwork != "")
                RequestVideoByNetwork(nextNetwork);
        }

        public void OnVideoReward(int reward) {
            // Every currently active receiver is notified: the level map, the inventory, and the
            // extra-moves flag when that video mode is allowed.
            if (LevelMapUIManager.current != null && LevelMapUIManager.current.gameObject != null && LevelMapUIManager.current.gameObject.activeInHierarchy)
                LevelMapUIManager.current.OnViewAdCompleted();
            if (Inventory.IsActive && Inventory.current != null && Inventory.current.gameObject != null && Inventory.current.gameObject.activeInHierarchy)
                Inventory.current.OnViewAdCompleted();
            if (LoadingBoard.AllowExtraMovesVideo)
                ExtraMoveVideoWatched = true;
        }

        /// <summary>
        /// Messages have the form network-yes/no for banners, network-interstitial-yes/no and
        /// network-video-no. Each check compares the whole string, so at most one branch runs, and
        /// messages not listed are only logged.
        /// </summary>
        public void OnAdEvent(string strMessage) {
            if (DebugMode)
                Debug.Log("AdRotator Event:" + strMessage);

            if (strMessage == "admob-yes")
                OnBannerLoaded("admob");
            if (strMessage == "admob-no")
                OnBannerFailed("admob");
            if (strMessage == "admob-interstitial-yes")
                OnInterstitialsLoaded("admob");
            if (strMessage == "admob-interstitial-no")
                OnInterstitialsFailed("admob");
            if (strMessage == "amazon-yes")
                OnBannerLoaded("amazon");
            if (strMessage == "amazon-no")
                OnBannerFailed("amazon");
            if (strMessage == "amazon-interstitial-yes")
                OnInterstitialsLoaded("amazon");
            if (strMessage == "amazon-interstitial-no")
                OnInterstitialsFailed("amazon");
            if (strMessage == "facebook-no")
                OnBannerFailed("facebook");
            if (strMessage == "facebook-yes")
                OnBannerLoaded("facebook");
            if (strMessage == "facebook-interstitial-yes")
                OnInterstitialsLoaded("facebook");
            if (strMessage == "facebook-interstitial-no")
                OnInterstitialsFailed("facebook");
            if (strMessage == "chartboost-interstitial-no")
                OnInterstitialsFailed("chartboost");
            if (strMessage == "chartboost-interstitial-yes")
                OnInterstitialsLoaded("chartboost");
            if (strMessage == "chartboost-video-no")
                OnVideoFailed("chartboost");
            if (strMessage == "unity-interstitial-no")
                OnInterstitialsFailed("unity");
            if (strMessage == "unity-video-no")
                OnVideoFailed("unity");
        }
    }
}
