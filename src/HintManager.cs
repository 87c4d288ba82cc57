/*
 * Runs scripted, level-specific tutorials, but only on the newest unlocked level. OnEnable spawns
 * a pirate character inside a sliding message panel, covers the eligible board cells with overlay
 * clones, and starts one coroutine chosen by level number. Each coroutine slides the panel in from
 * the right and shows a message. It then uncovers the cells the player should look at, points the
 * hint hand at a swap or a tap, and polls shared state until the player acts before moving to the
 * next message. Swap steps finish through IsMoveValid and OnMove, which set correctMove; booster
 * steps publish AllowedBooster and poll Header's ActiveBooster. Every sequence ends by sliding the
 * panel off to the left, setting GameManager to Play mode and destroying this object.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Lives for a single tutorial run. Setup happens in OnEnable, the running sequence owns all
/// timing, and the sequence's final Destroy ends the object. The swap and booster checks are the
/// only points where outside input reaches the running sequence.
/// </summary>
public class HintManager : MonoBehaviour
{
    /// <summary>
    /// Assigned first thing in OnEnable, before the null-level and skip exits. It therefore refers
    /// to this instance even on runs that destroy it straight away.
    /// </summary>
    public static HintManager current;

    /// <summary>
    /// Cloned once in OnEnable. Its Captain component is kept in pirate, and every sequence drives
    /// its speech and animation calls through that field.
    /// </summary>
    public GameObject PiratePrefab;
    Captain pirate;
    /// <summary>
    /// Activated before each hint or tap is shown and deactivated when a step ends. The pointing
    /// itself goes through HintHand.current.
    /// </summary>
    public GameObject HintHandObj;
    /// <summary>
    /// Prefab cloned once per eligible board cell by InstantiateCells. An active clone covers its
    /// cell, and GrayAll and the UnGray methods switch clones on and off rather than creating or
    /// destroying them.
    /// </summary>
    public GameObject CellOverGround;

    /// <summary>
    /// Camera.main, cached in OnEnable. The slide-in loops stop at its x, and GetYPosition converts
    /// viewport fractions through it.
    /// </summary>
    Camera gameCamera;
    /// <summary>
    /// Carries the pirate and the message objects. InitMessages scales it and parks it off-screen
    /// to the right; the sequences then move it a fixed step per frame.
    /// </summary>
    public GameObject HintMessagesObj;
    /// <summary>
    /// Indexed by ShowHintMessage. The sequences use indices 0 through 24, so the array needs at
    /// least 25 entries.
    /// </summary>
    public GameObject[] HintMessages;

    /// <summary>
    /// Public, but OnEnable overwrites it with Header.current.BananaObj before use. ShowHint13
    /// pulses it and restores its scale.
    /// </summary>
    public GameObject HeaderBanana;
    /// <summary>
    /// Fetched once in OnEnable. GetJewel lookups, the overlay grid and GetYPosition all read this
    /// instance.
    /// </summary>
    Level level;

    /// <summary>
    /// Holds a booster name only while a booster step waits for the player to select that booster:
    /// "Lightening", "SilverBooster", "GoldBooster", "OrbBooster" or "Storm". It is an empty string
    /// at every other time.
    /// </summary>
    public string AllowedBooster = "";

    /// <summary>
    /// Set true only by OnMove, after a swap that IsMoveValid accepted has landed. Each swap loop
    /// spins until it is true, and the sequences set it back to false before the next swap step.
    /// </summary>
    bool correctMove;
    /// <summary>
    /// With destinationJewel, this is the expected swap pair that IsMoveValid compares against by
    /// row and column. Each swap step assigns both before it starts polling. Both stay null until a
    /// sequence's first swap step.
    /// </summary>
    Jewel targetJewel;
    Jewel destinationJewel;

    /// <summary>
    /// Overlay clones from InstantiateCells, each at world position (column, row). The gray helpers
    /// find a cell by comparing that position with a column and row.
    /// </summary>
    List<GameObject> cellOvergrounds = new List<GameObject>();


    /// <summary>
    /// Fixed order matters here. The pirate is spawned before the level check, and InstantiateCells
    /// must run before any sequence, because every gray helper walks the list it fills. Only then
    /// does the level number choose a coroutine.
    /// </summary>
    private void OnEnable()
    {

        current = this;

        gameCamera = Camera.main;

        HeaderBanana = Header.current.BananaObj;

        GameObject captain = Instantiate(PiratePrefab);
        // Parenting the pirate to the panel makes it travel with every slide. The local offset
        // (-3.12, 0.2) and the 0.8 scale are in the panel's own space, which InitMessages later
        // rescales.
        captain.transform.parent = HintMessagesObj.transform;
        captain.transform.localPosition = new Vector3(-3.12f, 0.2f, 0);
        captain.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
        pirate = captain.GetComponent<Captain>();


        // A null level leaves nothing to teach, so the object removes itself without creating
        // overlays.
        level = GameManager.current.getLevel();
        if (level == null)
        {
            Destroy(gameObject);
            return;
        }
        // IsHintShown is true for any level other than the newest unlocked one. For example,
        // replaying level 1 after unlocking level 5 skips straight to Play mode with no overlays
        // created.
        if (IsHintShown(level.LevelNumber)) { GameManager.current.GameMode = GameManager.GameModes.Play; Destroy(gameObject); return; }

        // Overlays are created active, so every eligible cell is covered from here until a
        // sequence uncovers it. ShowHint1 relies on this, because it never calls GrayAll before
        // its first hint.
        InstantiateCells();

        // At most one of the level checks below matches. A level number not listed here starts no
        // sequence.
        if (level.LevelNumber == 1) StartCoroutine(ShowHint1());
        // Adds 3 to booster 0 before its tutorial so the player has one to use. Levels 8, 12, 16,
        // 23 and 171 do the same for boosters 1-4, and 171 reuses booster 4. The grant happens
        // only on runs that reach this line, that is, on the newest unlocked level. GameManager's
        // "tutorial-shown-" key runs the tutorials up to level 30 once a device; 171's runs every
        // time, so the same key keeps its grant to the first run.
        if (level.LevelNumber == 3) { ScoreManager.instance().SetBoosterCount(0, 3 + ScoreManager.instance().GetBoosterCount(0)); Header.current.ShowBoosterCounts(); StartCoroutine(ShowHint3()); }
        if (level.LevelNumber == 7) StartCoroutine(ShowHint7());
        if (level.LevelNumber == 8) { ScoreManager.instance().SetBoosterCount(1, 3 + ScoreManager.instance().GetBoosterCount(1)); Header.current.ShowBoosterCounts(); StartCoroutine(ShowHint8()); }
        if (level.LevelNumber == 9) StartCoroutine(ShowHint9());
        if (level.LevelNumber == 11) StartCoroutine(ShowHint11());
        if (level.LevelNumber == 12) { ScoreManager.instance().SetBoosterCount(2, 3 + ScoreManager.instance().GetBoosterCount(2)); Header.current.ShowBoosterCounts(); StartCoroutine(ShowHint12()); }
        if (level.LevelNumber == 13) StartCoroutine(ShowHint13());
        if (level.LevelNumber == 15) StartCoroutine(ShowHint15());
        if (level.LevelNumber == 16) { ScoreManager.instance().SetBoosterCount(3, 3 + ScoreManager.instance().GetBoosterCount(3)); Header.current.ShowBoosterCounts(); StartCoroutine(ShowHint16()); }
        if (level.LevelNumber == 20) StartCoroutine(ShowHint20());
        if (level.LevelNumber == 23) { ScoreManager.instance().SetBoosterCount(4, 3 + ScoreManager.instance().GetBoosterCount(4)); Header.current.ShowBoosterCounts(); StartCoroutine(ShowHint23()); }
        if (level.LevelNumber == 171) { if (PlayerPrefs.GetString("tutorial-shown-171", "no") == "no") { PlayerPrefs.SetString("tutorial-shown-171", "yes"); ScoreManager.instance().SetBoosterCount(4, 3 + ScoreManager.instance().GetBoosterCount(4)); } Header.current.ShowBoosterCounts(); StartCoroutine(ShowHint171()); }
    }

    /// <summary>
    /// Returns false only when level equals ScoreManager's last unlocked level. The result depends
    /// on that equality alone, not on whether this tutorial has played before.
    /// </summary>
    public bool IsHintShown(int level)
    {
        if (ScoreManager.instance().GetLastUnlockedLevel() != level) return true;
        return false;
    }

    /// <summary>
    /// Level 1 sequence with three guided swaps: (3,3)&lt;-&gt;(3,4), then (5,2)&lt;-&gt;(4,2),
    /// then (0,1)&lt;-&gt;(1,1). The panel steps higher between them, to 0.6 and then 0.7 of the
    /// viewport. Most other sequences follow this same slide-in, hint-loop and slide-out shape.
    /// </summary>
    IEnumerator ShowHint1()
    {

        // The one-second wait comes before InitMessages, so the panel is placed only after the
        // board has had time to appear.
        yield return new WaitForSeconds(1.0f);
        InitMessages(0.35f);

        SoundManager.current.PlayBoardMoveSound();
        ShowHintMessage(0, 0.35f);
        HintMessagesObj.SetActive(true);

        // Moves 0.5 world units per frame. Starting 18 units right of the camera, the panel
        // reaches the camera's x after 36 frames, and the loop exits once it is at or left of that
        // point.
        while (HintMessagesObj.transform.position.x > gameCamera.transform.position.x)
        {
            HintMessagesObj.transform.position -= new Vector3(0.5f, 0, 0);
            yield return null;
        }

        pirate.SayWellThen();
        yield return new WaitForSeconds(1.0f);
        pirate.Mumble(0);

        // The Match is rebuilt and its cells uncovered on every pass, and HintHand replays its
        // hint each second until OnMove sets correctMove. Slots 0 and 1 are the pair IsMoveValid
        // checks; slots 2 and 3 only add cells to uncover and to pass to HintHand.
        while (!correctMove)
        {
            HintHandObj.SetActive(true);
            Match hint = new Match();
            hint.length = 4;
            hint.jewels = new Jewel[4];
            targetJewel = level.GetJewel(3, 3);
            destinationJewel = level.GetJewel(3, 4);
            hint.jewels[0] = targetJewel;
            hint.jewels[1] = destinationJewel;
            hint.jewels[2] = level.GetJewel(2, 4);
            hint.jewels[3] = level.GetJewel(4, 4);
            UnGray(hint);

            HintHand.current.ShowHint(hint);
            
            yield return new WaitForSeconds(1f);
        }
        // Only reached after correctMove became true, so this line marks the first swap's success.
        pirate.SayAha(0);
        yield return new WaitForSeconds(1.0f);

        // Re-covers every cell so the next step starts from a fully covered board. UnGray only
        // ever removes covers, so without this call the first hint's cells would stay open.
        GrayAll();

        SoundManager.current.PlayBoardMoveSound();
        // Climbs 0.2 per frame until the panel's y reaches GetYPosition(0.6). The target depends
        // on board size, so the number of frames varies by level.
        while (HintMessagesObj.transform.position.y < GetYPosition(0.6f))
        {
            HintMessagesObj.transform.position += new Vector3(0, 0.2f, 0);
            yield return null;
        }
        // Reset after the slide and before the next loop. Without it, the loop below would exit at
        // once on the first swap's flag.
        correctMove = false;
        ShowHintMessage(1, 0.65f);
        pirate.Idle();
        yield return new WaitForSeconds(0.1f);
        pirate.Mumble(1);
        //play match
        while (!correctMove) {
            HintHandObj.SetActive(true);
            Match hint = new Match();
            hint.length = 4;
            hint.jewels = new Jewel[4];
            targetJewel = level.GetJewel(5, 2);
            destinationJewel = level.GetJewel(4, 2);
            hint.jewels[0] = targetJewel;
            hint.jewels[1] = destinationJewel;
            hint.jewels[2] = level.GetJewel(4, 1);
            hint.jewels[3] = level.GetJewel(4, 0);
            UnGray(hint);

            HintHand.current.ShowHint(hint);

            yield return new WaitForSeconds(1.2f);
        }
        yield return new WaitForSeconds(0.5f);
        GrayAll();
        HintHandObj.SetActive(false);
        pirate.LaughShort();
        yield return new WaitForSeconds(0.7f);
        SoundManager.current.PlayBoardMoveSound();
        // A slower climb, at 0.1 per frame, to 0.7 of the viewport.
        while (HintMessagesObj.transform.position.y < GetYPosition(0.7f))
        {
            HintMessagesObj.transform.position += new Vector3(0, 0.1f, 0);
            yield return null;
        }
        correctMove = false;
        ShowHintMessage(2, 0.7f);
        pirate.Mumble(2);
        //play match
        while (!correctMove)
        {
            HintHandObj.SetActive(true);
            Match hint = new Match();
            hint.length = 4;
            hint.jewels = new Jewel[4];
            targetJewel = level.GetJewel(0, 1);
            destinationJewel = level.GetJewel(1, 1);
            hint.jewels[0] = targetJewel;
            hint.jewels[1] = destinationJewel;
            hint.jewels[2] = level.GetJewel(1, 2);
            hint.jewels[3] = level.GetJewel(1, 3);
            UnGray(hint);

            HintHand.current.ShowHint(hint);

            yield return new WaitForSeconds(1.2f);
        }
        HintHandObj.SetActive(false);
        // Uncovers the whole board before the closing lines, so the player starts Play mode with
        // no covers left.
        UnGrayAll();
        pirate.Idle();
        yield return new WaitForSeconds(0.5f);
        pirate.SayOffWeGoNow();
        yield return new WaitForSeconds(2.0f);
        SoundManager.current.PlayBoardMoveSound();
        // The exit loop checks local x, while the entry loop compared world x with the camera. The
        // panel moves 0.5 per frame until its local x is -12 or less.
        while (HintMessagesObj.transform.localPosition.x > -12)
        {
            HintMessagesObj.transform.position -= new Vector3(0.5f, 0, 0);
            yield return null;
        }
        // Setting GameMode to Play and destroying this object is how every sequence hands the
        // level back to normal play.
        GameManager.current.GameMode = GameManager.GameModes.Play;
        Destroy(gameObject);

        yield return null;
    }

    /// <summary>
    /// Level 3 tutorial for booster slot 0. It pulses the header icon, waits for the player to
    /// select "Lightening", and then waits until that booster is no longer active after tapping
    /// jewel (1,1).
    /// </summary>
    IEnumerator ShowHint3()
    {

        yield return new WaitForSeconds(1.0f);
        InitMessages(0.35f);

        SoundManager.current.PlayBoardMoveSound();
        ShowHintMessage(11, 0.35f);
        HintMessagesObj.SetActive(true);

        while (HintMessagesObj.transform.position.x > gameCamera.transform.position.x)
        {
            HintMessagesObj.transform.position -= new Vector3(0.5f, 0, 0);
            yield return null;
        }

        // Covers the board while the header icon is pointed out, so only the icon stands out.
        GrayAll();
        pirate.SayAha(1);
        yield return new WaitForSeconds(1.5f);
        pirate.Mumble(0);
        //ring on icon
        GameObject boosterIcon = Header.current.GetBoosterGameObject(0);
        // Four pulses of 12 steps up and 12 down, 0.02 each, peaking 0.24 above the starting
        // scale. This level steps on WaitForFixedUpdate, so its pace follows the physics timestep.
        // Levels 8, 12, 16 and 23 use five frame-stepped pulses.
        for(int n=0;n<4;n++) { 
        for (int i = 0; i < 12; i++)
        {
            boosterIcon.transform.localScale += new Vector3(0.02f, 0.02f, 0);
            yield return new WaitForFixedUpdate();
        }
        for (int i = 0; i < 12; i++)
        {
            boosterIcon.transform.localScale -= new Vector3(0.02f, 0.02f, 0);
            yield return new WaitForFixedUpdate();
        }
    }
        // Snaps the icon back to unit scale instead of relying on the float steps cancelling
        // exactly.
        boosterIcon.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        SoundManager.current.PlayBoardMoveSound();
        while (HintMessagesObj.transform.position.y < GetYPosition(0.6f))
        {
            HintMessagesObj.transform.position += new Vector3(0, 0.2f, 0);
            yield return null;
        }
        //if booster is not pressed
        HintHandObj.SetActive(true);
        // The tap marker sits one unit right of and 0.8 below the icon's world position.
        HintHand.current.ShowTap(new Vector2(boosterIcon.transform.position.x+1, boosterIcon.transform.position.y-0.8f));
        ShowHintMessage(12, 0.6f);
        pirate.Mumble(2);
        yield return new WaitForSeconds(0.5f);

        // AllowedBooster is published only for the wait below and cleared as soon as the player
        // selects the booster. The loop has no timeout, so this step lasts as long as the player
        // takes.
        AllowedBooster = "Lightening";
        while (Header.current.ActiveBooster != "Lightening")
        {
            yield return null;
        }
        AllowedBooster = "";

        HintHandObj.SetActive(false);

        SoundManager.current.PlayBoardMoveSound();
        while (HintMessagesObj.transform.position.y < GetYPosition(0.7f))
        {
            HintMessagesObj.transform.position += new Vector3(0, 0.2f, 0);
            yield return null;
        }
        correctMove = false;
        ShowHintMessage(13, 0.7f);
        pirate.Mumble(1);
        HintHandObj.SetActive(true);
        // A fixed world point near jewel (1,1). On this board a jewel's column and row equal its
        // world x and y, which is what ShowHint12 computes from.
        HintHand.current.ShowTap(new Vector2(1.9f, 0.4f));
        // This one-jewel Match only serves UnGray, uncovering the target cell. This step ends on
        // the booster state, not on a swap, so targetJewel is not set.
        Match hint = new Match();
        hint.length = 1;
        hint.jewels = new Jewel[1];
        hint.jewels[0] = level.GetJewel(1, 1);

        UnGray(hint);

        // Ends once ActiveBooster is no longer "Lightening", however the header clears it.
        while (Header.current.ActiveBooster =="Lightening")
        {
            yield return null;
        }

        yield return new WaitForSeconds(0.5f);
        UnGrayAll();
        HintHandObj.SetActive(false);
        pirate.LaughHoHo();
        yield return new WaitForSeconds(1.0f);

        SoundManager.current.PlayBoardMoveSound();
        while (HintMessagesObj.transform.localPosition.x > -12)
        {
            HintMessagesObj.transform.position -= new Vector3(0.5f, 0, 0);
            yield return null;
        }
        GameManager.current.GameMode = GameManager.GameModes.Play;
        Destroy(gameObject);
        yield return null;
    }

    /// <summary>
    /// Level 7 sequence with two swaps: (3,6)&lt;-&gt;(3,5) with a five-cell hint, then
    /// (3,5)&lt;-&gt;(2,5). Unlike most sequences, the first message appears only after the
    /// slide-in, and the panel moves down, not up, between steps.
    /// </summary>
    IEnumerator ShowHint7()
    {

        yield return new WaitForSeconds(1.0f);
        InitMessages(0.35f);

        SoundManager.current.PlayBoardMoveSound();
        

        HintMessagesObj.SetActive(true);

        while (HintMessagesObj.transform.position.x > gameCamera.transform.position.x)
        {
            HintMessagesObj.transform.position -= new Vector3(0.5f, 0, 0);
            yield return null;
        }

        ShowHintMessage(3, 0.35f);

        pirate.SayRight();
        yield return new WaitForSeconds(1.5f);
        pirate.Mumble(4);
        while (!correctMove)
        {
            HintHandObj.SetActive(true);
            Match hint = new Match();
            hint.length = 5;
            hint.jewels = new Jewel[5];
            targetJewel = level.GetJewel(3, 6);
            destinationJewel = level.GetJewel(3, 5);
            hint.jewels[0] = targetJewel;
            hint.jewels[1] = destinationJewel;
            hint.jewels[2] = level.GetJewel(2, 5);
            hint.jewels[3] = level.GetJewel(4, 5);
            hint.jewels[4] = level.GetJewel(5, 5);
            UnGray(hint);

            HintHand.current.ShowHint(hint);

            yield return new WaitForSeconds(1f);
        }
        SoundManager.current.PlayBoardMoveSound();
        // Descends 0.2 per frame while the panel is above GetYPosition(0.3). This is the reverse
        // of the upward moves used elsewhere.
        while (HintMessagesObj.transform.position.y > GetYPosition(0.3f))
        {
            HintMessagesObj.transform.position -= new Vector3(0, 0.2f, 0);
            yield return null;
        }
        GrayAll();
        correctMove = false;
        ShowHintMessage(4, 0.35f);
        pirate.SayAha(0);
        yield return new WaitForSeconds(0.9f);
        pirate.Mumble(2);
        //play match
        while (!correctMove)
        {
            HintHandObj.SetActive(true);
            Match hint = new Match();
            hint.length = 4;
            hint.jewels = new Jewel[4];
            // The second pair starts from cell (3,5), the destination of the first swap, read
            // again now.
            targetJewel = level.GetJewel(3, 5);
            destinationJewel = level.GetJewel(2, 5);
            hint.jewels[0] = targetJewel;
            hint.jewels[1] = destinationJewel;
            hint.jewels[2] = level.GetJewel(2, 6);
            hint.jewels[3] = level.GetJewel(2, 4);
            UnGray(hint);

            HintHand.current.ShowHint(hint);

            yield return new WaitForSeconds(1.2f);
        }
        GrayAll();
        HintHandObj.SetActive(false);
        pirate.LaughShort();
        yield return new WaitForSeconds(1.0f);

        SoundManager.current.PlayBoardMoveSound();

        // Uncovers everything before the exit slide, after the short pause for the laugh.
        UnGrayAll();

        while (HintMessagesObj.transform.localPosition.x > -12)
        {
            HintMessagesObj.transform.position -= new Vector3(0.5f, 0, 0);
            yield return null;
        }
        GameManager.current.GameMode = GameManager.GameModes.Play;
        Destroy(gameObject);
        yield return null;
    }

    /// <summary>
    /// Level 8 follows ShowHint3's shape for booster slot 1 ("SilverBooster"), with five
    /// frame-stepped pulses. It then adds a swap step at 0.8 of the viewport, which is why
    /// targetJewel and destinationJewel are set afterwards.
    /// </summary>
    IEnumerator ShowHint8()
    {

        yield return new WaitForSeconds(1.0f);
        InitMessages(0.35f);

        SoundManager.current.PlayBoardMoveSound();
        ShowHintMessage(14, 0.35f);
        HintMessagesObj.SetActive(true);

        while (HintMessagesObj.transform.position.x > gameCamera.transform.position.x)
        {
            HintMessagesObj.transform.position -= new Vector3(0.5f, 0, 0);
            yield return null;
        }

        GrayAll();
        pirate.SayWellThen();
        yield return new WaitForSeconds(1.0f);
        pirate.Mumble(0);
        //ring on icon
        GameObject boosterIcon = Header.current.GetBoosterGameObject(1);
        // Five pulses, each 24 frames long, so about 120 frames of pulsing at the display's frame
        // rate.
        for (int n = 0; n < 5; n++)
        {
            for (int i = 0; i < 12; i++)
            {
                boosterIcon.transform.localScale += new Vector3(0.02f, 0.02f, 0);
                yield return null;
            }
            for (int i = 0; i < 12; i++)
            {
                boosterIcon.transform.localScale -= new Vector3(0.02f, 0.02f, 0);
                yield return null;
            }
        }
        boosterIcon.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        SoundManager.current.PlayBoardMoveSound();
        while (HintMessagesObj.transform.position.y < GetYPosition(0.6f))
        {
            HintMessagesObj.transform.position += new Vector3(0, 0.2f, 0);
            yield return null;
        }
        //if booster is not pressed
        HintHandObj.SetActive(true);
        HintHand.current.ShowTap(new Vector2(boosterIcon.transform.position.x + 1, boosterIcon.transform.position.y - 0.8f));
        ShowHintMessage(12, 0.6f);
        pirate.Mumble(2);
        yield return new WaitForSeconds(0.5f);

        AllowedBooster = "SilverBooster";
        // Polled every frame. The booster selection in Header is the only thing that ends this
        // wait.
        while (Header.current.ActiveBooster != "SilverBooster")
        {
            yield return null;
        }
        AllowedBooster = "";

        HintHandObj.SetActive(false);

        SoundManager.current.PlayBoardMoveSound();
        while (HintMessagesObj.transform.position.y < GetYPosition(0.7f))
        {
            HintMessagesObj.transform.position += new Vector3(0, 0.2f, 0);
            yield return null;
        }
        correctMove = false;
        ShowHintMessage(13, 0.7f);
        pirate.Mumble(1);
        HintHandObj.SetActive(true);
        // A fixed world point near jewel (2,1), using the same offset as level 3's tap at (1,1).
        HintHand.current.ShowTap(new Vector2(2.9f, 0.4f));
        Match hint = new Match();
        hint.length = 1;
        hint.jewels = new Jewel[1];
        hint.jewels[0] = level.GetJewel(2, 1);

        UnGray(hint);

        // Moves on once ActiveBooster is no longer "SilverBooster".
        while (Header.current.ActiveBooster == "SilverBooster")
        {
            yield return null;
        }

        yield return new WaitForSeconds(0.5f);
        GrayAll();
        HintHandObj.SetActive(false);
        pirate.SayAha(0);
        yield return new WaitForSeconds(1.0f);

        SoundManager.current.PlayBoardMoveSound();
        while (HintMessagesObj.transform.position.y < GetYPosition(0.8f))
        {
            HintMessagesObj.transform.position += new Vector3(0, 0.2f, 0);
            yield return null;
        }
        GrayAll();
        correctMove = false;
        ShowHintMessage(4, 0.7f);
        pirate.Mumble(5);
        
        //play match
            correctMove = false;
            // The Match is built and its cells uncovered once, before the loop, since nothing
            // changes between passes. The loop only re-shows the hand. The variable is reused from
            // the tap step.
            hint = new Match();
            hint.length = 4;
            hint.jewels = new Jewel[4];
            // targetJewel and destinationJewel are read here, after the booster step, so they are
            // whatever jewels occupy (1,3) and (2,3) at this moment.
            targetJewel = level.GetJewel(1, 3);
            destinationJewel = level.GetJewel(2, 3);
            hint.jewels[0] = targetJewel;
            hint.jewels[1] = destinationJewel;
            hint.jewels[2] = level.GetJewel(2, 1);
            hint.jewels[3] = level.GetJewel(2, 2);
            UnGray(hint);

        while (!correctMove)
        {
            HintHandObj.SetActive(true);

            HintHand.current.ShowHint(hint);

            yield return new WaitForSeconds(1.2f);
        }
        UnGrayAll();
        pirate.LaughLong();
        yield return new WaitForSeconds(0.5f);

        SoundManager.current.PlayBoardMoveSound();
        while (HintMessagesObj.transform.localPosition.x > -12)
        {
            HintMessagesObj.transform.position -= new Vector3(0.5f, 0, 0);
            yield return null;
        }
        GameManager.current.GameMode = GameManager.GameModes.Play;
        Destroy(gameObject);
        yield return null;
    }


    /// <summary>
    /// Level 9 guides a single swap, (4,7)&lt;-&gt;(4,6). The Match's length is 5, but only slots 0
    /// and 1 are filled; UnGray's Unity truth test skips the null slots.
    /// </summary>
    IEnumerator ShowHint9()
    {

        yield return new WaitForSeconds(1.0f);
        InitMessages(0.35f);

        SoundManager.current.PlayBoardMoveSound();


        HintMessagesObj.SetActive(true);

        while (HintMessagesObj.transform.position.x > gameCamera.transform.position.x)
        {
            HintMessagesObj.transform.position -= new Vector3(0.5f, 0, 0);
            yield return null;
        }

        ShowHintMessage(5, 0.35f);

        pirate.SayAha(0);
        yield return new WaitForSeconds(1.0f);
        pirate.Mumble(0);
        // correctMove is still false from field initialisation, because nothing in this sequence
        // has set it yet.
        while (!correctMove)
        {
            HintHandObj.SetActive(true);
            Match hint = new Match();
            hint.length = 5;
            hint.jewels = new Jewel[5];
            targetJewel = level.GetJewel(4, 7);
            destinationJewel = level.GetJewel(4, 6);
            hint.jewels[0] = targetJewel;
            hint.jewels[1] = destinationJewel;
            UnGray(hint);

            HintHand.current.ShowHint(hint);

            yield return new WaitForSeconds(1f);
        }
        yield return new WaitForSeconds(0.5f);
        UnGrayAll();
        HintHandObj.SetActive(false);
        pirate.LaughLong();
        yield return new WaitForSeconds(1.0f);

        SoundManager.current.PlayBoardMoveSound();

        UnGrayAll();

        while (HintMessagesObj.transform.localPosition.x > -12)
        {
            HintMessagesObj.transform.position -= new Vector3(0.5f, 0, 0);
            yield return null;
        }
        GameManager.current.GameMode = GameManager.GameModes.Play;
        Destroy(gameObject);
        yield return null;
    }

    /// <summary>
    /// Level 11 starts the panel at 0.65 of the viewport. It guides a six-cell hint for
    /// (7,0)&lt;-&gt;(7,1), then (7,1)&lt;-&gt;(7,2), rising to 0.7 between them.
    /// </summary>
    IEnumerator ShowHint11()
    {

        yield return new WaitForSeconds(1.0f);
        InitMessages(0.65f);

        SoundManager.current.PlayBoardMoveSound();

        HintMessagesObj.SetActive(true);

        // Same 36-frame slide-in as the other sequences, since InitMessages always parks the panel
        // 18 units right.
        while (HintMessagesObj.transform.position.x > gameCamera.transform.position.x)
        {
            HintMessagesObj.transform.position -= new Vector3(0.5f, 0, 0);
            yield return null;
        }

        ShowHintMessage(6, 0.65f);

        pirate.Mumble(0);
        while (!correctMove)
        {
            HintHandObj.SetActive(true);
            Match hint = new Match();
            hint.length = 6;
            hint.jewels = new Jewel[6];
            targetJewel = level.GetJewel(7, 0);
            destinationJewel = level.GetJewel(7, 1);
            hint.jewels[0] = targetJewel;
            hint.jewels[1] = destinationJewel;
            hint.jewels[2] = level.GetJewel(7, 2);
            hint.jewels[3] = level.GetJewel(7, 3);
            hint.jewels[4] = level.GetJewel(6, 1);
            hint.jewels[5] = level.GetJewel(8, 1);
            UnGray(hint);

            HintHand.current.ShowHint(hint);
            yield return new WaitForSeconds(1f);
        }
        GrayAll();
        SoundManager.current.PlayBoardMoveSound();
        while (HintMessagesObj.transform.position.y < GetYPosition(0.7f))
        {
            HintMessagesObj.transform.position += new Vector3(0, 0.2f, 0);
            yield return null;
        }
        correctMove = false;
        ShowHintMessage(4, 0.7f);
        pirate.SayAha(0);
        yield return new WaitForSeconds(0.9f);
        pirate.Mumble(2);
        //play match
        while (!correctMove)
        {
            HintHandObj.SetActive(true);
            Match hint = new Match();
            hint.length = 4;
            hint.jewels = new Jewel[4];
            targetJewel = level.GetJewel(7, 1);
            destinationJewel = level.GetJewel(7, 2);
            hint.jewels[0] = targetJewel;
            hint.jewels[1] = destinationJewel;
            hint.jewels[2] = level.GetJewel(7, 3);
            hint.jewels[3] = level.GetJewel(7, 4);
            UnGray(hint);

            HintHand.current.ShowHint(hint);

            yield return new WaitForSeconds(1.2f);
        }
        GrayAll();

        HintHandObj.SetActive(false);
        pirate.LaughShort();
        yield return new WaitForSeconds(1.0f);

        SoundManager.current.PlayBoardMoveSound();

        UnGrayAll();

        while (HintMessagesObj.transform.localPosition.x > -12)
        {
            HintMessagesObj.transform.position -= new Vector3(0.5f, 0, 0);
            yield return null;
        }
        GameManager.current.GameMode = GameManager.GameModes.Play;
        Destroy(gameObject);
        yield return null;
    }

    /// <summary>
    /// Level 12 covers booster slot 2 ("GoldBooster") and then one swap. Both the tap marker and
    /// the swap start from cell (3,2).
    /// </summary>
    IEnumerator ShowHint12()
    {

        yield return new WaitForSeconds(1.0f);
        InitMessages(0.35f);

        SoundManager.current.PlayBoardMoveSound();
        ShowHintMessage(15, 0.35f);
        HintMessagesObj.SetActive(true);

        while (HintMessagesObj.transform.position.x > gameCamera.transform.position.x)
        {
            HintMessagesObj.transform.position -= new Vector3(0.5f, 0, 0);
            yield return null;
        }

        GrayAll();
        pirate.SayWellThen();
        yield return new WaitForSeconds(1.0f);
        pirate.Mumble(0);
        //ring on icon
        GameObject boosterIcon = Header.current.GetBoosterGameObject(2);
        for (int n = 0; n < 5; n++)
        {
            for (int i = 0; i < 12; i++)
            {
                boosterIcon.transform.localScale += new Vector3(0.02f, 0.02f, 0);
                yield return null;
            }
            for (int i = 0; i < 12; i++)
            {
                boosterIcon.transform.localScale -= new Vector3(0.02f, 0.02f, 0);
                yield return null;
            }
        }
        boosterIcon.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        SoundManager.current.PlayBoardMoveSound();
        while (HintMessagesObj.transform.position.y < GetYPosition(0.6f))
        {
            HintMessagesObj.transform.position += new Vector3(0, 0.2f, 0);
            yield return null;
        }
        //if booster is not pressed
        HintHandObj.SetActive(true);
        HintHand.current.ShowTap(new Vector2(boosterIcon.transform.position.x + 1, boosterIcon.transform.position.y - 0.8f));
        ShowHintMessage(12, 0.6f);
        pirate.Mumble(2);
        yield return new WaitForSeconds(0.5f);

        AllowedBooster = "GoldBooster";
        // Waits, with no timeout, for the player to select "GoldBooster" in the header.
        while (Header.current.ActiveBooster != "GoldBooster")
        {
            yield return null;
        }
        AllowedBooster = "";

        HintHandObj.SetActive(false);

        SoundManager.current.PlayBoardMoveSound();
        while (HintMessagesObj.transform.position.y < GetYPosition(0.7f))
        {
            HintMessagesObj.transform.position += new Vector3(0, 0.2f, 0);
            yield return null;
        }
        correctMove = false;
        ShowHintMessage(13, 0.7f);
        pirate.Mumble(1);

        Match hint = new Match();
        hint.length = 1;
        hint.jewels = new Jewel[1];
        hint.jewels[0] = level.GetJewel(3, 2);
        
        HintHandObj.SetActive(true);
        // The tap point comes from the jewel's own column and row. For (3,2) it is (4, 1.2), the
        // same +1 / -0.8 offset used for the header icons.
        HintHand.current.ShowTap(new Vector2(hint.jewels[0].column+1, hint.jewels[0].row-0.8f));

        UnGray(hint);

        // Moves on once ActiveBooster is no longer "GoldBooster".
        while (Header.current.ActiveBooster == "GoldBooster")
        {
            yield return null;
        }

        yield return new WaitForSeconds(0.5f);
        GrayAll();
        HintHandObj.SetActive(false);
        pirate.SayAha(0);
        yield return new WaitForSeconds(1.0f);

        SoundManager.current.PlayBoardMoveSound();
        while (HintMessagesObj.transform.position.y < GetYPosition(0.8f))
        {
            HintMessagesObj.transform.position += new Vector3(0, 0.2f, 0);
            yield return null;
        }
        GrayAll();
        correctMove = false;
        ShowHintMessage(4, 0.7f);
        pirate.Mumble(5);

        //play match
        correctMove = false;
        hint = new Match();
        hint.length = 4;
        hint.jewels = new Jewel[4];
        // targetJewel is read again from cell (3,2) at this point rather than taken from the tap
        // step's Match.
        targetJewel = level.GetJewel(3, 2);
        destinationJewel = level.GetJewel(4, 2);
        hint.jewels[0] = targetJewel;
        hint.jewels[1] = destinationJewel;
        hint.jewels[2] = level.GetJewel(4, 0);
        hint.jewels[3] = level.GetJewel(4, 1);
        UnGray(hint);

        while (!correctMove)
        {
            HintHandObj.SetActive(true);

            HintHand.current.ShowHint(hint);

            yield return new WaitForSeconds(1.2f);
        }
        UnGrayAll();
        pirate.LaughLong();
        yield return new WaitForSeconds(0.5f);

        SoundManager.current.PlayBoardMoveSound();
        while (HintMessagesObj.transform.localPosition.x > -12)
        {
            HintMessagesObj.transform.position -= new Vector3(0.5f, 0, 0);
            yield return null;
        }
        GameManager.current.GameMode = GameManager.GameModes.Play;
        Destroy(gameObject);
        yield return null;
    }

    /// <summary>
    /// Level 13 points out a banana. It pulses the jewel at (1,3) and the header banana together
    /// for about three seconds, restores their saved scales, then guides the swap
    /// (0,1)&lt;-&gt;(1,1).
    /// </summary>
    IEnumerator ShowHint13()
    {

        yield return new WaitForSeconds(1.0f);
        InitMessages(0.6f);

        SoundManager.current.PlayBoardMoveSound();
        HintMessagesObj.SetActive(true);

        while (HintMessagesObj.transform.position.x > gameCamera.transform.position.x)
        {
            // This sequence slides in at 0.6 per frame, so the 18-unit entry takes 30 frames
            // instead of 36.
            HintMessagesObj.transform.position -= new Vector3(0.6f, 0, 0);
            yield return null;
        }
        ShowHintMessage(9, 0.3f);

        // Scales are saved before pulsing, because StopCoroutine below cuts highlight off
        // mid-pulse, before it resets to unit scale.
        Vector3 bananaSize = level.GetJewel(1, 3).gameObject.transform.localScale;
        Vector3 headerBananaSize = HeaderBanana.transform.localScale;
        // Started by name so that the single StopCoroutine("highlight") call can end both pulses.
        StartCoroutine("highlight", level.GetJewel(1, 3).gameObject);
        StartCoroutine("highlight", HeaderBanana);
        UnGrayCell(1, 3);
        pirate.SayAha(0);
        yield return new WaitForSeconds(1.0f);
        pirate.Mumble(0);

        yield return new WaitForSeconds(2f);
        // Stopping by name ends every highlight on this behaviour that was started by name. The
        // saved scales are then written back.
        StopCoroutine("highlight");
        HeaderBanana.transform.localScale = headerBananaSize;
        level.GetJewel(1, 3).gameObject.transform.localScale = bananaSize;
        SoundManager.current.PlayBoardMoveSound();
        while (HintMessagesObj.transform.position.y < GetYPosition(0.7f))
        {
            HintMessagesObj.transform.position += new Vector3(0, 0.3f, 0);
            yield return null;
        }
        ShowHintMessage(10, 0.7f);
        pirate.Mumble(2);
        //play match
        while (!correctMove)
        {
            HintHandObj.SetActive(true);
            Match hint = new Match();
            hint.length = 4;
            hint.jewels = new Jewel[4];
            targetJewel = level.GetJewel(0, 1);
            destinationJewel = level.GetJewel(1, 1);
            hint.jewels[0] = targetJewel;
            hint.jewels[1] = destinationJewel;
            hint.jewels[2] = level.GetJewel(1, 0);
            hint.jewels[3] = level.GetJewel(1, 2);
            UnGray(hint);

            HintHand.current.ShowHint(hint);

            yield return new WaitForSeconds(1.0f);
        }
        GrayAll();
        HintHandObj.SetActive(false);
        pirate.LaughShort();
        yield return new WaitForSeconds(1.0f);
        pirate.SayAhLetsGo();
        yield return new WaitForSeconds(1.0f);


        SoundManager.current.PlayBoardMoveSound();

        UnGrayAll();

        while (HintMessagesObj.transform.localPosition.x > -12)
        {
            HintMessagesObj.transform.position -= new Vector3(0.5f, 0, 0);
            yield return null;
        }
        GameManager.current.GameMode = GameManager.GameModes.Play;
        Destroy(gameObject);
        yield return null;
    }

    /// <summary>
    /// Level 15 guides a six-cell hint for (3,1)&lt;-&gt;(3,0), then a two-cell swap
    /// (3,0)&lt;-&gt;(2,0), with the panel rising from 0.65 to 0.8.
    /// </summary>
    IEnumerator ShowHint15()
    {

        yield return new WaitForSeconds(1.0f);
        InitMessages(0.65f);

        SoundManager.current.PlayBoardMoveSound();

        HintMessagesObj.SetActive(true);

        while (HintMessagesObj.transform.position.x > gameCamera.transform.position.x)
        {
            HintMessagesObj.transform.position -= new Vector3(0.5f, 0, 0);
            yield return null;
        }
        ShowHintMessage(16, 0.65f);

        pirate.SayWellThen();
        yield return new WaitForSeconds(1.0f);
        pirate.Mumble(0);
        while (!correctMove)
        {
            HintHandObj.SetActive(true);
            Match hint = new Match();
            hint.length = 6;
            hint.jewels = new Jewel[6];
            targetJewel = level.GetJewel(3, 1);
            destinationJewel = level.GetJewel(3, 0);
            hint.jewels[0] = targetJewel;
            hint.jewels[1] = destinationJewel;
            hint.jewels[2] = level.GetJewel(1, 0);
            hint.jewels[3] = level.GetJewel(2, 0);
            hint.jewels[4] = level.GetJewel(4, 0);
            hint.jewels[5] = level.GetJewel(5, 0);
            UnGray(hint);

            HintHand.current.ShowHint(hint);
            yield return new WaitForSeconds(1f);
        }
        GrayAll();
        SoundManager.current.PlayBoardMoveSound();
        while (HintMessagesObj.transform.position.y < GetYPosition(0.8f))
        {
            HintMessagesObj.transform.position += new Vector3(0, 0.2f, 0);
            yield return null;
        }
        correctMove = false;
        ShowHintMessage(17, 0.8f);
        pirate.SayAha(0);
        yield return new WaitForSeconds(0.9f);
        pirate.Mumble(2);
        //play match
        while (!correctMove)
        {
            HintHandObj.SetActive(true);
            Match hint = new Match();
            hint.length = 2;
            hint.jewels = new Jewel[2];
            // The second pair starts from cell (3,0), read again now that the first swap has
            // landed.
            targetJewel = level.GetJewel(3, 0);
            destinationJewel = level.GetJewel(2, 0);
            hint.jewels[0] = targetJewel;
            hint.jewels[1] = destinationJewel;
            UnGray(hint);

            HintHand.current.ShowHint(hint);

            yield return new WaitForSeconds(1.2f);
        }
        UnGrayAll();
        HintHandObj.SetActive(false);
        pirate.LaughShort();
        yield return new WaitForSeconds(1.0f);

        SoundManager.current.PlayBoardMoveSound();
        while (HintMessagesObj.transform.localPosition.x > -12)
        {
            HintMessagesObj.transform.position -= new Vector3(0.5f, 0, 0);
            yield return null;
        }
        GameManager.current.GameMode = GameManager.GameModes.Play;
        Destroy(gameObject);
        yield return null;
    }

    /// <summary>
    /// Level 16 covers booster slot 3 ("OrbBooster"), tapped at jewel (0,0), then the swap
    /// (0,0)&lt;-&gt;(1,0).
    /// </summary>
    IEnumerator ShowHint16()
    {

        yield return new WaitForSeconds(1.0f);
        InitMessages(0.35f);

        SoundManager.current.PlayBoardMoveSound();
        ShowHintMessage(18, 0.35f);
        HintMessagesObj.SetActive(true);

        while (HintMessagesObj.transform.position.x > gameCamera.transform.position.x)
        {
            HintMessagesObj.transform.position -= new Vector3(0.5f, 0, 0);
            yield return null;
        }

        GrayAll();
        pirate.SayWellThen();
        yield return new WaitForSeconds(1.0f);
        pirate.Mumble(0);
        //ring on icon
        GameObject boosterIcon = Header.current.GetBoosterGameObject(3);
        for (int n = 0; n < 5; n++)
        {
            for (int i = 0; i < 12; i++)
            {
                boosterIcon.transform.localScale += new Vector3(0.02f, 0.02f, 0);
                yield return null;
            }
            for (int i = 0; i < 12; i++)
            {
                boosterIcon.transform.localScale -= new Vector3(0.02f, 0.02f, 0);
                yield return null;
            }
        }
        boosterIcon.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        SoundManager.current.PlayBoardMoveSound();
        while (HintMessagesObj.transform.position.y < GetYPosition(0.6f))
        {
            HintMessagesObj.transform.position += new Vector3(0, 0.2f, 0);
            yield return null;
        }
        //if booster is not pressed
        HintHandObj.SetActive(true);
        HintHand.current.ShowTap(new Vector2(boosterIcon.transform.position.x + 1, boosterIcon.transform.position.y - 0.8f));
        ShowHintMessage(12, 0.6f);
        pirate.Mumble(2);
        yield return new WaitForSeconds(0.5f);

        AllowedBooster = "OrbBooster";
        // Waits, with no timeout, for the player to select "OrbBooster" in the header.
        while (Header.current.ActiveBooster != "OrbBooster")
        {
            yield return null;
        }
        AllowedBooster = "";

        HintHandObj.SetActive(false);

        SoundManager.current.PlayBoardMoveSound();
        while (HintMessagesObj.transform.position.y < GetYPosition(0.7f))
        {
            HintMessagesObj.transform.position += new Vector3(0, 0.2f, 0);
            yield return null;
        }
        correctMove = false;
        ShowHintMessage(13, 0.7f);
        pirate.Mumble(1);


        Match hint = new Match();
        hint.length = 1;
        hint.jewels = new Jewel[1];
        hint.jewels[0] = level.GetJewel(0, 0);

        HintHandObj.SetActive(true);
        // For jewel (0,0) this puts the tap at (1, -0.8), just below the bottom row.
        HintHand.current.ShowTap(new Vector2(hint.jewels[0].column + 1, hint.jewels[0].row - 0.8f));

        UnGray(hint);

        // Moves on once ActiveBooster is no longer "OrbBooster".
        while (Header.current.ActiveBooster == "OrbBooster")
        {
            yield return null;
        }

        yield return new WaitForSeconds(0.5f);
        GrayAll();
        HintHandObj.SetActive(false);
        pirate.SayAha(0);
        yield return new WaitForSeconds(1.0f);

        SoundManager.current.PlayBoardMoveSound();
        while (HintMessagesObj.transform.position.y < GetYPosition(0.8f))
        {
            HintMessagesObj.transform.position += new Vector3(0, 0.2f, 0);
            yield return null;
        }
        GrayAll();
        correctMove = false;
        ShowHintMessage(17, 0.7f);
        pirate.Mumble(6);

        //play match
        correctMove = false;
        // UnGray reads only the first hint.length slots, so with length 2 it uncovers just the
        // swap pair.
        hint = new Match();
        hint.length = 2;
        hint.jewels = new Jewel[4];
        targetJewel = level.GetJewel(0, 0);
        destinationJewel = level.GetJewel(1, 0);
        hint.jewels[0] = targetJewel;
        hint.jewels[1] = destinationJewel;
        UnGray(hint);

        while (!correctMove)
        {
            HintHandObj.SetActive(true);

            HintHand.current.ShowHint(hint);

            yield return new WaitForSeconds(1.2f);
        }
        UnGrayAll();
        pirate.LaughLong();
        yield return new WaitForSeconds(0.5f);

        SoundManager.current.PlayBoardMoveSound();
        while (HintMessagesObj.transform.localPosition.x > -12)
        {
            HintMessagesObj.transform.position -= new Vector3(0.5f, 0, 0);
            yield return null;
        }
        GameManager.current.GameMode = GameManager.GameModes.Play;
        Destroy(gameObject);
        yield return null;
    }

    /// <summary>
    /// Level 20 pulses the crate at (3,3), then guides the swap (3,1)&lt;-&gt;(3,2) next to it
    /// while the crate keeps pulsing until the swap lands.
    /// </summary>
    IEnumerator ShowHint20()
    {

        yield return new WaitForSeconds(1.0f);
        InitMessages(0.35f);

        SoundManager.current.PlayBoardMoveSound();

        HintMessagesObj.SetActive(true);

        while (HintMessagesObj.transform.position.x > gameCamera.transform.position.x)
        {
            HintMessagesObj.transform.position -= new Vector3(0.5f, 0, 0);
            yield return null;
        }

        ShowHintMessage(7, 0.35f);
        // The block at (3,3) is cast to Crate. A block of another type there would make the cast
        // throw InvalidCastException.
        Crate block = (Crate)level.GetBlockAtLocation(3, 3);
        Vector3 crateSize = block.transform.localScale;
        // This single pulse lasts about ten cycles of 50 frames, so it keeps running through the
        // swap step unless stopped earlier.
        StartCoroutine("highlight", block.gameObject);
        UnGrayCell(3, 3);
        pirate.SayAha(0);
        yield return new WaitForSeconds(1.0f);
        pirate.Mumble(0);
        yield return new WaitForSeconds(2f);
        SoundManager.current.PlayBoardMoveSound();
        while (HintMessagesObj.transform.position.y < GetYPosition(0.7f))
        {
            HintMessagesObj.transform.position += new Vector3(0, 0.3f, 0);
            yield return null;
        }
        ShowHintMessage(8, 0.7f);
        pirate.Mumble(4);
        //play match
        while (!correctMove)
        {
            HintHandObj.SetActive(true);
            Match hint = new Match();
            hint.length = 4;
            hint.jewels = new Jewel[4];
            targetJewel = level.GetJewel(3, 1);
            destinationJewel = level.GetJewel(3, 2);
            hint.jewels[0] = targetJewel;
            hint.jewels[1] = destinationJewel;
            hint.jewels[2] = level.GetJewel(2, 2);
            hint.jewels[3] = level.GetJewel(4, 2);
            // Cell (3,3) is uncovered again on each pass, together with the hint cells, so the
            // crate stays visible.
            UnGrayCell(3, 3);
            UnGray(hint);

            HintHand.current.ShowHint(hint);

            yield return new WaitForSeconds(1.0f);
        }
        StopCoroutine("highlight");
        // The Unity null test skips the scale reset if the crate has been destroyed by then.
        if (block) block.transform.localScale = crateSize;
        GrayAll();

        HintHandObj.SetActive(false);
        pirate.LaughShort();
        yield return new WaitForSeconds(1.0f);

        SoundManager.current.PlayBoardMoveSound();

        UnGrayAll();

        while (HintMessagesObj.transform.localPosition.x > -12)
        {
            HintMessagesObj.transform.position -= new Vector3(0.5f, 0, 0);
            yield return null;
        }
        GameManager.current.GameMode = GameManager.GameModes.Play;
        Destroy(gameObject);
        yield return null;
    }

    /// <summary>
    /// Level 23 covers booster slot 4 ("Storm"). The panel drops to 0.2 of the viewport, and the
    /// sequence ends as soon as the booster is selected, with no tap or swap step.
    /// </summary>
    IEnumerator ShowHint23()
    {

        yield return new WaitForSeconds(1.0f);
        InitMessages(0.35f);

        SoundManager.current.PlayBoardMoveSound();
        ShowHintMessage(19, 0.35f);
        HintMessagesObj.SetActive(true);

        while (HintMessagesObj.transform.position.x > gameCamera.transform.position.x)
        {
            HintMessagesObj.transform.position -= new Vector3(0.5f, 0, 0);
            yield return null;
        }

        GrayAll();
        pirate.SayWellThen();
        yield return new WaitForSeconds(1.0f);
        pirate.Mumble(0);
        //ring on icon
        GameObject boosterIcon = Header.current.GetBoosterGameObject(4);
        for (int n = 0; n < 5; n++)
        {
            for (int i = 0; i < 12; i++)
            {
                boosterIcon.transform.localScale += new Vector3(0.02f, 0.02f, 0);
                yield return null;
            }
            for (int i = 0; i < 12; i++)
            {
                boosterIcon.transform.localScale -= new Vector3(0.02f, 0.02f, 0);
                yield return null;
            }
        }
        boosterIcon.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        SoundManager.current.PlayBoardMoveSound();
        // Descends 0.2 per frame to 0.2 of the viewport, keeping the panel low while the header
        // icon is pointed at.
        while (HintMessagesObj.transform.position.y > GetYPosition(0.2f))
        {
            HintMessagesObj.transform.position -= new Vector3(0, 0.2f, 0);
            yield return null;
        }
        //if booster is not pressed
        HintHandObj.SetActive(true);
        HintHand.current.ShowTap(new Vector2(boosterIcon.transform.position.x + 1, boosterIcon.transform.position.y - 0.8f));
        ShowHintMessage(20, 0.2f);
        pirate.Mumble(2);
        yield return new WaitForSeconds(0.5f);

        AllowedBooster = "Storm";
        // Selecting "Storm" ends the tutorial. No later step waits for the booster to be used.
        while (Header.current.ActiveBooster != "Storm")
        {
            yield return null;
        }
        AllowedBooster = "";

        HintHandObj.SetActive(false);
        UnGrayAll();
        pirate.LaughLong();
        
        SoundManager.current.PlayBoardMoveSound();
       
        while (HintMessagesObj.transform.localPosition.x > -12)
        {
            HintMessagesObj.transform.position -= new Vector3(0.5f, 0, 0);
            yield return null;
        }
        GameManager.current.GameMode = GameManager.GameModes.Play;
        Destroy(gameObject);
        yield return null;
    }

    /// <summary>
    /// Level 171 pulses the block at (4,2), then four jewels, then guides two swaps:
    /// (7,2)&lt;-&gt;(8,2) and (4,0)&lt;-&gt;(4,1). Cell (4,2) is uncovered again before the second
    /// swap.
    /// </summary>
    IEnumerator ShowHint171()
    {

        yield return new WaitForSeconds(1.0f);
        InitMessages(0.55f);

        SoundManager.current.PlayBoardMoveSound();
        ShowHintMessage(21, 0.55f);
        HintMessagesObj.SetActive(true);

        while (HintMessagesObj.transform.position.x > gameCamera.transform.position.x)
        {
            HintMessagesObj.transform.position -= new Vector3(0.5f, 0, 0);
            yield return null;
        }

        GrayAll();

        // The block at (4,2) is cast to Crate, as in ShowHint20, and its scale is saved for the
        // manual reset after StopCoroutine.
        Crate block = (Crate)level.GetBlockAtLocation(4, 2);
        Vector3 skullSize = block.transform.localScale;
        StartCoroutine("highlight", block.gameObject);
        UnGrayCell(4, 2);
        pirate.SayAhoyThere();
        yield return new WaitForSeconds(1.4f);
        pirate.Mumble(0);
        yield return new WaitForSeconds(3f);

        SoundManager.current.PlayBoardMoveSound();
        while (HintMessagesObj.transform.position.y < GetYPosition(0.7f))
        {
            HintMessagesObj.transform.position += new Vector3(0, 0.3f, 0);
            yield return null;
        }
        ShowHintMessage(22, 0.7f);
        pirate.Mumble(1);

        // The four cells are uncovered before their jewels start pulsing, so the pulses are
        // visible.
        UnGrayCell(7, 2);
        UnGrayCell(8, 2);
        UnGrayCell(4, 1);
        UnGrayCell(4, 0);

        StopCoroutine("highlight");
        block.transform.localScale = skullSize;
        // One saved scale, taken from jewel (7,2), is written back to all four jewels after the
        // pulse.
        Vector3 jewelSize = level.GetJewel(7, 2).MyTransform.localScale;
        StartCoroutine("highlight", level.GetJewel(7, 2).gameObject);
        StartCoroutine("highlight", level.GetJewel(8, 2).gameObject);
        StartCoroutine("highlight", level.GetJewel(4, 1).gameObject);
        StartCoroutine("highlight", level.GetJewel(4, 0).gameObject);

        yield return new WaitForSeconds(4f);
        StopCoroutine("highlight");
        level.GetJewel(7, 2).MyTransform.localScale = jewelSize;
        level.GetJewel(8, 2).MyTransform.localScale = jewelSize;
        level.GetJewel(4, 1).MyTransform.localScale = jewelSize;
        level.GetJewel(4, 0).MyTransform.localScale = jewelSize;


        SoundManager.current.PlayBoardMoveSound();
        while (HintMessagesObj.transform.position.y < GetYPosition(0.8f))
        {
            HintMessagesObj.transform.position += new Vector3(0, 0.3f, 0);
            yield return null;
        }
        ShowHintMessage(23, 0.8f);
        pirate.Mumble(2);
        //play match
        correctMove = false;
        // correctMove is reset explicitly before each of this sequence's two swap loops.
        while (!correctMove)
        {
            HintHandObj.SetActive(true);
            Match hint = new Match();
            hint.length = 2;
            hint.jewels = new Jewel[2];
            targetJewel = level.GetJewel(7, 2);
            destinationJewel = level.GetJewel(8, 2);
            hint.jewels[0] = targetJewel;
            hint.jewels[1] = destinationJewel;

            UnGray(hint);

            HintHand.current.ShowHint(hint);
            yield return new WaitForSeconds(1f);
        }
        yield return new WaitForSeconds(2.0f);

        SoundManager.current.PlayBoardMoveSound();
        // Descends 0.3 per frame to 0.6 of the viewport before the second swap.
        while (HintMessagesObj.transform.position.y > GetYPosition(0.6f))
        {
            HintMessagesObj.transform.position -= new Vector3(0, 0.3f, 0);
            yield return null;
        }
        GrayAll();

        UnGrayCell(4, 2);

        ShowHintMessage(24, 0.6f);
        pirate.SayAha(0);
        yield return new WaitForSeconds(1.5f);
        pirate.Mumble(4);
        //play match
        correctMove = false;
        while (!correctMove)
        {
            HintHandObj.SetActive(true);
            Match hint = new Match();
            hint.length = 2;
            hint.jewels = new Jewel[2];
            targetJewel = level.GetJewel(4, 0);
            destinationJewel = level.GetJewel(4, 1);
            hint.jewels[0] = targetJewel;
            hint.jewels[1] = destinationJewel;
            UnGray(hint);

            HintHand.current.ShowHint(hint);

            yield return new WaitForSeconds(1.0f);
        }
        yield return new WaitForSeconds(1.0f);

        pirate.LaughHarHarHar();
        yield return new WaitForSeconds(2.0f);
        pirate.SayOffWeGoNow();
        yield return new WaitForSeconds(1.5f);
        UnGrayAll();

        SoundManager.current.PlayBoardMoveSound();
        while (HintMessagesObj.transform.localPosition.x > -12)
        {
            HintMessagesObj.transform.position -= new Vector3(0.5f, 0, 0);
            yield return null;
        }
        GameManager.current.GameMode = GameManager.GameModes.Play;
        Destroy(gameObject);
        yield return null;
    }

    /// <summary>
    /// Pulses an object's scale: ten cycles of 25 frames up and 25 down, 0.01 per frame, peaking
    /// 0.25 above the start, then sets unit scale. If the object is destroyed, the inner loops stop
    /// yielding, so each remaining cycle takes one frame. Callers start it by name so that
    /// StopCoroutine("highlight") can end all running copies at once.
    /// </summary>
    IEnumerator highlight(GameObject myObject)
    {
        for (int n = 0; n < 10; n++) {
            for (int i = 0; i < 25; i++)
            {
                if (myObject)
                {
                    myObject.transform.localScale += new Vector3(0.01f, 0.01f, 0);
                    yield return null;
                }
            }
            for (int i = 0; i < 25; i++)
            {
                if (myObject)
                {
                    myObject.transform.localScale -= new Vector3(0.01f, 0.01f, 0);
                    yield return null;
                }
            }
            yield return null;
        }
        if (myObject)
        {
            myObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        }
        yield return null;
    }

    /// <summary>
    /// Scales the panel by the board's larger side divided by 10; for example, 9 columns by 8 rows
    /// gives 0.9. It then places the panel 18 units right of the camera at GetYPosition(yPosition),
    /// ready for the slide-in. It reads the level from GameManager again rather than using the
    /// field.
    /// </summary>
    private void InitMessages(float yPosition)
    {

        Level level = GameManager.current.getLevel();
        int levelSize = level.Columns;
        if (level.Rows > levelSize) levelSize = level.Rows;
        HintMessagesObj.transform.localScale = new Vector3(levelSize / 10f, levelSize / 10f, 1);

        HintMessagesObj.transform.position = new Vector3(gameCamera.transform.position.x + 18, GetYPosition(yPosition), 0);

    }

    /// <summary>
    /// Hides every message, then shows the one at messageNumber. An index outside HintMessages
    /// throws IndexOutOfRangeException after all the messages have already been hidden.
    /// </summary>
    void ShowHintMessage(int messageNumber, float yPosition)
    {

        for (int i = 0; i < HintMessages.Length; i++)
        {
            HintMessages[i].SetActive(false);

        }
        HintMessages[messageNumber].SetActive(true);
    }

    /// <summary>
    /// Converts a viewport height fraction to world y, then lowers it by the board-size factor
    /// InitMessages scales by. For a 10-row board at 0.5, that is the world y of the screen centre
    /// minus 1.0. Each vertical slide compares the panel's y with this value.
    /// </summary>
    float GetYPosition(float yPercent)
    {
        int levelSize = level.Columns;
        if (level.Rows > levelSize) levelSize = level.Rows;

        return gameCamera.ViewportToWorldPoint(new Vector3(0f, yPercent, 0)).y - levelSize / 10f;

    }

    /// <summary>
    /// Polls GameManager.IsLanded every 0.1 s, so correctMove becomes true only after the board has
    /// settled. The swap loops see it on their next check, up to 1.2 s later.
    /// </summary>
    IEnumerator OnMove()
    {
        while (!GameManager.current.IsLanded)
        {
            yield return new WaitForSeconds(0.1f);
        }
        correctMove = true;
    }

    /// <summary>
    /// Accepts the swap when the two jewels passed in sit at the expected cells in either order.
    /// For example, for a target of (3,3) and a destination of (3,4), the pair (3,4),(3,3) also
    /// counts. Comparison is by row and column, not by object identity. On a match it starts OnMove
    /// and returns true; any null jewel, including before a sequence sets its pair, gives false.
    /// </summary>
    public bool IsMoveValid(Jewel target, Jewel destination)
    {

        if (target && destination && targetJewel && destinationJewel)
        {
            if ((target.row == targetJewel.row && target.column == targetJewel.column && destination.row == destinationJewel.row && destination.column == destinationJewel.column) ||
                   (destination.row == targetJewel.row && destination.column == targetJewel.column && target.row == destinationJewel.row && target.column == destinationJewel.column))
            {
                StartCoroutine(OnMove());
                return true;
            }

        }
        return false;
    }

    /// <summary>
    /// Activates every overlay, covering all eligible cells again. Steps call it before uncovering
    /// a new set of cells.
    /// </summary>
    void GrayAll()
    {
        for (int i = 0; i < cellOvergrounds.Count; i++)
        {
            cellOvergrounds[i].SetActive(true);
        }
    }
    /// <summary>
    /// For each of the first hint.length slots, deactivates the overlay whose world x and y equal
    /// the jewel's column and row. Exact float equality works because InstantiateCells sets the
    /// positions from integers. Null slots are skipped by the Unity truth test, and covers are
    /// never reactivated here.
    /// </summary>
    void UnGray(Match hint)
    {
        for (int j = 0; j < hint.length; j++)
        {
            {
                for (int i = 0; i < cellOvergrounds.Count; i++)
                {
                    if (hint.jewels[j])
                        if (cellOvergrounds[i].transform.position.x == hint.jewels[j].column)
                        {
                            if (cellOvergrounds[i].transform.position.y == hint.jewels[j].row)
                            {
                                cellOvergrounds[i].SetActive(false);
                            }
                        }
                }
            }
        }
    }
    /// <summary>
    /// Uncovers one cell by its coordinates. This lets sequences reveal a block or cell that a
    /// jewel-based Match cannot name, such as the crate at (3,3).
    /// </summary>
    void UnGrayCell(int column, int row)
    {
        for (int i = 0; i < cellOvergrounds.Count; i++)
        {

            if (cellOvergrounds[i].transform.position.x == column)
            {
                if (cellOvergrounds[i].transform.position.y == row)
                {
                    cellOvergrounds[i].SetActive(false);
                }
            }
        }
    }
    /// <summary>
    /// Deactivates every overlay, leaving the board fully uncovered for the end of a sequence.
    /// </summary>
    void UnGrayAll()
    {
        for (int i = 0; i < cellOvergrounds.Count; i++)
        {

            cellOvergrounds[i].SetActive(false);

        }
    }

    /// <summary>
    /// Walks the map by column (first index), then by row, adding an active overlay at (i, j) for
    /// each cell whose value is positive, -1, -23, or between -8 and -3. Cells with any other value
    /// get no overlay, so they are never covered. The clones are instantiated without a parent.
    /// </summary>
    void InstantiateCells()
    {

        int[,] map = level.Map;
        //iterate through the columns
        for (int i = 0; i < level.Columns; i++)
        {
            //iterate through the rows
            for (int j = 0; j < level.Rows; j++)
            {
                if (map[i, j] > 0 || map[i, j] == -1 || map[i, j] == -23 || (map[i, j] <= -3 && map[i, j] >= -8))
                {
                    GameObject cell = Instantiate(CellOverGround);
                    cell.transform.position = new Vector2(i, j);
                    cell.SetActive(true);
                    cellOvergrounds.Add(cell);

                }
            }
        }
    }

}
