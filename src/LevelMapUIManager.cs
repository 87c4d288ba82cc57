/*
 * Runs the level map's on-screen controls: the coin counter, the free-spin countdown, the buttons
 * that open the shop and the daily spin, the invite button, and a rewarded video button with its
 * coin reward. Opening the shop or the spin switches off LevelMapMove and steps the camera's
 * orthographic size down to 5. It then drops a window prefab from Resources under the camera,
 * waits until that object is destroyed, and restores size, input and the coin total. Video ads are
 * polled once a second, and a finished ad blocks polling until the reward animation has credited
 * and shown its coins.
 */
using UnityEngine;
using System;
using System.Collections;
using UnityEngine.UI;
using Elreno.Adrotator;
using System.Collections.Generic;

public class LevelMapUIManager : MonoBehaviour
{
    public static LevelMapUIManager current;
    public GameObject UICanvas;
    public GameObject CoinsCounter;
    public GameObject CoinsCounterText;
    public GameObject SpinTimer;
    public GameObject ConnectionErrorObj;
    public Text SpinTimerText;
    public GameObject AddFriendsButton;
    public GameObject DailySpinIconObj;
    public GameObject ShopIconObj;

    //Video ad
    float VideoAdRequestInterval = 5; //retry every 5 seconds
    /// <summary>
    /// Time.time of the last video request; 0 means no request has been made yet.
    /// </summary>
    float LastVideoAdRequestTime = 0;
    public GameObject ViewAdButton;
    public GameObject[] ViewAdCoins;
    public GameObject ReturnButton;
    public GameObject LevelUnlockEffect;

    /// <summary>
    /// Cleared while a reward plays, so CheckVideoAds leaves the button alone.
    /// </summary>
    bool allowFetchAd = true;

	// Use this for initialization
	void Awake ()
    {
        current = this;

        // The shown count is capped at 999999 here and in ShowCoinsCount, which the shop, the spin
        // and a video reward use too.
        CoinsCounterText.GetComponent<Text>().text = Mathf.Clamp(ShopManager.current.GetCoins(), 0, 999999).ToString();

        //Daily Spin
        if (MyAdRotator.current != null)
        {
            // Without an ad rotator the icon keeps its scene state.
            if (MyAdRotator.current.EnableDailySpin)
            {
                DailySpinIconObj.SetActive(true);
            }
            else
            {
                DailySpinIconObj.SetActive(false);
            }
        }
    }

    void Start()
    {
        ConnectionErrorObj.SetActive(false);

        if (MyAdRotator.current != null && MyAdRotator.current.AllowMapVideoAds)
        {
            // Polls every second, first after half a second; set up only when map video ads are
            // allowed at start.
            InvokeRepeating("CheckVideoAds", 0.5f, 1);
        }
    }

    void Update()
    {
        // Three states: empty while the free spin is not set up, " Ready" when it can be taken,
        // else the wait as hours:minutes:seconds, so 3725 seconds shows 01:02:05.
        if (!SessionManager.current.IsFreeSpinInit())
        {
            SpinTimerText.text = string.Empty;
        }
        else if (SessionManager.current.IsFreeSpinReady())
        {
            SpinTimerText.text = " Ready";
        }
        else
        {
            TimeSpan ts = TimeSpan.FromSeconds(SessionManager.current.GetTimeToNextSpin());

            SpinTimerText.text = string.Format("{0:D2}:{1:D2}:{2:D2}", ts.Hours, ts.Minutes, ts.Seconds);
        }
    }

    public void OnAddFriendsClick()
    {
        // Ignored while a shop window is open.
        if (!Shop.IsShopActive)
        {
            SocialManager.current.Invite();
        }
    }

    public void OpenShop()
    {
        if (!Shop.IsShopActive)
        {
            StartCoroutine(_OpenShop());
        }
    }

    /// <summary>
    /// Disabling LevelMapMove keeps touches on the window from panning or pinching the map
    /// underneath.
    /// </summary>
    IEnumerator _OpenShop()
    {
        SoundManager.current.PlayClickSound();
        UICanvas.SetActive(false);
        GetComponent<LevelMapMove>().enabled = false;

        //zoom out
        float originalZoom = Camera.main.orthographicSize;
        // Moves the size down 0.4 per frame, and the clamp lands it exactly on 5, LevelMapMove's
        // lowest zoom; from 9 this takes 10 frames.
        while (Camera.main.orthographicSize > 5f)
        {
            Camera.main.orthographicSize = Mathf.Clamp(Camera.main.orthographicSize - 0.4f, 5, 30);
            yield return null;
        }

        GameObject ShopPrefab = (GameObject)Resources.Load("Shop");
        GameObject shopInstanceObject = GameObject.Instantiate(ShopPrefab);
        // Window settings scale with the current size: at size 5 gravity is -15, scale 0.8, and
        // the window starts 10 units above the camera centre and 12 in front of it.
        shopInstanceObject.GetComponent<DroppingWindow>().HideYPositionMargin = 20;
        shopInstanceObject.GetComponent<DroppingWindow>().CalculateHideMargin();
        shopInstanceObject.GetComponent<DroppingWindow>().gravity = new Vector3(0, -Camera.main.orthographicSize * 3, 0);
        shopInstanceObject.transform.parent = Camera.main.transform;
        shopInstanceObject.transform.localScale = new Vector3(0.16f * Camera.main.orthographicSize, 0.16f * Camera.main.orthographicSize, 1);
        shopInstanceObject.transform.localPosition = new Vector3(0, Camera.main.orthographicSize * 2, 12);

        // A destroyed GameObject compares as false in Unity, so this waits until the window
        // removes itself.
        while (shopInstanceObject)
        {
            yield return null;
        }

        //zoom back in
        while (Camera.main.orthographicSize < originalZoom)
        {
            Camera.main.orthographicSize = Mathf.Clamp(Camera.main.orthographicSize + 0.4f, 5, 30);
            yield return null;
        }

        GetComponent<LevelMapMove>().enabled = true;
        // Refreshes the counter so it shows any coins gained or spent while the shop was open.
        ShowCoinsCount(ShopManager.current.GetCoins());
        UICanvas.SetActive(true);
        yield return null;
    }

    public void OpenSpin()
    {
        StartCoroutine(_OpenDailySpin());
    }

    /// <summary>
    /// Unlike the shop, this leaves the canvas shown but hides the map buttons, remembers whether
    /// the new-game icon was visible and parks the coin counter at (300, -50). Each of these is
    /// undone after the spin window is destroyed.
    /// </summary>
    IEnumerator _OpenDailySpin()
    {
        SoundManager.current.PlayClickSound();
        if (!SessionManager.current.IsFreeSpinInit())
        {
            // Without free-spin setup, the error object is shown in place of the timer.
            ConnectionErrorObj.SetActive(true);
            SpinTimer.SetActive(false);
        }
        else
        {
            SpinTimer.SetActive(true);
        }

        ReturnButton.SetActive(false);
        AddFriendsButton.SetActive(false);
        ShopIconObj.SetActive(false);
        DailySpinIconObj.SetActive(false);
        ViewAdButton.SetActive(false);

        //new game
        bool NativeIconEnabled = false;
        if (NativeAdLevelMap.current.NewGameObject.activeSelf)
        {
            NativeIconEnabled = true;
            NativeAdLevelMap.current.NewGameObject.SetActive(false);
        }

        GetComponent<LevelMapMove>().enabled = false;

        //move coin up
        RectTransform coinRect = CoinsCounter.GetComponent<RectTransform>();
        Vector2 coinRectDefPos = coinRect.anchoredPosition;
        coinRect.anchoredPosition = new Vector2(300, -50);

        //zoom out
        float originalZoom = Camera.main.orthographicSize;
        while (Camera.main.orthographicSize > 5f)
        {
            Camera.main.orthographicSize = Mathf.Clamp(Camera.main.orthographicSize - 0.4f, 5, 30);
            yield return null;
        }

        GameObject spinPrefab = (GameObject)Resources.Load("DailySpin");
        GameObject spinInstanceObject = GameObject.Instantiate(spinPrefab);
        spinInstanceObject.GetComponent<DroppingWindow>().HideYPositionMargin = 14;
        spinInstanceObject.GetComponent<DroppingWindow>().CalculateHideMargin();
        spinInstanceObject.GetComponent<DroppingWindow>().gravity = new Vector3(0, -Camera.main.orthographicSize * 3, 0);
        spinInstanceObject.transform.parent = Camera.main.transform;
        spinInstanceObject.transform.localScale = new Vector3(0.16f * Camera.main.orthographicSize, 0.16f * Camera.main.orthographicSize, 1);
        // Starts three sizes above the camera centre, higher than the shop's two, and DropBoard is
        // called right away.
        spinInstanceObject.transform.localPosition = new Vector3(0, Camera.main.orthographicSize * 3, 12);
        spinInstanceObject.GetComponent<DailySpin>().DropBoard();

        // Notifications are registered one second after the board starts dropping.
        yield return new WaitForSeconds(1);
        SessionManager.current.RegisterNotifications();


        while (spinInstanceObject)
        {
            yield return null;
        }

        //zoom back in
        while (Camera.main.orthographicSize < originalZoom)
        {
            Camera.main.orthographicSize = Mathf.Clamp(Camera.main.orthographicSize + 0.4f, 5, 30);
            yield return null;
        }

        GetComponent<LevelMapMove>().enabled = true;
        ShowCoinsCount(ShopManager.current.GetCoins());

        ReturnButton.SetActive(true);
        ShopIconObj.SetActive(true);
        // Map buttons are turned back on and the timer and error object hidden, whatever their
        // state before opening.
        DailySpinIconObj.SetActive(true);
        SpinTimer.SetActive(false);
        ConnectionErrorObj.SetActive(false);
        AddFriendsButton.SetActive(true);

        if(NativeIconEnabled)
        {
            NativeAdLevelMap.current.NewGameObject.SetActive(true);
        }

        coinRect.anchoredPosition = coinRectDefPos;

        yield return null;
    }

    public void ShowCoinsCount(int coinCount)
    {
        CoinsCounterText.GetComponent<Text>().text = Mathf.Clamp(coinCount, 0, 999999).ToString();
    }

    public void PlayVideoAd()
    {
        // Nothing happens unless a video is loaded; the button is hidden before the video shows.
        if (MyAdRotator.current != null && MyAdRotator.current.gameObject != null && MyAdRotator.current.IsVideoLoaded())
        {
            ViewAdButton.SetActive(false);
            MyAdRotator.current.ShowVideo(true);
        }
    }

    /// <summary>
    /// When a video is loaded and no daily spin is open, fades the button in if it is not already
    /// active in the hierarchy. Otherwise it hides the button and requests a video on the first
    /// poll, on every poll when reloading is allowed, or once more than 5 seconds have passed since
    /// the last request. With a request at 12 s, polls at 13 to 17 s skip and the one at 18 s asks
    /// again.
    /// </summary>
    void CheckVideoAds()
    {
        if (!allowFetchAd)
            return;

        if (MyAdRotator.current != null && MyAdRotator.current.gameObject != null)
        {
            if (MyAdRotator.current.IsVideoLoaded())
            {
                if (!DailySpin.IsDailySpinActive && !ViewAdButton.activeInHierarchy)
                {
                    StartCoroutine(OnVideoAdsReady());
                }
            }
            else
            {
                ViewAdButton.SetActive(false);
                bool rq = false;
                if (LastVideoAdRequestTime == 0 || MyAdRotator.current.AllowMapVideoAdsReload)
                {
                    rq = true;
                }
                if (LastVideoAdRequestTime < Time.time - VideoAdRequestInterval)
                {
                    rq = true;
                }
                if (rq)
                {
                    MyAdRotator.current.RequestVideo();
                    LastVideoAdRequestTime = Time.time;
                }
            }
        }
    }

    IEnumerator OnVideoAdsReady()
    {
        // Rechecks AllowMapVideoAds, then fades alpha from 0 to 0.95 in 0.05 steps over 20 frames
        // and sets it to 1.
        if (MyAdRotator.current.AllowMapVideoAds)
        {
            CanvasRenderer viewAdRenderer = ViewAdButton.GetComponent<CanvasRenderer>();
            viewAdRenderer.SetAlpha(0);
            ViewAdButton.SetActive(true);

            for (int i = 0; i < 20; i++)
            {
                viewAdRenderer.SetAlpha(i * 0.05f);
                yield return null;
            }
            viewAdRenderer.SetAlpha(1);
        }
    }

    public void OnViewAdCompleted()
    {
        // Stops polling first so the button is not hidden or faded in again during the reward.
        allowFetchAd = false;
        SessionManager.current.OnAdView(false);
        SocialManager.current.LogEvent(SocialManager.AppEventName.AdView, 1, string.Empty);
        StartCoroutine(_OnViewAdCompleted());
    }

    IEnumerator _OnViewAdCompleted()
    {
        //wait for chartboost
        if (MyAdRotator.current != null && ChartboostAds.current != null)
        {
            // Waits in 0.1 second steps while a Chartboost view is on screen, and only when both
            // the ad rotator and the Chartboost component exist.
            while (ChartboostSDK.Chartboost.isAnyViewVisible())
            {
                yield return new WaitForSeconds(0.1f);
            }
        }

        // The reward defaults to 2 coins without an ad rotator and is capped at the number of coin
        // objects, since each coin animates its own entry: 5 coins with 3 objects gives 3.
        int rewardCount = 2;
        if (MyAdRotator.current != null)
        {
            rewardCount = MyAdRotator.current.RewardVideoCoinAmount;
        }

        if (rewardCount > ViewAdCoins.Length)
        {
            rewardCount = ViewAdCoins.Length;
        }

        ViewAdButton.SetActive(true);
        yield return new WaitForSeconds(0.5f);
        SoundManager.current.PlayItemRevealSound(0);

        yield return new WaitForSeconds(0.1f);
        CanvasRenderer viewAdRenderer = ViewAdButton.GetComponent<CanvasRenderer>();
        viewAdRenderer.SetAlpha(1);

        yield return new WaitForSeconds(0.1f);

        SoundManager.current.PlaySound(SoundManager.current.BuyItemSuccessSound);

        // The full reward is added at once. The counter then counts up from the earlier balance,
        // one coin per animation, so it ends on the new total.
        int coins = ShopManager.current.GetCoins();
        ShopManager.current.AddCoins(rewardCount);

        // Treats the button's transform position as a screen point to place the unlock effect, at
        // z -1.
        Vector3 pos = Camera.main.ScreenToWorldPoint(ViewAdButton.transform.position);
        pos.z = -1;
        LevelUnlockEffect.transform.position = pos;
        LevelUnlockEffect.SetActive(true);

        for (int n = 0; n < rewardCount; n++)
        {
            ViewAdCoins[n].SetActive(true);
            SoundManager.current.PlaySound(SoundManager.current.CoinSound);
            for (int i = 0; i < 15; i++)
            {
                // Each coin moves from the button toward the counter over 15 frames and is hidden
                // at 14/15 of the way. Meanwhile the button loses 0.05 alpha per frame, going from
                // 1 to 0.25 during the first coin.
                ViewAdCoins[n].transform.position = Vector3.Lerp(ViewAdButton.transform.position, CoinsCounter.transform.position, i / 15f);
                viewAdRenderer.SetAlpha(viewAdRenderer.GetAlpha() - (0.05f));
                yield return null;
            }
            ViewAdCoins[n].SetActive(false);

            coins = coins + 1;
            ShowCoinsCount(coins);
            yield return null;
        }

        // Hides the button and lets polling resume.
        ViewAdButton.SetActive(false);
        allowFetchAd = true;
        yield return null;
    }
}
