/*
 * Shows the end-of-level board once a level has finished, either cleared or failed, and drives
 * what happens after it. On enable it hides every part, reads GameManager.current.GameMode, and
 * starts a coroutine for that result. The coroutine reports the result, drops the board through
 * the DroppingWindow on the same object, and may show a rating prompt, an offer or an interstitial
 * ad. Update takes taps only after the board has landed, and allowClick stops input once Retry or
 * GoBack has started. Retry reloads the active scene, and GoBack loads a chapter scene chosen from
 * the current level number.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using Elreno.Adrotator;

public class LevelEndWindow : MonoBehaviour
{
    public GameObject LevelClearedObj;
    public GameObject MissionFailedObj;
    public GameObject OutOfTimeMessage;
    public GameObject OutOfMovesMessage;
    public GameObject MissionFailedMessage;
    public GameObject FBShareButton;
    public GameObject FBShareIcon;
    public GameObject JewelMashIcon;
    public GameObject BoardObject;

    /// <summary>
    /// Score slots, filled from the left; setScore writes indexes 0 to 5, so this needs at least
    /// six renderers.
    /// </summary>
    public SpriteRenderer[] ScoreDigits;
    /// <summary>
    /// Indexed by digit value, so it needs the sprites for 0 to 9 in order.
    /// </summary>
    public Sprite[] AllScoreDigits;

    public GameObject LevelNumber;
    /// <summary>
    /// setLevelNumber writes indexes 0 to 2 depending on how many digits the level has.
    /// </summary>
    public SpriteRenderer[] LevelNumberDigits;
    public Sprite[] AllLevelNumberDigits;

    /// <summary>
    /// OnEnable hides indexes 0 to 2 and CountScore shows up to three, so at least three entries
    /// are needed.
    /// </summary>
    public GameObject[] Stars;
    public GameObject ShareBoard;
    /// <summary>
    /// Index 0 and 1 are hidden on enable and shown only near the end of CountScore, after any
    /// dialog or delayed ad.
    /// </summary>
    public GameObject[] Buttons;

    public GameObject CaptainPrefab;
    /// <summary>
    /// Created in Awake; it turns Angry on a failure, and on a clear it is set Idle and later given
    /// the star count.
    /// </summary>
    private Captain captain;

    /// <summary>
    /// Its isLanded and isMovingUp flags gate input in Update and the timing of the coroutines.
    /// </summary>
    private DroppingWindow window;

    public GameObject[] ParticleEffects;

    public AudioClip LevelWonMusic;
    public AudioClip LevelLoseMusic;

    /// <summary>
    /// Reset to true on each enable and set false when an exit coroutine starts, so a second tap
    /// cannot start another exit.
    /// </summary>
    private bool allowClick = true;

    private void Awake()
    {
        window = GetComponent<DroppingWindow>();

        // The captain is parented to the board at a fixed local position and scale, so it moves
        // with the board when it drops.
        GameObject captainObj = Object.Instantiate(CaptainPrefab);
        captainObj.transform.parent = BoardObject.transform;
        captainObj.transform.localPosition = new Vector3(0.05f, 2.98f, 0);
        captainObj.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
        // The root and each direct child are moved to the UI Alerts sorting layer; deeper children
        // keep their own layer, and the loop expects each direct child to have a Renderer.
        captainObj.GetComponent<Renderer>().sortingLayerName = "UI Alerts";
        foreach (Transform child in captainObj.transform)
        {
            child.GetComponent<Renderer>().sortingLayerName = "UI Alerts";
        }
        captain = captainObj.GetComponent<Captain>();
    }

    void OnEnable()
    {
        // Every part is hidden first so a reused window shows nothing left over from an earlier
        // result.
        allowClick = true;

        LevelClearedObj.SetActive(false);
        MissionFailedObj.SetActive(false);
        OutOfTimeMessage.SetActive(false);
        OutOfMovesMessage.SetActive(false);
        MissionFailedMessage.SetActive(false);
        ShareBoard.SetActive(false);
        Buttons[0].SetActive(false);
        Buttons[1].SetActive(false);

        for (int a = 0; a < 3; a++) { Stars[a].SetActive(false); }

        // With no GameManager everything stays hidden and no coroutine starts; each matching mode
        // picks its music, its message and its coroutine.
        if (GameManager.current != null)
        {
            if (GameManager.current.GameMode == GameManager.GameModes.TimeUp)
            {
                SoundManager.current.PlayMusic(LevelLoseMusic);
                MissionFailedObj.SetActive(true);
                OutOfTimeMessage.SetActive(true);

                // The reason string is passed on to ScoreManager.OnMissionFailed.
                StartCoroutine(DropMissionFailedBoard("time"));
            }
            if (GameManager.current.GameMode == GameManager.GameModes.OutOfMoves)
            {
                SoundManager.current.PlayMusic(LevelLoseMusic);
                MissionFailedObj.SetActive(true);
                OutOfMovesMessage.SetActive(true);

                StartCoroutine(DropMissionFailedBoard("moves"));
            }
            if (GameManager.current.GameMode == GameManager.GameModes.MissionFailed)
            {
                SoundManager.current.PlayMusic(LevelLoseMusic);
                MissionFailedObj.SetActive(true);
                MissionFailedMessage.SetActive(true);

                StartCoroutine(DropMissionFailedBoard("faied"));
            }
            if (GameManager.current.GameMode == GameManager.GameModes.LevelCleared)
            {
                SoundManager.current.PlayMusic(LevelWonMusic);
                LevelClearedObj.SetActive(true);
                StartCoroutine(CountScore());
                // The digits come from LevelFactory.CurrentLevel, while scoring in CountScore
                // reads the level object from GameManager.
                setLevelNumber(LevelFactory.CurrentLevel);
            }
        }
    }

    private void Update()
    {
        if (!allowClick)
            return;

        // Taps are ignored while the board is rising or has not landed yet, so nothing fires
        // during the drop.
        if (window.isMovingUp || !window.isLanded) return;

        // Escape behaves like Menu and leaves through GoBack.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            allowClick = false;
            StartCoroutine(GoBack());
        }

        bool clicked = false;
        Vector3 mousePosition = new Vector3(0, 0, 0);
        if (Input.GetMouseButtonDown(0))
        {
            mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            clicked = true;
        }
        // A single touch that has just begun replaces the mouse position; with two or more touches
        // only the mouse counts.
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
            // Buttons are told apart by the name of the GameObject that owns the collider under
            // the tap.
            Collider2D findme = Physics2D.OverlapPoint(new Vector2(mousePosition.x, mousePosition.y));
            if (findme != null && window.isLanded)
            {
                if (findme.gameObject.name == "Retry")
                {
                    allowClick = false;
                    StartCoroutine(Retry());
                }
                // Next and Menu both leave through GoBack; only Retry reloads the level.
                if (findme.gameObject.name == "Next")
                {
                    allowClick = false;
                    StartCoroutine(GoBack());
                }
                if (findme.gameObject.name == "Menu")
                {
                    allowClick = false;
                    StartCoroutine(GoBack());
                }
                // Sharing leaves allowClick set, so it can be tapped again, and it reacts only
                // while FBShareIcon is active.
                if (findme.gameObject.name == "FBShare" && FBShareIcon.activeSelf)
                {
                    SocialManager.current.LevelCompleteShare(GameManager.current.getLevel().LevelNumber);
                }
            }
        }
    }

    IEnumerator DropMissionFailedBoard(string reason)
    {
        // Seconds and moves are read only when the level sets a limit; otherwise 0 is reported.
        int timeLeft = 0;
        if (GameManager.current.getLevel().TimeLimit > 0)
        {
            timeLeft = HeaderTimer.current.GetSecondsLeft();
        }

        int movesLeft = 0;
        if (GameManager.current.getLevel().MaxMoves > 0)
        {
            movesLeft = HeaderMoves.current.GetMovesLeft();
        }

        ScoreManager.instance().OnMissionFailed(GameManager.current.getLevel().LevelNumber, 0, 0, movesLeft, timeLeft, reason);

        bool dialogueShown = false;

        SessionManager.current.OnMissionFailed();

        // A negative result means no offer is due; when one is shown, the interstitial further
        // down is skipped.
        int nextOffer = Offers.GetNextSpecialOffer();
        if (nextOffer >= 0)
        {
            GameObject offersObj = Instantiate(Resources.Load("Offers") as GameObject);
            Offers offers = offersObj.GetComponent<Offers>();
            offers.ShowOffer(nextOffer);
            dialogueShown = true;

            // A destroyed Unity object compares as false, so this loop ends once the offer window
            // has been destroyed.
            while (offersObj) { yield return null; }
        }

        // The board drops 0.2 s after any offer closes, and the captain turns angry 0.6 s after
        // that.
        yield return new WaitForSeconds(0.2f);
        window.DropBoard();

        yield return new WaitForSeconds(0.6f);
        captain.Angry();

        // An interstitial follows only if no offer was shown, the rotator does not limit
        // interstitials to wins, a loaded one exists, and either the last unlocked level has
        // reached InterstitialsStartLevel or AggresiveMode is on.
        if (MyAdRotator.current != null && !dialogueShown && !MyAdRotator.current.WinOnlyInterstitials)
        {
            if (ScoreManager.instance().GetLastUnlockedLevel() >= MyAdRotator.current.InterstitialsStartLevel || MyAdRotator.current.AggresiveMode)
            {
                if (MyAdRotator.current.IsInterstitialsLoaded())
                {
                    MyAdRotator.current.ShowInterstitials(false, false);
                    yield return new WaitForSeconds(1f);
                }
            }
        }

        yield return null;
    }

    IEnumerator CountScore()
    {
        // UnlockLevelEffect is set only when the newest unlocked level is replayed. Otherwise it
        // keeps its earlier value, and every dialog check below reads it.
        if (GameManager.current.getLevel().LevelNumber == ScoreManager.instance().GetLastUnlockedLevel())
        {
            LevelFactory.UnlockLevelEffect = GameManager.current.getLevel().LevelNumber;
        }

        // Clamped to fit six digits; for example, with Score2Star 2000 and Score3Star 5000, a
        // score of 3500 gives 2 stars and 6000 gives 3, while anything lower still gives 1.
        int levelScore = Mathf.Clamp(HeaderScore.current.GetScore(), 0, 999999);
        int levelStars = 1;
        if (levelScore >= GameManager.current.getLevel().Score2Star) { levelStars = 2; }
        if (levelScore >= GameManager.current.getLevel().Score3Star) { levelStars = 3; }

        // The result is drawn and then reported to the score, social and session managers before
        // any animation starts.
        setScore(levelScore);
        ScoreManager.instance().OnLevelCompleted(GameManager.current.getLevel().LevelNumber, levelStars, levelScore);
        SocialManager.current.PublishLevelCompleteAction(GameManager.current.getLevel().LevelNumber, levelStars, levelScore);
        SessionManager.current.OnLevelCompleted();

        yield return new WaitForSeconds(0.2f);
        captain.Idle();
        window.DropBoard();

        // Stars and dialogs wait until the board has fully landed.
        while (!window.isLanded)
        {
            yield return null;
        }

        for (int a = 0; a < ParticleEffects.Length; a++)
        {
            // Each particle renderer is moved to UI Alerts at order 100 so it draws over the
            // board.
            ParticleEffects[a].GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "UI Alerts";
            ParticleEffects[a].GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder = 100;
        }

        // Each star grows from scale 0 to 1.4 over 15 frames, then eases from 1.5 back to 1.0 over
        // 6 frames: 21 frames per star, 63 for three.
        for (int i = 0; i < levelStars; ++i)
        {
            SoundManager.current.PlayStarSound();
            Stars[i].transform.localScale = new Vector3(0, 0, 1);
            Stars[i].SetActive(true);
            for (int j = 0; j < 15; ++j)
            {
                Stars[i].transform.localScale = new Vector3(j / 10f, j / 10f, 1);
                yield return null;
            }
            for (int j = 15; j >= 10; --j)
            {
                Stars[i].transform.localScale = new Vector3(j / 10f, j / 10f, 1);
                yield return null;
            }
        }

        // Each dialog below sets dialogueShown, and each later one checks it, so one completion
        // shows at most one of them.
        bool dialogueShown = false;
        if (!RateUs.IsRated())
        {
            // The rate prompt appears at unlock level 10 or any multiple of 40 (40, 80, ...) while
            // the game is not yet rated.
            if (LevelFactory.UnlockLevelEffect == 10 ||
               (LevelFactory.UnlockLevelEffect > 1 && LevelFactory.UnlockLevelEffect % 40 == 0))
            {
                dialogueShown = true;
                yield return new WaitForSeconds(0.5f);
                Object.Instantiate(Resources.Load("RateUs") as GameObject);
                while (RateUs.IsRateActive) { yield return null; }
                yield return new WaitForSeconds(1f);
            }
        }

        // The Facebook reward prompt needs the login reward not yet given, an unlock level that is
        // a multiple of 23 (46, 69, ...) and a current level above 30.
        if (!dialogueShown &&
            !SocialManager.current.IsLoginRewarded() &&
            LevelFactory.UnlockLevelEffect % 23 == 0 &&
            LevelFactory.CurrentLevel > 30)
        {
            dialogueShown = true;
            yield return new WaitForSeconds(0.5f);
            Object.Instantiate(Resources.Load("FacebookReward") as GameObject);
            // The FacebookReward prompt is a RateUs too, so this waits for it.
            while (RateUs.IsRateActive) { yield return null; }
            yield return new WaitForSeconds(1f);
        }

        // Special offers come only past unlock level 10, and a negative offer index shows nothing.
        if (!dialogueShown && LevelFactory.UnlockLevelEffect > 10)
        {
            int nextOffer = Offers.GetNextSpecialOffer();
            if (nextOffer >= 0)
            {
                GameObject offersObj = Instantiate(Resources.Load("Offers") as GameObject);
                Offers offers = offersObj.GetComponent<Offers>();
                offers.ShowOffer(nextOffer);
                dialogueShown = true;

                while (offersObj) { yield return null; }
            }
        }

        // The social window is tried at multiples of 16 (16, 32, ...) when nothing else was shown.
        if (!dialogueShown && LevelFactory.UnlockLevelEffect > 1 && LevelFactory.UnlockLevelEffect % 16 == 0)
        {
            int nextOffer = Offers.GetNextSocialWindow();
            if (nextOffer >= 0)
            {
                GameObject offersObj = Instantiate(Resources.Load("Offers") as GameObject);
                Offers offers = offersObj.GetComponent<Offers>();
                offers.ShowOffer(nextOffer);
                dialogueShown = true;

                while (offersObj) { yield return null; }
            }
        }

        captain.OnLevelCompleted(levelStars);

        // Pending preference changes are written out before any ad or scene change can follow.
        PlayerPrefs.Save();


        // With delayShow the interstitial plays before the buttons appear; without it, the ad
        // comes after the share board has slid in.
        if (MyAdRotator.current != null && !dialogueShown && MyAdRotator.current.delayShow)
        {
            if (ScoreManager.instance().GetLastUnlockedLevel() >= MyAdRotator.current.InterstitialsStartLevel || MyAdRotator.current.AggresiveMode)
            {
                if (MyAdRotator.current.IsInterstitialsLoaded())
                {
                    MyAdRotator.current.ShowInterstitials(false, false);
                    yield return new WaitForSeconds(1f);
                    dialogueShown = true;
                }
            }
        }


        Buttons[0].SetActive(true);
        Buttons[1].SetActive(true);
        ShareBoard.transform.localPosition = new Vector3(-0.7f, 2f, 0f);
        ShareBoard.SetActive(true);
        // The share board slides from y 2 to just below -1.2 at 5 units per second, about 0.64 s
        // whatever the frame rate.
        while (ShareBoard.transform.localPosition.y > -1.2f)
        {
            ShareBoard.transform.localPosition -= new Vector3(0, Time.deltaTime * 5f, 0);
            yield return null;
        }

        if (MyAdRotator.current != null && !dialogueShown && !MyAdRotator.current.delayShow)
        {
            if (ScoreManager.instance().GetLastUnlockedLevel() >= MyAdRotator.current.InterstitialsStartLevel || MyAdRotator.current.AggresiveMode)
            {
                if (MyAdRotator.current.IsInterstitialsLoaded())
                {
                    yield return new WaitForSeconds(0.4f);
                    MyAdRotator.current.ShowInterstitials(false, false);
                    yield return new WaitForSeconds(1f);
                }
            }
        }

        yield return null;
    }

    /// <summary>
    /// Set the numbers on the level number
    /// </summary>
    private void setLevelNumber(int level)
    {
        // Clamped to 1..999, so one of the three branches below always matches.
        level = Mathf.Clamp(level, 1, 999);
        // All slots are hidden first so unused digits from a longer earlier number do not stay
        // visible.
        for (int a = 0; a < LevelNumberDigits.Length; a++)
        {
            LevelNumberDigits[a].GetComponent<Renderer>().enabled = false;
        }
        // More digits move the group further left to keep it centred, from x -0.21 to -0.55; level
        // 57 fills slot 0 with 5 and slot 1 with 7.
        if (level < 10)
        {
            LevelNumber.transform.localPosition = new Vector3(-0.21f, -2.031f, 0);
            LevelNumberDigits[0].sprite = AllLevelNumberDigits[(GetNthDigit(level, 1))];
            LevelNumberDigits[0].GetComponent<Renderer>().enabled = true;
        }
        else if (level < 100)
        {
            LevelNumber.transform.localPosition = new Vector3(-0.33f, -2.031f, 0);
            LevelNumberDigits[0].sprite = AllLevelNumberDigits[(GetNthDigit(level, 2))];
            LevelNumberDigits[0].GetComponent<Renderer>().enabled = true;
            LevelNumberDigits[1].sprite = AllLevelNumberDigits[(GetNthDigit(level, 1))];
            LevelNumberDigits[1].GetComponent<Renderer>().enabled = true;
        }
        else if (level < 1000)
        {
            LevelNumber.transform.localPosition = new Vector3(-0.55f, -2.031f, 0);
            LevelNumberDigits[0].sprite = AllLevelNumberDigits[(GetNthDigit(level, 3))];
            LevelNumberDigits[0].GetComponent<Renderer>().enabled = true;
            LevelNumberDigits[1].sprite = AllLevelNumberDigits[(GetNthDigit(level, 2))];
            LevelNumberDigits[1].GetComponent<Renderer>().enabled = true;
            LevelNumberDigits[2].sprite = AllLevelNumberDigits[(GetNthDigit(level, 1))];
            LevelNumberDigits[2].GetComponent<Renderer>().enabled = true;
        }
    }

    /// <summary>
    /// Set the numbers on the score
    /// </summary>
    private void setScore(int score)
    {
        score = Mathf.Clamp(score, 0, 999999);
        // The most significant digit goes in slot 0; scores under 1000 still use three slots, so
        // 42 is drawn as 0, 4, 2.
        for (int a = 0; a < 6; a++)
        {
            ScoreDigits[a].GetComponent<Renderer>().enabled = false;
        }
        if (score < 1000)
        {
            ScoreDigits[0].sprite = AllScoreDigits[(GetNthDigit(score, 3))];
            ScoreDigits[0].GetComponent<Renderer>().enabled = true;
            ScoreDigits[1].sprite = AllScoreDigits[(GetNthDigit(score, 2))];
            ScoreDigits[1].GetComponent<Renderer>().enabled = true;
            ScoreDigits[2].sprite = AllScoreDigits[(GetNthDigit(score, 1))];
            ScoreDigits[2].GetComponent<Renderer>().enabled = true;
        }
        else if (score < 10000)
        {
            ScoreDigits[0].sprite = AllScoreDigits[(GetNthDigit(score, 4))];
            ScoreDigits[0].GetComponent<Renderer>().enabled = true;
            ScoreDigits[1].sprite = AllScoreDigits[(GetNthDigit(score, 3))];
            ScoreDigits[1].GetComponent<Renderer>().enabled = true;
            ScoreDigits[2].sprite = AllScoreDigits[(GetNthDigit(score, 2))];
            ScoreDigits[2].GetComponent<Renderer>().enabled = true;
            ScoreDigits[3].sprite = AllScoreDigits[(GetNthDigit(score, 1))];
            ScoreDigits[3].GetComponent<Renderer>().enabled = true;
        }
        else if (score < 100000)
        {
            ScoreDigits[0].sprite = AllScoreDigits[(GetNthDigit(score, 5))];
            ScoreDigits[0].GetComponent<Renderer>().enabled = true;
            ScoreDigits[1].sprite = AllScoreDigits[(GetNthDigit(score, 4))];
            ScoreDigits[1].GetComponent<Renderer>().enabled = true;
            ScoreDigits[2].sprite = AllScoreDigits[(GetNthDigit(score, 3))];
            ScoreDigits[2].GetComponent<Renderer>().enabled = true;
            ScoreDigits[3].sprite = AllScoreDigits[(GetNthDigit(score, 2))];
            ScoreDigits[3].GetComponent<Renderer>().enabled = true;
            ScoreDigits[4].sprite = AllScoreDigits[(GetNthDigit(score, 1))];
            ScoreDigits[4].GetComponent<Renderer>().enabled = true;
        }
        else if (score < 1000000)
        {
            ScoreDigits[0].sprite = AllScoreDigits[(GetNthDigit(score, 6))];
            ScoreDigits[0].GetComponent<Renderer>().enabled = true;
            ScoreDigits[1].sprite = AllScoreDigits[(GetNthDigit(score, 5))];
            ScoreDigits[1].GetComponent<Renderer>().enabled = true;
            ScoreDigits[2].sprite = AllScoreDigits[(GetNthDigit(score, 4))];
            ScoreDigits[2].GetComponent<Renderer>().enabled = true;
            ScoreDigits[3].sprite = AllScoreDigits[(GetNthDigit(score, 3))];
            ScoreDigits[3].GetComponent<Renderer>().enabled = true;
            ScoreDigits[4].sprite = AllScoreDigits[(GetNthDigit(score, 2))];
            ScoreDigits[4].GetComponent<Renderer>().enabled = true;
            ScoreDigits[5].sprite = AllScoreDigits[(GetNthDigit(score, 1))];
            ScoreDigits[5].GetComponent<Renderer>().enabled = true;
        }
    }

    private int GetNthDigit(int number, int digit)
    {
        // digit counts from 1 at the ones place: for 4729 and digit 3, 4729 / 100 = 47 and 47 % 10
        // = 7.
        return (number / (int)Mathf.Pow(10, digit - 1)) % 10;
    }

    private IEnumerator Retry()
    {
        // The board is lifted first, and the reload waits until it has stopped moving up.
        window.MoveUp();
        while (window.isMovingUp)
        {
            yield return null;
        }

        // A new interstitial is requested and given 1 s before the reload.
        if (MyAdRotator.current != null)
        {
            MyAdRotator.current.RequestInterstitials();
            yield return new WaitForSeconds(1f);
        }
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);

        yield return null;
    }

    private IEnumerator GoBack()
    {
        window.MoveUp();
        while (window.isMovingUp)
        {
            yield return null;
        }

        // Levels up to 150 go to the chapter 1 scene and levels up to 350 to chapter 2.
        if (LevelFactory.CurrentLevel <= 150) // Chapter 1
        {
            // Low-memory devices and WP8 go through the LevelLoader scene, which is handed its
            // target in a static field, instead of loading chapter 1 asynchronously.
            if (JMUtil.IsLowMemoryDevice() || Application.platform == RuntimePlatform.WP8Player)
            {
                LevelLoader.Destination = LevelFactory.Chapter1Name;
                SceneManager.LoadScene("LevelLoader");
            }
            else
            {
                SceneManager.LoadSceneAsync(LevelFactory.Chapter1Name);
            }
        }
        else if (LevelFactory.CurrentLevel <= 350) // Chapter 2
        {
            SceneManager.LoadSceneAsync(LevelFactory.Chapter2Name);
        }


        yield return null;
    }
}
