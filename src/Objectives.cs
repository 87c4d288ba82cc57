/*
 * Runs the objectives window shown before a level. On enable it picks the social button, then lays
 * out the level number, the target score and each active goal panel from GameManager.current's
 * level. Update waits for the DroppingWindow to land before reading taps, and routes each tap by
 * the name of the collider hit. Play slides the window away and destroys it, clearing the static
 * IsActive; Close and Escape slide it away and load the chapter map for LevelFactory.CurrentLevel.
 */
using UnityEngine;
using System.Collections;

public class Objectives : MonoBehaviour
{
    /// <summary>
    /// Set to true in Awake and on each OnEnable. Set to false only in Close, just before the
    /// object is destroyed.
    /// </summary>
    public static bool IsActive;

    public static Objectives current = null;
    public SpriteRenderer[] LevelNumberDigits;
    public SpriteRenderer[] TargetScoreDigits;
    public Sprite[] AllLevelDigits;
    public Sprite[] AllScoreDigits;

    public GameObject TargetScore;
    public GameObject ClearAllBlocks;
    public GameObject FBConnectObject;
    public GameObject FBInviteObject;
    public GameObject BringDownItems;
    public SpriteRenderer BringDownDigit;
    public GameObject BringDownS;
    public GameObject SolveThePuzzle;
    public GameObject BeatTheBoss;
    public GameObject PutOutFlames;

    /// <summary>
    /// The DroppingWindow must sit on this same object, because Update and both coroutines read it.
    /// </summary>
    private DroppingWindow window;
    /// <summary>
    /// Reset to true on each enable. It is cleared once Play, Close or Escape starts a coroutine,
    /// so later input is ignored while the window leaves.
    /// </summary>
    private bool allowClick = true;

    void Awake()
    {

        IsActive = true;
        current = this;
        window = this.GetComponent<DroppingWindow>();
    }

    void OnEnable()
    {

        IsActive = true;
        allowClick = true;
        ArrangeSocialBoard();
        showObjectives();
    }

    /// <summary>
    /// The invite button shows only when SocialManager exists and reports a login. In every other
    /// case the connect button is shown.
    /// </summary>
    public void ArrangeSocialBoard()
    {
        if (SocialManager.current != null)
        {
            if (SocialManager.current.IsLoggedIn())
            {
                FBConnectObject.SetActive(false);
                FBInviteObject.SetActive(true);
            }
            else
            {
                FBConnectObject.SetActive(true);
                FBInviteObject.SetActive(false);
            }
        }
        else
        {
            FBConnectObject.SetActive(true);
            FBInviteObject.SetActive(false);
        }
    }

    void Update()
    {
        if (!allowClick)
            return;

        // Input is ignored while the window is still dropping in or already moving up.
        if (window.isMovingUp == true || window.isLanded == false)
            return;

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            allowClick = false;
            StartCoroutine(GoBack());
        }

        // A mouse click and a single-touch Began both count as a tap. If both happen in one frame,
        // the touch position wins because it is read second.
        bool tap = false;
        Vector3 worldpoint = new Vector3(0f, 0f, 0f);
        if (Input.GetMouseButtonDown(0))
        {
            worldpoint = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            tap = true;
        }
        if (Input.touchCount == 1)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                worldpoint = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
                tap = true;
            }
        }
        if (tap)
        {
            // OverlapPoint returns a collider at the tapped world point, and the button is
            // recognised by its GameObject name.
            Collider2D col = Physics2D.OverlapPoint(new Vector2(worldpoint.x, worldpoint.y));
            if (col != null)
            {
                if (col.gameObject.name == "Play")
                {
                    allowClick = false;
                    StartCoroutine(Close());
                }
                else if (col.gameObject.name == "FBInvite")
                {
                    // Invite does not clear allowClick, so the window stays usable afterwards.
                    // When the player is not logged in, the code logs in first; only on success
                    // does it invite and refresh the board, so the invite button replaces the
                    // connect one.
                    if (SocialManager.current != null)
                    {
                        if (SocialManager.current.IsLoggedIn())
                        {
                            SocialManager.current.Invite();
                        }
                        else
                        {
                            SocialManager.current.Login(
                            delegate (bool isConnected)
                            {
                                if (isConnected)
                                {
                                    SocialManager.current.Invite();
                                    ArrangeSocialBoard();
                                }

                            });
                        }
                    }
                }
                else if (col.gameObject.name == "Close")
                {
                    allowClick = false;
                    StartCoroutine(GoBack());
                }
            }
        }

    }

    /// <summary>
    /// Every goal panel is hidden first. Then each goal the level has is shown in a fixed order:
    /// target score, clear blocks, bring down items, puzzle, flames. orderCount counts the panels
    /// shown so far and picks each slot from the array for objectiveCount. This relies on
    /// GetTotalObjectives counting the same goals tested here, which keeps orderCount inside that
    /// array. With no GameManager, all panels stay hidden.
    /// </summary>
    void showObjectives()
    {
        TargetScore.SetActive(false);
        ClearAllBlocks.SetActive(false);
        BringDownItems.SetActive(false);
        BeatTheBoss.SetActive(false);
        SolveThePuzzle.SetActive(false);
        PutOutFlames.SetActive(false);

        if (GameManager.current == null)
            return;

        Level level = GameManager.current.getLevel();
        // objectiveCount only chooses the layout; which panels appear depends on the checks below.
        int objectiveCount = level.GetTotalObjectives();
        int orderCount = 0;

        // These are the vertical slots for each objective count: one goal sits at 0.3, two at 0.5
        // and -0.1, and three or four step down from 1. A count outside 1 to 4 leaves each panel
        // where it was.
        float yPos = 0.3f;
        float[] twoPos = new float[] { 0.5f, -0.1f };
        float[] threePos = new float[] { 1f, 0.4f, -0.2f };
        float[] fourPos = new float[] { 1f, 0.5f, 0, -0.5f };

        //show level number
        for (int i = 0; i < 3; i++)
        {
            // All three renderers are disabled first, so digits from a longer number shown earlier
            // don't linger when the window is enabled again.
            LevelNumberDigits[i].GetComponent<Renderer>().enabled = false;
        }

        // A one-digit number uses the middle renderer so it sits centred. Two digits fill slots 0
        // and 1: level 42 puts GetNthDigit(42, 2) = 4 in slot 0 and 2 in slot 1. From 1000 up,
        // only the last three digits show.
        if (level.LevelNumber < 10)
        {
            LevelNumberDigits[1].sprite = AllLevelDigits[GetNthDigit(level.LevelNumber, 1)];
            LevelNumberDigits[1].GetComponent<Renderer>().enabled = true;
        }
        else if (level.LevelNumber < 100)
        {
            LevelNumberDigits[0].sprite = AllLevelDigits[GetNthDigit(level.LevelNumber, 2)];
            LevelNumberDigits[0].GetComponent<Renderer>().enabled = true;
            LevelNumberDigits[1].sprite = AllLevelDigits[GetNthDigit(level.LevelNumber, 1)];
            LevelNumberDigits[1].GetComponent<Renderer>().enabled = true;
        }
        else
        {
            LevelNumberDigits[0].sprite = AllLevelDigits[GetNthDigit(level.LevelNumber, 3)];
            LevelNumberDigits[0].GetComponent<Renderer>().enabled = true;
            LevelNumberDigits[1].sprite = AllLevelDigits[GetNthDigit(level.LevelNumber, 2)];
            LevelNumberDigits[1].GetComponent<Renderer>().enabled = true;
            LevelNumberDigits[2].sprite = AllLevelDigits[GetNthDigit(level.LevelNumber, 1)];
            LevelNumberDigits[2].GetComponent<Renderer>().enabled = true;
        }


        // Score digits start from slot 0 and use as many renderers as the band needs. Below 1000,
        // three are always drawn, so 50 appears as 0, 5, 0. A score of 1,000,000 or more activates
        // the panel with every digit hidden.
        if (level.TargetScore > 0)
        {
            TargetScore.SetActive(true);

            for (int i = 0; i < 6; i++)
            {
                TargetScoreDigits[i].GetComponent<Renderer>().enabled = false;
            }

            if (level.TargetScore < 1000)
            {
                TargetScoreDigits[0].sprite = AllScoreDigits[GetNthDigit(level.TargetScore, 3)];
                TargetScoreDigits[0].GetComponent<Renderer>().enabled = true;
                TargetScoreDigits[1].sprite = AllScoreDigits[GetNthDigit(level.TargetScore, 2)];
                TargetScoreDigits[1].GetComponent<Renderer>().enabled = true;
                TargetScoreDigits[2].sprite = AllScoreDigits[GetNthDigit(level.TargetScore, 1)];
                TargetScoreDigits[2].GetComponent<Renderer>().enabled = true;
            }
            else if (level.TargetScore < 10000)
            {
                TargetScoreDigits[0].sprite = AllScoreDigits[GetNthDigit(level.TargetScore, 4)];
                TargetScoreDigits[0].GetComponent<Renderer>().enabled = true;
                TargetScoreDigits[1].sprite = AllScoreDigits[GetNthDigit(level.TargetScore, 3)];
                TargetScoreDigits[1].GetComponent<Renderer>().enabled = true;
                TargetScoreDigits[2].sprite = AllScoreDigits[GetNthDigit(level.TargetScore, 2)];
                TargetScoreDigits[2].GetComponent<Renderer>().enabled = true;
                TargetScoreDigits[3].sprite = AllScoreDigits[GetNthDigit(level.TargetScore, 1)];
                TargetScoreDigits[3].GetComponent<Renderer>().enabled = true;
            }
            else if (level.TargetScore < 100000)
            {
                TargetScoreDigits[0].sprite = AllScoreDigits[GetNthDigit(level.TargetScore, 5)];
                TargetScoreDigits[0].GetComponent<Renderer>().enabled = true;
                TargetScoreDigits[1].sprite = AllScoreDigits[GetNthDigit(level.TargetScore, 4)];
                TargetScoreDigits[1].GetComponent<Renderer>().enabled = true;
                TargetScoreDigits[2].sprite = AllScoreDigits[GetNthDigit(level.TargetScore, 3)];
                TargetScoreDigits[2].GetComponent<Renderer>().enabled = true;
                TargetScoreDigits[3].sprite = AllScoreDigits[GetNthDigit(level.TargetScore, 2)];
                TargetScoreDigits[3].GetComponent<Renderer>().enabled = true;
                TargetScoreDigits[4].sprite = AllScoreDigits[GetNthDigit(level.TargetScore, 1)];
                TargetScoreDigits[4].GetComponent<Renderer>().enabled = true;
            }
            else if (level.TargetScore < 1000000)
            {
                TargetScoreDigits[0].sprite = AllScoreDigits[GetNthDigit(level.TargetScore, 6)];
                TargetScoreDigits[0].GetComponent<Renderer>().enabled = true;
                TargetScoreDigits[1].sprite = AllScoreDigits[GetNthDigit(level.TargetScore, 5)];
                TargetScoreDigits[1].GetComponent<Renderer>().enabled = true;
                TargetScoreDigits[2].sprite = AllScoreDigits[GetNthDigit(level.TargetScore, 4)];
                TargetScoreDigits[2].GetComponent<Renderer>().enabled = true;
                TargetScoreDigits[3].sprite = AllScoreDigits[GetNthDigit(level.TargetScore, 3)];
                TargetScoreDigits[3].GetComponent<Renderer>().enabled = true;
                TargetScoreDigits[4].sprite = AllScoreDigits[GetNthDigit(level.TargetScore, 2)];
                TargetScoreDigits[4].GetComponent<Renderer>().enabled = true;
                TargetScoreDigits[5].sprite = AllScoreDigits[GetNthDigit(level.TargetScore, 1)];
                TargetScoreDigits[5].GetComponent<Renderer>().enabled = true;
            }

            if (objectiveCount == 1)
            {
                // The panel shifts left by a tenth for each character of the score's decimal text.
                // 12500 has five characters, so x = -0.1 - 0.5 = -0.6.
                TargetScore.transform.localPosition = new Vector2(-0.1f - (level.TargetScore.ToString().Length / 10f), yPos);
            }
            if (objectiveCount == 2)
            {
                TargetScore.transform.localPosition = new Vector2(-0.1f - (level.TargetScore.ToString().Length / 10f), twoPos[orderCount]);
            }
            if (objectiveCount == 3)
            {
                TargetScore.transform.localPosition = new Vector2(-0.1f - (level.TargetScore.ToString().Length / 10f), threePos[orderCount]);
            }
            if (objectiveCount == 4)
            {
                TargetScore.transform.localPosition = new Vector2(-0.1f - (level.TargetScore.ToString().Length / 10f), fourPos[orderCount]);
            }

            orderCount++;

        }

        if (level.MapContainsBlocks())
        {
            ClearAllBlocks.SetActive(true);

            if (objectiveCount == 1)
            {
                ClearAllBlocks.transform.localPosition = new Vector2(0.05f, yPos);
            }
            if (objectiveCount == 2)
            {
                ClearAllBlocks.transform.localPosition = new Vector2(0.05f, twoPos[orderCount]);
            }
            if (objectiveCount == 3)
            {
                ClearAllBlocks.transform.localPosition = new Vector2(0.05f, threePos[orderCount]);
            }
            if (objectiveCount == 4)
            {
                ClearAllBlocks.transform.localPosition = new Vector2(0.05f, fourPos[orderCount]);
            }

            orderCount++;

        }

        // The plural S is hidden when exactly one item must be brought down.
        if (level.BananaCount > 0)
        {
            BringDownItems.SetActive(true);

            if (level.BananaCount == 1)
            {
                BringDownS.SetActive(false);
            }
            else
            {
                BringDownS.SetActive(true);
            }

            // A single digit sprite shows the count, so it is clamped to 0 to 9; 12 items display
            // as 9.
            BringDownDigit.sprite = AllScoreDigits[Mathf.Clamp(level.BananaCount, 0, 9)];
			
			if (objectiveCount == 1)
			{
				BringDownItems.transform.localPosition = new Vector2(0.05f, yPos);
			}
			if (objectiveCount == 2)
			{
				BringDownItems.transform.localPosition = new Vector2(0.05f, twoPos[orderCount]);
			}
			if (objectiveCount == 3)
			{
				BringDownItems.transform.localPosition = new Vector2(0.05f, threePos[orderCount]);
			}
			if (objectiveCount == 4)
			{
				BringDownItems.transform.localPosition = new Vector2(0.05f, fourPos[orderCount]);
			}

            orderCount++;

        }

        // A PuzzleType of zero still counts as a puzzle; only negative values mean none.
        if (level.PuzzleType >= 0)
        {
            SolveThePuzzle.SetActive(true);

			if (objectiveCount == 1)
			{
				SolveThePuzzle.transform.localPosition = new Vector2(0.05f, yPos);
			}
			if (objectiveCount == 2)
			{
				SolveThePuzzle.transform.localPosition = new Vector2(0.05f, twoPos[orderCount]);
			}
			if (objectiveCount == 3)
			{
				SolveThePuzzle.transform.localPosition = new Vector2(0.05f, threePos[orderCount]);
			}
			if (objectiveCount == 4)
			{
				SolveThePuzzle.transform.localPosition = new Vector2(0.05f, fourPos[orderCount]);
			}

            orderCount++;
        }

        // Flames count as a goal whenever the level reports at least one switch. This panel sits
        // at x = 0 rather than 0.05.
        if (level.GetSwitchCount() > 0)
        {
            PutOutFlames.SetActive(true);

			if (objectiveCount == 1)
			{
				PutOutFlames.transform.localPosition = new Vector2(0, yPos);
			}
			if (objectiveCount == 2)
			{
				PutOutFlames.transform.localPosition = new Vector2(0, twoPos[orderCount]);
			}
			if (objectiveCount == 3)
			{
				PutOutFlames.transform.localPosition = new Vector2(0, threePos[orderCount]);
			}
			if (objectiveCount == 4)
			{
				PutOutFlames.transform.localPosition = new Vector2(0, fourPos[orderCount]);
			}

            orderCount++;
        }
    }

    /// <summary>
    /// Returns the digit at a 1-based position counted from the right. GetNthDigit(4527, 3) = 4527
    /// / 100 % 10 = 5. Mathf.Pow gives a float, which is cast back to int for the integer division.
    /// </summary>
    int GetNthDigit(int number, int digit)
    {
        return (number / (int)Mathf.Pow(10, digit - 1)) % 10;
    }

    /// <summary>
    /// Waits until the window finishes moving up, then clears IsActive and destroys this object,
    /// leaving play in the current scene.
    /// </summary>
    IEnumerator Close()
    {
        window.MoveUp();

        while (window.isMovingUp)
        {
            yield return null;
        }

        IsActive = false;
        Destroy(this.gameObject);
        yield return null;
    }

    /// <summary>
    /// After the window moves up, levels up to 150 return to chapter 1 and levels up to 350 return
    /// to chapter 2; above 350 no scene loads. Low-memory devices and WP8 set
    /// LevelLoader.Destination and load the LevelLoader scene synchronously. Other devices load
    /// chapter 1 asynchronously.
    /// </summary>
    IEnumerator GoBack()
    {
        window.MoveUp();
        while (window.isMovingUp)
        {
            yield return null;
        }

        if (LevelFactory.CurrentLevel <= 150)
        {
            if (JMUtil.IsLowMemoryDevice() || Application.platform == RuntimePlatform.WP8Player)
            {
                LevelLoader.Destination = LevelFactory.Chapter1Name;
                UnityEngine.SceneManagement.SceneManager.LoadScene("LevelLoader");
            }
            else
            {
                UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(LevelFactory.Chapter1Name);
            }
        }
        else if (LevelFactory.CurrentLevel <= 350)
        {
            UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(LevelFactory.Chapter2Name);
        }
        yield return null;
    }
}
