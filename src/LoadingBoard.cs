/*
 * A small popup board that survives scene loads until the next load destroys it, or until FadeOut
 * shrinks it and destroys it. SetBoard picks which child board is visible and may swap the give-up
 * button for a video button, and SetBarPercent sizes a loading bar. Update sends taps, by collider
 * name, to close the board, to buy extra moves with coins, or to watch a video for moves, and
 * allowClick blocks repeat taps.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Advertisements;
using Elreno.Adrotator;

public class LoadingBoard : MonoBehaviour
{
    public Animator animator;
    public GameObject BoardObject;
    public GameObject[] Boards;
    public GameObject LoadingBar;
    public GameObject WatchVideoAd;
    public GameObject GiveUpButton;

    private bool allowClick = true;

    /// <summary>
    /// Raised only while PlayVideoAd is waiting on the ad; it is cleared in Awake and when the wait
    /// ends.
    /// </summary>
    public static bool AllowExtraMovesVideo = false;
    public bool EnableSounds = true;

    void Awake()
    {
        BoardObject.transform.localScale = new Vector3(0.1f, 0.1f, 1f);
        AllowExtraMovesVideo = false;
    }

    /// <summary>
    /// OnEnable marks the board DontDestroyOnLoad, so this removes it and stops its coroutines once
    /// the next scene loads.
    /// </summary>
    void OnLevelWasLoaded(int level)
    {
        this.StopAllCoroutines();
        Destroy(gameObject);
    }

    void Update()
    {
        if (!allowClick) return;

        bool clicked = false;
        Vector3 mousePosition = new Vector3(0, 0, 0);
        if (Input.GetMouseButtonDown(0))
        {
            mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            clicked = true;
        }
        if (Input.touchCount == 1)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                mousePosition = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
                clicked = true;
            }
        }
        if (clicked)
        {
            Collider2D hit = Physics2D.OverlapPoint(new Vector2(mousePosition.x, mousePosition.y));
            if (hit != null)
            {
                if (hit.gameObject.name == "CloseLoadingBoard")
                {
                    allowClick = false;
                    if (EnableSounds) { SoundManager.current.PlayClickSound(); }
                    FadeOut();
                }
                if (hit.gameObject.name == "PlayOnButton")
                {
                    allowClick = false;
                    StartCoroutine(AddExtraMoves());
                }
                if (hit.gameObject.name == "VideoAd")
                {
                    allowClick = false;
                    StartCoroutine(PlayVideoAd());
                }
            }
        }
    }

    void OnEnable()
    {
        if (EnableSounds) { SoundManager.current.PlayBoardMoveSound(); }
        DontDestroyOnLoad(gameObject);
    }

    IEnumerator AddExtraMoves()
    {
        // The price is 40 coins; the check below uses the literal 40 rather than cost, so both
        // must change together.
        int cost = 40;
        if (ShopManager.current.GetCoins() < 40)
        {
            // With too few coins the board is parked off-screen while the shop is open, then put
            // back and made tappable again.
            Vector3 pos = transform.localPosition;
            transform.localPosition = new Vector3(100f, 100f, 0);
            if (EnableSounds) { SoundManager.current.PlayClickSound(); }
            GameManager.current.OpenShop();
            while (Shop.IsShopActive) { yield return null; }
            allowClick = true;
            transform.localPosition = pos;
        }
        else
        {
            SessionManager.current.ExtraMovesBought += 1;

            if (EnableSounds) { SoundManager.current.PlaySound(SoundManager.current.CoinSound); }
            // The logged value is cost / 100, so 40 coins logs 0.4.
            SocialManager.current.LogEvent(SocialManager.AppEventName.CoinSpend, cost / 100f, "Extra Moves");
            ShopManager.current.DeductCoins(cost);
            HeaderMoves.current.ShowAddMoveEffect();
            // SetMoves gets 5 and play resumes before the board fades out.
            HeaderMoves.current.SetMoves(5);
            GameManager.current.GameMode = GameManager.GameModes.Play;
            FadeOut();
        }

        yield return null;
    }

    IEnumerator PlayVideoAd()
    {
        allowClick = false;
        AllowExtraMovesVideo = true;
        if (MyAdRotator.current != null && MyAdRotator.current.gameObject != null)
        {
            if (MyAdRotator.current.IsVideoLoaded())
            {
                MyAdRotator.current.ShowVideo(true);
            };
        }
        GameManager.current.AllowExtraMoveVideo = false;

        // The loop waits for the rotator's ExtraMoveVideoWatched flag and clears it once seen, or
        // gives up after 10 s of level time; a timeout grants nothing.
        bool videoWatched = false;
        float start = Time.timeSinceLevelLoad;
        bool timedOut = false;
        while (!videoWatched)
        {
            if (MyAdRotator.current != null && MyAdRotator.current.gameObject != null && MyAdRotator.current.ExtraMoveVideoWatched)
            {
                MyAdRotator.current.ExtraMoveVideoWatched = false;
                videoWatched = true;
            }
            if (Time.timeSinceLevelLoad > start + 10f)
            {
                videoWatched = true;
                timedOut = true;
            }
            yield return null;
        }

        yield return new WaitForSeconds(0.5f);

        if (!timedOut)
        {
            // A finished video passes 3 to SetMoves and resumes play.
            HeaderMoves.current.SetMoves(3);
            HeaderMoves.current.ShowAddMoveEffect();
            SessionManager.current.OnAdView(true);
            SocialManager.current.LogEvent(SocialManager.AppEventName.AdView, 1, string.Empty);
            SoundManager.current.PlaySound(SoundManager.current.BuyItemSuccessSound);
            GameManager.current.GameMode = GameManager.GameModes.Play;
        }

        // The board fades out whether the video finished or timed out.
        FadeOut();
        allowClick = true;
        AllowExtraMovesVideo = false;

        yield return null;
    }

    public void FadeOut()
    {
        StartCoroutine(_FadeOut());
    }
    IEnumerator _FadeOut()
    {
        if (EnableSounds) { SoundManager.current.PlayBoardMoveSound(); }
        // The scale drops by 0.1 each frame until x is 0.1 or less, and then the object is
        // destroyed.
        while (transform.localScale.x > 0.1f)
        {
            transform.localScale -= new Vector3(0.1f, 0.1f);
            yield return null;
        }
        Destroy(gameObject);
        yield return null;
    }
    public void SetBoard(int board)
    {
        // An index past the end leaves the current board as it is.
        if (board < Boards.Length)
        {
            for (int a = 0; a < Boards.Length; a++) { Boards[a].SetActive(false); }
            Boards[board].SetActive(true);
        }

        // Board 9 shows the video button in place of give-up only when the game allows the
        // extra-move video and a video is loaded.
        if (board == 9 && GameManager.current.AllowExtraMoveVideo && MyAdRotator.current != null && MyAdRotator.current.gameObject != null)
        {
            if (MyAdRotator.current.IsVideoLoaded())
            {
                WatchVideoAd.SetActive(true);
                GiveUpButton.SetActive(false);
            }
        }
    }
    public void SetBarPercent(float percent)
    {
        // percent 0..100 maps to x scale 0..8; for example, 50 gives 4.
        LoadingBar.transform.localScale = new Vector3((percent / 100f) * 8f, 1.2f, 1f);
    }
}
