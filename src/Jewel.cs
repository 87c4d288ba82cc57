/*
 * A grid piece that falls under simulated gravity toward its assigned column and row and settles
 * with a short bounce. It carries a power-up level from 0 to 3 and plays the hit, chain and swap
 * effects that clear other pieces. Update moves it each frame using GetNextFallPosition. OnHit
 * hands off to the OnHitEffect coroutine, and Swipe runs SwipeJewel to animate a swap and resolve
 * combinations. The static JewelLockIds string holds the ids of pieces whose effects are running,
 * and while it is non-empty no piece falls. OnEnable resets a reused piece, and Destroy only
 * deactivates the object.
 */
using UnityEngine;
using System.Collections;

public class Jewel : MonoBehaviour
{
    /// <summary>
    /// Incremented in Awake to give each instance a distinct id of the form -N-. The surrounding
    /// dashes keep Contains and Replace on JewelLockIds exact: for example, "-1-" does not occur
    /// inside "-11--12-".
    /// </summary>
    private static int counter;

    /// <summary>
    /// True from OnEnable until OnDisable.
    /// </summary>
    public bool IsActive;

    /// <summary>
    /// Marker attached by AddTimeBonus. When a hit consumes it during a timed Play-mode level, it
    /// adds five seconds. It is cleared on disable, so a reused piece starts without one.
    /// </summary>
    public GameObject TimeBonus;

    /// <summary>
    /// Counts successful hits across all pieces since the last Swipe, which resets it. OnHit shows
    /// feedback message 1 to 6 when it reaches exactly 30, 60, 100, 120, 150 or 200.
    /// </summary>
    public static int ComboHitCounter;

    public int releaseLockId;

    private Animator anim;

    public Bomb BombPref;
    /// <summary>
    /// Set in Awake when a Bomb component is present. A bomb forwards hits to that component, and
    /// it is replaced by a fresh piece when given a power-up.
    /// </summary>
    public bool IsBomb;

    public bool IsFruit;

    /// <summary>
    /// Added to velocity every frame while the piece is not landed, then clamped by maxVelocity.
    /// </summary>
    public Vector3 gravity;

    /// <summary>
    /// 0 is plain, 1 clears a row or column (direction from Horizontal), 2 hits the surrounding
    /// cells and 3 marks an orb. OnEnable sets 3 for objects tagged orb and 0 otherwise.
    /// </summary>
    public int PowerUp;

    /// <summary>
    /// IsLanded becomes true only when a bounce finishes or StopBounce runs. IsBouncing covers the
    /// 0.2 second bounce in between, during which IsJewelLanded already reports the piece as
    /// settled.
    /// </summary>
    public bool IsLanded;
    private bool IsBouncing;

    /// <summary>
    /// Passed to the pool to pick a same-coloured replacement piece and shatter effect.
    /// </summary>
    public string color = string.Empty;

    /// <summary>
    /// Assigned once in Awake; used as the key in JewelLockIds and passed to FindBestMatch.
    /// </summary>
    public string id = string.Empty;

    /// <summary>
    /// Initial downward speed. Restored on enable, while any lock is held, and when a resting piece
    /// starts falling again.
    /// </summary>
    private Vector3 startVelocity = new Vector3(0f, -4f, 0f);

    public Vector3 velocity = Vector3.zero;

    /// <summary>
    /// Upper bound on speed in units per second. Positions equal column and row, so one grid cell
    /// is one unit.
    /// </summary>
    private float maxVelocity = 11.8f;

    /// <summary>
    /// Scale captured in Awake, used as the rest size after swap animations.
    /// </summary>
    private Vector3 defaultSize;

    public bool IsDestroyed;

    /// <summary>
    /// Cached in Awake so other pieces and the swap code reach this object without repeated
    /// lookups.
    /// </summary>
    public GameObject MyGameObject;

    public Transform MyTransform;

    /// <summary>
    /// Direction of the line cleared by PowerUp 1. It also picks which overlay and glow rotation
    /// are shown.
    /// </summary>
    public bool Horizontal = true;

    /// <summary>
    /// Glow objects parented to this piece while a power-up is shown. Every place that drops the
    /// reference first unparents and deactivates them.
    /// </summary>
    private GameObject goldEffect;

    public GameObject Gold;

    private GameObject silverEffect;

    public GameObject HorizontalSilver;

    public GameObject VerticalSilver;

    /// <summary>
    /// Target grid cell. World x equals column and y equals row once the piece has arrived; both
    /// are -1 until assigned.
    /// </summary>
    public int column = -1;

    public int row = -1;

    /// <summary>
    /// Added to each axis of defaultSize to get the enlarged size used during a swap and in
    /// TouchEffect.
    /// </summary>
    private float swipeScaleSize = 0.3f;

    /// <summary>
    /// Cleared on both pieces for the duration of a swap, so neither falls nor starts another swap.
    /// Update, Swipe and IsJewelLanded all check it.
    /// </summary>
    public bool AllowMove = true;

    /// <summary>
    /// Overlay scales captured in Awake. ShowPowerUpEffect restores whatever scale it reads at its
    /// start, so SetPowerUp resets the overlay to these values first. Without that, a scale left
    /// part-grown by an interrupted run would become the new rest size.
    /// </summary>
    private Vector3 goldPowerUpLocalScale = Vector3.zero;

    private Vector3 hSilverPowerUpLocalScale = Vector3.zero;

    private Vector3 vSilverPowerUpLocalScale = Vector3.zero;

    /// <summary>
    /// Time of the last enable or the last frame spent falling.
    /// </summary>
    public float LastMoveTime;

    /// <summary>
    /// Concatenated ids of pieces whose power-up effect is running. While it is non-empty, Update
    /// freezes every piece and holds its velocity at startVelocity, and IsJewelLanded returns
    /// false. Entries are removed by Destroy and OnDisable.
    /// </summary>
    public static string JewelLockIds = string.Empty;

    private void Awake()
    {
        id = "-" + counter + "-";
        counter++;

        anim = GetComponent<Animator>();
        MyGameObject = gameObject;
        MyTransform = transform;

        // Rest size for swap scaling, captured before any animation changes the scale.
        defaultSize = MyTransform.localScale;

        if (Gold)
        {
            goldPowerUpLocalScale = Gold.transform.localScale;
        }
        if (HorizontalSilver)
        {
            hSilverPowerUpLocalScale = HorizontalSilver.transform.localScale;
        }
        if (VerticalSilver)
        {
            vSilverPowerUpLocalScale = VerticalSilver.transform.localScale;
        }

        BombPref = GetComponent<Bomb>();
        if (BombPref)
        {
            IsBomb = true;
        }
    }

    /// <summary>
    /// Resets a reused piece to a fresh falling state. It runs on every activation, including the
    /// SetActive(true) calls in this class that place replacement pieces and orbs.
    /// </summary>
    private void OnEnable()
    {
        LastMoveTime = Time.time;

        // Effect objects still parented from a previous use are detached and hidden.
        if (silverEffect != null)
        {
            if (silverEffect.activeSelf)
            {
                silverEffect.transform.parent = null;
                silverEffect.SetActive(false);
            }
            silverEffect = null;
        }

        if (goldEffect != null)
        {
            if (goldEffect.activeSelf)
            {
                goldEffect.transform.parent = null;
                goldEffect.SetActive(false);
            }
            goldEffect = null;
        }

        IsActive = true;

        // Orbs always carry PowerUp 3. Clearing the hit trigger stops the explosion animation from
        // the last use replaying.
        if (tag == "orb")
        {
            PowerUp = 3;
            anim.ResetTrigger("hit");
        }
        else
        {
            PowerUp = 0;
        }

        if (Gold)
        {
            Gold.SetActive(false);
        }
        if (VerticalSilver)
        {
            VerticalSilver.SetActive(false);
        }
        if (HorizontalSilver)
        {
            HorizontalSilver.SetActive(false);
        }

        AllowMove = true;
        IsDestroyed = false;
        IsBouncing = false;

        // Together with the flags above, makes sure no bounce or effect coroutine carries over to
        // the fresh piece.
        StopAllCoroutines();

        velocity = startVelocity;

        IsLanded = false;

        // Hit and orb-creation effects hide the renderer, so it is turned back on here.
        GetComponent<Renderer>().enabled = true;
    }

    /// <summary>
    /// Removes this piece's lock entry, so a piece deactivated mid-effect does not leave every
    /// piece frozen, and notifies GameManager through OnJewelLand. Destroy reaches this through
    /// SetActive(false), so both run for a destroyed piece.
    /// </summary>
    private void OnDisable()
    {
        IsActive = false;
        if (TimeBonus)
        {
            TimeBonus.SetActive(false);
            TimeBonus = null;
        }
        JewelLockIds = JewelLockIds.Replace(id, string.Empty);
        if (GameManager.current!=null)
        {
            GameManager.current.OnJewelLand(this);
        }
    }

    /// <summary>
    /// Attaches one pooled time-bonus marker as a child at offset (0.3, 0.3), so it moves with the
    /// piece. Does nothing if one is already attached.
    /// </summary>
    public void AddTimeBonus()
    {
        if (TimeBonus == null)
        {
            TimeBonus = PoolManager.current.GetTimeBonus();
            TimeBonus.transform.parent = MyTransform;
            TimeBonus.transform.localPosition = new Vector3(0.3f, 0.3f, 0);
            TimeBonus.SetActive(true);
        }
    }

    /// <summary>
    /// Locking belongs to the level cell at column,row, not to the piece, so the result follows
    /// whichever cell the piece currently targets.
    /// </summary>
    public bool IsLocked()
    {
        if (GameManager.current.getLevel().IsCellLocked(column, row))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Fruit never takes part in matches; it is removed by reaching row 0 in Update instead.
    /// </summary>
    public bool IsMatchable()
    {
        if (IsFruit)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Settled means: not destroyed, not mid-swap, no lock held anywhere, and no further cell to
    /// fall to. A bouncing piece already counts as settled, even though IsLanded becomes true only
    /// when the bounce ends.
    /// </summary>
    public bool IsJewelLanded()
    {
        if (IsDestroyed || !AllowMove || JewelLockIds != string.Empty)
        {
            return false;
        }
        Coordination nextFallPosition = GetNextFallPosition();
        if (nextFallPosition.column != column || nextFallPosition.row != row)
        {
            return false;
        }
        if (IsBouncing)
        {
            return true;
        }
        return IsLanded;
    }

    /// <summary>
    /// Returns the cell the piece should move to next, or its own cell when it stays; locked cells
    /// and row 0 never move. Priority: first the cell two below, when the map value directly below
    /// is -2 and that cell is empty; then straight down; then down-left; then down-right. The
    /// diagonals also need AllowSideMove. Example: at (3,5), with (3,4) occupied, (2,4) empty and
    /// side moves allowed, the result is (2,4).
    /// </summary>
    public Coordination GetNextFallPosition()
    {
        Level level = GameManager.current.getLevel();
        Coordination coordination = new Coordination();
        coordination.column = column;
        coordination.row = row;
        if (IsLocked())
        {
            return coordination;
        }
        if (row > 0)
        {
            if (level.getLevelMapItemAtLocation(column, row - 1) == -2)
            {
                int rowBelowGap = row - 2;
                // Runs at most once because of the break, so only row - 2 is checked. If it is not
                // empty, the ordinary checks below still run.
                while (rowBelowGap >= 0)
                {
                    if (GameManager.current.getLevel().IsCellEmpty(column, rowBelowGap))
                    {
                        coordination.row = rowBelowGap;
                        return coordination;
                    }
                    break;
                }
            }
            if (GameManager.current.getLevel().IsCellEmpty(column, row - 1))
            {
                coordination.row = row - 1;
            }
            // Diagonals are tried only when straight down failed; down-left wins when both are
            // open.
            if (coordination.row == row)
            {
                if (row > 0)
                {
                    if (GameManager.current.getLevel().IsCellEmpty(column - 1, row - 1) && GameManager.current.getLevel().AllowSideMove(column - 1, row - 1))
                    {
                        coordination.row = row - 1;
                        coordination.column = column - 1;
                    }
                    else if (GameManager.current.getLevel().IsCellEmpty(column + 1, row - 1) && GameManager.current.getLevel().AllowSideMove(column + 1, row - 1))
                    {
                        coordination.row = row - 1;
                        coordination.column = column + 1;
                    }
                }
            }
        }
        return coordination;
    }

    /// <summary>
    /// A new target cell is chosen only when the piece sits exactly on its current one. The
    /// clamping further down is what makes that exact float equality reachable.
    /// </summary>
    private void Update()
    {
        if (IsDestroyed)
        {
            return;
        }
        // A held lock keeps velocity at the starting speed, so every piece resumes falling from
        // the same speed once the lock clears.
        if (JewelLockIds != string.Empty)
        {
            velocity = startVelocity;
        }
        if (AllowMove && GameManager.current.AllowMove && JewelLockIds == string.Empty)
        {
            if (MyTransform.position.y == row)
            {
                if (MyTransform.position.x == column && !IsBouncing)
                {
                    // Fruit on the bottom row is collected when the map value there is below 100
                    // and the cell is unlocked. It scores 100, shows a star effect and is removed
                    // by the hit effect.
                    if (IsFruit && row == 0 && GameManager.current.getLevel().getLevelMapItemAtLocation(column, row) < 100 && !IsLocked())
                    {
                        IsDestroyed = true;
                        HeaderScore.current.AddScore(100, MyTransform.position, false);
                        GameObject pooledSpawnStarEffect = PoolManager.current.GetPooledSpawnStarEffect();
                        pooledSpawnStarEffect.transform.position = MyTransform.position;
                        pooledSpawnStarEffect.SetActive(true);
                        Header.current.OnBananaDrop();
                        StartCoroutine(OnHitEffect(this, 0f));
                        return;
                    }
                    Coordination nextFallPosition = GetNextFallPosition();
                    // Retargeting keeps the current speed when the piece was already falling, so a
                    // piece dropping several cells accelerates continuously. A resting piece
                    // restarts from startVelocity.
                    if (nextFallPosition.row != row || nextFallPosition.column != column)
                    {
                        row = nextFallPosition.row;
                        column = nextFallPosition.column;
                        if (IsLanded)
                        {
                            velocity = startVelocity;
                        }
                        IsLanded = false;
                        GameManager.current.OnJewelMove();
                    }
                    else if (!IsLanded && !IsBouncing)
                    {
                        // With no further cell and not yet landed, the speed is zeroed and the
                        // bounce starts. Bounce sets its own upward velocity before its first
                        // yield, so this zero is replaced at once.
                        velocity = Vector3.zero;
                        StopCoroutine("Bounce");
                        IsBouncing = true;
                        StartCoroutine("Bounce");
                    }
                }
            }
            // Also runs during the bounce, since IsLanded stays false until Bounce finishes.
            if (!IsLanded)
            {
                LastMoveTime = Time.time;

                velocity += gravity * Time.deltaTime;
                // ClampMagnitude limits the whole vector, so one frame's movement never exceeds
                // 11.8 * deltaTime.
                velocity = Vector3.ClampMagnitude(velocity, maxVelocity);
                Vector3 nextPosition = MyTransform.position + velocity * Time.deltaTime;
                // Never moves below the target row; this clamp makes position.y == row exact on
                // arrival.
                if (nextPosition.y < row)
                {
                    nextPosition.y = row;
                }
                // Sideways motion toward the target column uses the fall speed. velocity.y is
                // negative while falling, so subtracting it moves x right and adding it moves x
                // left. At velocity.y = -4 and deltaTime 0.02, x shifts 0.08 toward the column,
                // matching the drop, so diagonal moves run at 45 degrees. x is clamped so it stops
                // exactly on the column.
                if (nextPosition.x < column)
                {
                    nextPosition.x -= velocity.y * Time.deltaTime;
                    if (nextPosition.x > column)
                    {
                        nextPosition.x = column;
                    }
                }
                if (nextPosition.x > column)
                {
                    nextPosition.x += velocity.y * Time.deltaTime;
                    if (nextPosition.x < column)
                    {
                        nextPosition.x = column;
                    }
                }
                MyTransform.position = nextPosition;
            }
        }
    }

    /// <summary>
    /// Ends a bounce immediately, leaving the same final state Bounce reaches after its wait.
    /// </summary>
    public void StopBounce()
    {
        StopCoroutine("Bounce");
        IsBouncing = false;
        IsLanded = true;
        velocity = Vector3.zero;
        MyTransform.position = new Vector2(column, row);
    }

    /// <summary>
    /// The landing sound plays only when PoolManager reports the cell below as landed, or on the
    /// bottom row. Update integrates the upward 1.1 velocity, lets gravity pull it back and clamps
    /// it at the row, giving a small hop. OnJewelLand is sent at the start, before the hop
    /// finishes.
    /// </summary>
    private IEnumerator Bounce()
    {
        if (PoolManager.current.IsCellLanded(column, row - 1) || row == 0)
        {
            SoundManager.current.PlayJewelLandSound();
        }
        velocity = new Vector3(0f, 1.1f, 0f);
        GameManager.current.OnJewelLand(this);
        yield return new WaitForSeconds(0.2f);

        MyTransform.position = new Vector2(column, row);
        IsBouncing = false;
        IsLanded = true;
        velocity = Vector3.zero;
        yield return null;
    }

    /// <summary>
    /// Applies power-up level 0 to 3 and its visuals. Out-of-range values, destroyed pieces and
    /// orbs are ignored. Level 3 turns this piece into a new orb rather than storing 3.
    /// </summary>
    public void SetPowerUp(int _powerup, bool _horizontal = false)
    {
        // A bomb cannot hold a power-up. A same-coloured piece, or an orb for level 3, takes this
        // cell and position, gets the power-up and is marked landed; the bomb then shatters and is
        // deactivated. For the orb, the forwarded call stops at the orb check, since OnEnable
        // already gave it 3.
        if (IsBomb)
        {
            Jewel jewel = PoolManager.current.GetPooledJewel(color);
            if (_powerup == 3)
            {
                jewel = PoolManager.current.GetPooledJewel("orb");
            }
            jewel.row = row;
            jewel.column = column;
            jewel.MyTransform.position = MyTransform.position;
            jewel.MyGameObject.SetActive(true);
            jewel.SetPowerUp(_powerup, _horizontal);
            jewel.IsLanded = true;
            IsDestroyed = true;
            AddShatterEffect();
            Destroy();
            return;
        }
        if (_powerup < 0 || _powerup > 3 || IsDestroyed || tag == "orb")
        {
            return;
        }
        PowerUp = _powerup;
        Horizontal = _horizontal;
        // Any glow from the previous level is removed before the new one is built.
        if (silverEffect != null)
        {
            silverEffect.transform.parent = null;
            silverEffect.SetActive(false);
            silverEffect = null;
        }
        if (goldEffect != null)
        {
            goldEffect.transform.parent = null;
            goldEffect.SetActive(false);
            goldEffect = null;
        }
        if (PowerUp == 0)
        {
            if (HorizontalSilver != null)
            {
                HorizontalSilver.SetActive(false);
            }
            if (VerticalSilver != null)
            {
                VerticalSilver.SetActive(false);
            }
            if (Gold != null)
            {
                Gold.SetActive(false);
            }
        }
        else if (PowerUp == 1)
        {
            StopCoroutine("ShowPowerUpEffect");
            // The silver glow sits at the horizontal overlay's local position. It is rotated 90
            // degrees for a horizontal line and 0 for a vertical one.
            silverEffect = PoolManager.current.GetPooledSilverEffect();
            silverEffect.transform.parent = transform;
            silverEffect.transform.localPosition = HorizontalSilver.transform.localPosition;
            if (Horizontal)
            {
                // Coroutines cannot start on an inactive object. So when inactive, the overlay is
                // not activated at all and the fade is skipped, while the glow itself is still
                // shown.
                if (gameObject.activeInHierarchy)
                {
                    HorizontalSilver.transform.localScale = hSilverPowerUpLocalScale;
                    StartCoroutine(ShowPowerUpEffect(HorizontalSilver));
                }
                VerticalSilver.SetActive(false);
                Gold.SetActive(false);
                silverEffect.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 90f));
                silverEffect.SetActive(true);
            }
            else
            {
                HorizontalSilver.SetActive(false);
                if (gameObject.activeInHierarchy)
                {
                    VerticalSilver.transform.localScale = vSilverPowerUpLocalScale;
                    StartCoroutine(ShowPowerUpEffect(VerticalSilver));
                }
                Gold.SetActive(false);
                silverEffect.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
                silverEffect.SetActive(true);
            }
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(FadeInEffect(silverEffect));
            }
            // No creation sound in Spawn game mode.
            if (GameManager.current.GameMode != GameManager.GameModes.Spawn)
            {
                SoundManager.current.PlayCreateSilverSound();
            }
        }
        else if (PowerUp == 2)
        {
            StopCoroutine("ShowPowerUpEffect");
            HorizontalSilver.SetActive(false);
            VerticalSilver.SetActive(false);
            // Gold uses a centred glow and hides both line overlays.
            goldEffect = PoolManager.current.GetPooledGoldGlowEffect();
            goldEffect.transform.parent = transform;
            goldEffect.transform.localPosition = new Vector3(0f, 0f, 0f);
            goldEffect.SetActive(true);
            if (gameObject.activeInHierarchy)
            {
                Gold.transform.localScale = goldPowerUpLocalScale;
                StartCoroutine(ShowPowerUpEffect(Gold));
            }
            if (GameManager.current.GameMode != GameManager.GameModes.Spawn)
            {
                SoundManager.current.PlayCreateGoldSound();
            }
        }
        else if (PowerUp == 3)
        {
            // An orb piece takes this cell and position. This piece is marked destroyed and hidden
            // at once, then deactivated 0.3 seconds later through Invoke.
            Jewel jewel = PoolManager.current.GetPooledJewel("orb");
            jewel.column = column;
            jewel.row = row;
            jewel.MyTransform.position = MyTransform.position;
            jewel.MyGameObject.SetActive(true);
            IsDestroyed = true;
            GetComponent<Renderer>().enabled = false;
            if (GameManager.current.GameMode != GameManager.GameModes.Spawn)
            {
                SoundManager.current.PlayOrbCreationSound();
            }
            AddShatterEffect();
            Invoke("Destroy",0.3f);
        }
    }

    /// <summary>
    /// Orbs have no shatter. The colour selects a pooled shatter, and a null result is skipped.
    /// </summary>
    private void AddShatterEffect()
    {
        if (tag == "orb")
        {
            return;
        }
        GameObject pooledJewelShatter = PoolManager.current.GetPooledJewelShatter(color);
        if (pooledJewelShatter)
        {
            pooledJewelShatter.transform.position = MyTransform.position;
            pooledJewelShatter.SetActive(true);
        }
    }

    /// <summary>
    /// Pop-in. The overlay grows from 0 by 0.15 per step for 8 steps, reaching 1.2, then snaps back
    /// to the scale it had at the start. Meanwhile the piece sits at z -1 and pulses to 1 +
    /// sin(pi*i/10)/3, peaking at about 1.33 at i = 5. Afterwards its scale is exactly 1 and z is
    /// 0.
    /// </summary>
    private IEnumerator ShowPowerUpEffect(GameObject powerObject)
    {
        Vector3 powerupObjectSize = powerObject.transform.localScale;
        powerObject.transform.localScale = new Vector3(0f, 0f, 0f);
        powerObject.SetActive(true);
        MyTransform.position = new Vector3(MyTransform.position.x, MyTransform.position.y, -1f);
        int i = 0;
        while (i < 8)
        {
            float scaleStep = 0.15f;
            float sinStep = Mathf.Sin(Mathf.PI * (float)i / 10f) / 3f;
            powerObject.transform.localScale = new Vector3(powerObject.transform.localScale.x + scaleStep, powerObject.transform.localScale.y + scaleStep, 1f);
            MyTransform.localScale = new Vector3(1f + sinStep, 1f + sinStep, 1f);
            yield return new WaitForSeconds(0.01f);
            i++;
        }

        MyTransform.localScale = new Vector3(1f, 1f, 1f);
        powerObject.transform.localScale = powerupObjectSize;
        MyTransform.position = new Vector3(MyTransform.position.x, MyTransform.position.y, 0f);
        yield return null;
    }

    /// <summary>
    /// Stretches the glow vertically: it starts at 0.1, then is set to i / 5 on each of 8 frames
    /// (0, 0.2 ... 1.4), so it ends 1.4 tall on y.
    /// </summary>
    private IEnumerator FadeInEffect(GameObject effectObject)
    {
        effectObject.transform.localScale = new Vector3(1f, 0.1f, 1f);
        int i = 0;
        while (i < 8)
        {
            effectObject.transform.localScale = new Vector3(1f, (float)i / 5f, 1f);
            yield return null;
            i++;
        }

        yield return null;
    }

    public void OnTouch()
    {
        if (PowerUp < 3)
        {
        }
    }

    /// <summary>
    /// Entry point for any hit. Fruit is never destroyed here; only a locked fruit cell passes the
    /// hit on to GameManager. A locked cell without a ghost absorbs the hit the same way, and the
    /// piece survives.
    /// </summary>
    public void OnHit(Jewel target, float delay = 0f)
    {
        if (IsFruit)
        {
            if (IsLocked())
            {
                GameManager.current.OnHit(this, column, row, false, 0);
            }
            return;
        }
        // IsDestroyed turns repeat hits from overlapping blasts into no-ops.
        if (!IsDestroyed)
        {
            if (IsLocked() && !GameManager.current.getLevel().GetGhostAtLocation(column, row))
            {
                GameManager.current.OnHit(this, column, row, false, 0);
                return;
            }
            if (IsBomb)
            {
                BombPref.OnHit();
            }

            ComboHitCounter++;
            switch (ComboHitCounter)
            {
                case 30:
                    MessageFeedback.current.ShowMessage(1);
                break;
                    
                case 60:
                    MessageFeedback.current.ShowMessage(2);
                break;

                case 100:
                    MessageFeedback.current.ShowMessage(3);
                break;

                case 120:
                    MessageFeedback.current.ShowMessage(4);
                break;

                case 150:
                    MessageFeedback.current.ShowMessage(5);
                break;

                case 200:
                    MessageFeedback.current.ShowMessage(6);
                break;
            }

            IsDestroyed = true;
            // Score per piece is 10 for plain, 30 for level 1, 50 for level 2 and 70 for an orb.
            HeaderScore.current.AddScore(10 + PowerUp * 20, MyTransform.position, false);
            GameManager.current.OnHit(this, column, row, true, PowerUp);
            // An inactive piece cannot start coroutines, so it is scored and reported but plays no
            // effect and is not deactivated here.
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(OnHitEffect(target, delay));
            }
        }
    }

    /// <summary>
    /// Fires two pooled beams of this piece's colour from one point in opposite directions: 0 and
    /// 180 degrees for a horizontal line, 90 and 270 for a vertical one. A beam the pool does not
    /// supply is skipped.
    /// </summary>
    private void AddSilverBeams(Vector3 position, bool isHorizontal)
    {
        GameObject pooledSilverExplosion = PoolManager.current.GetPooledSilverExplosion(tag);
        if (pooledSilverExplosion)
        {
            pooledSilverExplosion.transform.position = position;
            if (isHorizontal)
            {
                pooledSilverExplosion.transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
            }
            else
            {
                pooledSilverExplosion.transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, 90f));
            }
            pooledSilverExplosion.SetActive(true);
        }

        GameObject pooledSilverExplosion2 = PoolManager.current.GetPooledSilverExplosion(tag);
        if (pooledSilverExplosion2)
        {
            pooledSilverExplosion2.transform.position = position;
            if (isHorizontal)
            {
                pooledSilverExplosion2.transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, 180f));
            }
            else
            {
                pooledSilverExplosion2.transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, 270f));
            }
            pooledSilverExplosion2.SetActive(true);
        }
    }

    /// <summary>
    /// Waits the optional delay, strips glows and overlays and pays out any time bonus. It then
    /// branches on PowerUp: 1 clears a line, 2 hits the neighbouring cells, 3 on an orb clears a
    /// colour, and anything else just shatters. Every branch ends in Destroy.
    /// </summary>
    private IEnumerator OnHitEffect(Jewel target, float delay)
    {
        yield return new WaitForSeconds(delay);

        if (silverEffect != null)
        {
            silverEffect.transform.parent = null;
            silverEffect.SetActive(false);
            silverEffect = null;
        }
        if (goldEffect != null)
        {
            goldEffect.transform.parent = null;
            goldEffect.SetActive(false);
            goldEffect = null;
        }
        if (Gold != null)
        {
            Gold.SetActive(false);
        }
        if (VerticalSilver != null)
        {
            VerticalSilver.SetActive(false);
        }
        if (HorizontalSilver != null)
        {
            HorizontalSilver.SetActive(false);
        }

        if (TimeBonus != null)
        {
            if (TimeBonus.activeSelf)
            {
                // Five extra seconds only in Play mode, on a level with a time limit and an
                // existing timer. Otherwise the marker is simply hidden.
                if (GameManager.current.getLevel().TimeLimit > 0 && HeaderTimer.current != null && GameManager.current.GameMode == GameManager.GameModes.Play)
                {
                    HeaderTimer.current.AddTime(5);
                    SoundManager.current.PlayTimeBonusSound();
                }
                TimeBonus.SetActive(false);
            }
            TimeBonus = null;
        }
        // A powered piece takes a lock for the length of its effect, freezing all falling until
        // Destroy removes the id. The Contains check avoids duplicate entries.
        if (PowerUp > 0)
        {
            if (!JewelLockIds.Contains(id))
            {
                JewelLockIds += id;
            }
        }
        else
        {
            SoundManager.current.PlayJewelPopSound();
        }
        if (PowerUp == 1)
        {
            SoundManager.current.PlaySilverExplosionSound();
            // PowerUp is zeroed before neighbours are hit. An orb caught by this beam therefore
            // reads 0 from its target, so it only clears this piece's colour and upgrades nothing.
            PowerUp = 0;
            AddSilverBeams(MyTransform.position, Horizontal);
            AddShatterEffect();
            GetComponent<Renderer>().enabled = false;
            // Horizontal: after 0.2 seconds, distances 1 to 8 on both sides are all hit in the
            // same frame. Empty and ghost cells go to GameManager with power 1. Occupied cells are
            // hit only if that piece has landed and is not already destroyed.
            if (Horizontal)
            {
                yield return new WaitForSeconds(0.2f);
                int i = 1;
                while (i < 9)
                {
                    Jewel neighbour = PoolManager.current.GetJewelAtLocation(column - i, row);
                    Jewel neighbour_r = PoolManager.current.GetJewelAtLocation(column + i, row);
                    if (neighbour == null || GameManager.current.getLevel().GetGhostAtLocation(column - i, row))
                    {
                        GameManager.current.OnHit(this, column - i, row, false, 1);
                    }
                    else if (neighbour.IsLanded && !neighbour.IsDestroyed)
                    {
                        neighbour.OnHit(this, 0);
                    }
                    if (neighbour_r == null || GameManager.current.getLevel().GetGhostAtLocation(column + i, row))
                    {
                        GameManager.current.OnHit(this, column + i, row, false, 1);
                    }
                    else if (neighbour_r.IsLanded && !neighbour_r.IsDestroyed)
                    {
                        neighbour_r.OnHit(this, 0);
                    }
                    i++;
                }
                yield return new WaitForSeconds(0.2f);
                Destroy();
                yield break;
            }
            else
            {
                // Vertical: no initial wait, but one distance step every 0.05 seconds, so the
                // clear sweeps outward over 0.4 seconds.
                int i = 1;
                while (i < 9)
                {
                    Jewel neighbour = PoolManager.current.GetJewelAtLocation(column, row - i);
                    Jewel neighbour_r = PoolManager.current.GetJewelAtLocation(column, row + i);
                    if (neighbour == null || GameManager.current.getLevel().GetGhostAtLocation(column, row - i))
                    {
                        GameManager.current.OnHit(this, column, row - i, false, 1);
                    }
                    else if (neighbour.IsLanded && !neighbour.IsDestroyed)
                    {
                        neighbour.OnHit(this, 0);
                    }
                    if (neighbour_r == null || GameManager.current.getLevel().GetGhostAtLocation(column, row + i))
                    {
                        GameManager.current.OnHit(this, column, row + i, false, 1);
                    }
                    else if (neighbour_r.IsLanded && !neighbour_r.IsDestroyed)
                    {
                        neighbour_r.OnHit(this, 0);
                    }
                    yield return new WaitForSeconds(0.05f);
                    i++;
                }
            }
            Destroy();
            yield break;
        }
        else
        {
            // Gold: the blast effect plays, then after 0.1 seconds every cell from
            // GetNeighborCells is hit. Cells without a piece, or with a ghost, go to GameManager
            // with power 2.
            if (PowerUp == 2)
            {
                SoundManager.current.PlayGoldExplosionSound();
                GameObject goldExplosion = PoolManager.current.GetPooledGoldExplosionEffect();
                goldExplosion.transform.position = transform.position;
                goldExplosion.SetActive(true);
                GetComponent<Renderer>().enabled = false;
                yield return new WaitForSeconds(0.1f);

                Cell[] neighbors = GameManager.current.getLevel().GetNeighborCells(column, row, true);
                int i = 0;
                while (i < neighbors.Length)
                {
                    Jewel jewel = PoolManager.current.GetJewelAtLocation(neighbors[i].Column, neighbors[i].Row);
                    if (jewel && !GameManager.current.getLevel().GetGhostAtLocation(neighbors[i].Column, neighbors[i].Row))
                    {
                        jewel.OnHit(this, 0f);
                    }
                    else
                    {
                        GameManager.current.OnHit(this, neighbors[i].Column, neighbors[i].Row, false, 2);
                    }
                    i++;
                }
                AddShatterEffect();
                GetComponent<Renderer>().enabled = false;

                yield return new WaitForSeconds(0.25f);
                Destroy();
                yield break;
            }
            else
            {
                // Orb: the colour to clear and the power to spread come from the piece that set it
                // off. With no target, a random level colour and power 0 are used.
                if (PowerUp == 3 && tag == "orb")
                {
                    SoundManager.current.PlayOrbExplosionSound();
                    anim.SetTrigger("hit");
                    MyTransform.position = new Vector3(MyTransform.position.x, MyTransform.position.y, -1f);
                    int targetPowerUp = 0;
                    string hitColor = GameManager.current.getLevel().GetRandomJewelColor();
                    if (target)
                    {
                        targetPowerUp = target.PowerUp;
                        hitColor = target.tag;
                    }

                    yield return new WaitForSeconds(0.4f);
                    // Fixed 100-slot buffer; tmpCounter counts the filled slots.
                    Jewel[] targetList = new Jewel[100];
                    int tmpCounter = 0;
                    // Two orbs: rows are walked from top to bottom, taking one eligible piece per
                    // row, the leftmost on odd rows and the rightmost on even rows. Eligible means
                    // landed, not destroyed, not fruit and not a bomb. Each pick gets a horizontal
                    // line power-up further down.
                    if (hitColor == "orb")
                    {
                        targetPowerUp = 1;
                        int row = GameManager.current.getLevel().Rows - 1;
                        while (row >= 0)
                        {
                            int tmpColumn = -1;
                            for (int i = 0; i < GameManager.current.getLevel().Columns; i++)
                            {
                                Jewel jewel = GameManager.current.getLevel().GetJewel(i, row);
                                if (jewel && !jewel.IsFruit && !jewel.IsDestroyed && jewel.IsLanded && !jewel.IsBomb)
                                {
                                    tmpColumn = i;
                                    break;
                                }
                            }
                            if (row % 2 == 0)
                            {
                                tmpColumn = -1;
                                for (int i = GameManager.current.getLevel().Columns - 1; i >= 0; i--)
                                {
                                    Jewel jewel = GameManager.current.getLevel().GetJewel(i, row);
                                    if (jewel && !jewel.IsFruit && !jewel.IsDestroyed && jewel.IsLanded && !jewel.IsBomb)
                                    {
                                        tmpColumn = i;
                                        break;
                                    }
                                }
                            }
                            if (tmpColumn != -1)
                            {
                                // The pick is read again from PoolManager and rechecked before it
                                // is added.
                                Jewel tmpJewel = PoolManager.current.GetJewelAtCoordination(tmpColumn, row);

                                if (tmpJewel && tmpJewel.IsLanded && !tmpJewel.IsFruit && !tmpJewel.IsDestroyed && !tmpJewel.IsBomb)
                                {
                                    targetList[tmpCounter] = tmpJewel;
                                    tmpCounter++;
                                }
                            }
                            row--;
                        }
                    }
                    else
                    {
                        // Otherwise every landed piece whose tag equals the colour is collected,
                        // column by column.
                        for (int i = 0; i < GameManager.current.getLevel().Columns; i++)
                        {
                            for (int j = 0; j < GameManager.current.getLevel().Rows; j++)
                            {
                                Jewel tmpJewel = PoolManager.current.GetJewelAtCoordination(i, j);
                                if (tmpJewel && tmpJewel.IsLanded && tmpJewel.tag == hitColor)
                                {
                                    targetList[tmpCounter] = tmpJewel;
                                    tmpCounter++;
                                }
                            }
                        }
                    }
                    for (int i = 0; i < tmpCounter; i++)
                    {
                        if (targetList[i].IsLanded && !targetList[i].IsDestroyed)
                        {
                            // Beam angle in degrees, wrapped into 0 to 360. A target one cell left
                            // gives about 0, one cell right about 180 and one cell above 270,
                            // matching the rotations AddSilverBeams uses for straight lines.
                            float degree = -Mathf.Atan2( targetList[i].MyTransform.position.x - column,targetList[i].MyTransform.position.y - row) * 180 / 3.14f;
                            degree -= 90;
                            if (degree < 0)
                            {
                                degree += 360;
                            }

                            string rayColor = targetList[i].tag;
                            // Orb targets are drawn with the red beam.
                            if (rayColor == "orb")
                            {
                                rayColor = "red";
                            }
                            GameObject beam = PoolManager.current.GetPooledSilverExplosion(rayColor);

                            if (beam != null)
                            {
                                beam.GetComponent<Animator>().speed = 2f;
                                beam.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, degree);
                                beam.transform.position = MyTransform.position;
                                float distance = Vector3.Distance(MyTransform.position, targetList[i].MyTransform.position);
                                Vector3 tmpLocalScale = beam.transform.localScale;
                                // Beam length scales with distance: 4 units gives an x scale of
                                // 0.2. The beam animation runs at double speed.
                                tmpLocalScale.x = distance/20;
                                beam.transform.localScale = tmpLocalScale;

                                beam.SetActive(true);
                            }
                        }
                    }
                    yield return new WaitForSeconds(0.4f);
                    // With a power to spread, every listed piece still standing is upgraded first.
                    // Two orbs give horizontal lines; otherwise the target's level is used with a
                    // random direction.
                    if (targetPowerUp > 0)
                    {
                        for (int i = 0; i < targetList.Length; i++)
                        {
                            if (targetList[i] && targetList[i].IsLanded && !targetList[i].IsDestroyed)
                            {
                                if (tag == "orb" && hitColor == "orb")
                                {
                                    targetList[i].SetPowerUp(1, true);
                                }
                                else
                                {
                                    targetList[i].SetPowerUp(targetPowerUp, Random.Range(0, 2) == 0);
                                }
                            }
                        }
                        yield return new WaitForSeconds(0.2f);
                    }
                    else
                    {
                        yield return new WaitForSeconds(0.1f);
                    }
                    // After two orbs, the partner orb is deactivated directly.
                    if (tag == "orb" && hitColor == "orb")
                    {
                        target.Destroy();
                    }
                    // Each listed piece is then hit: 0.05 seconds apart when upgraded, so the new
                    // power-ups fire one after another, and all at once otherwise.
                    for (int i = 0; i < targetList.Length; i++)
                    {
                        if (targetList[i] != null && targetList[i].IsLanded && !targetList[i].IsDestroyed)
                        {
                            if (targetPowerUp > 0)
                            {
                                yield return new WaitForSeconds(0.05f);
                            }
                            targetList[i].OnHit(this, 0f);
                        }
                    }
                    Destroy();
                    yield break;
                }
                else
                {
                    // Plain piece: shatters, hides and is deactivated 0.15 seconds later.
                    AddShatterEffect();
                    GetComponent<Renderer>().enabled = false;

                    yield return new WaitForSeconds(0.15f);
                    Destroy();
                    yield return null;
                }
            }
        }
    }

    /// <summary>
    /// Deactivates the piece rather than destroying the object. The lock id is removed first so
    /// falling can resume. SetActive(false) runs OnDisable, which also notifies GameManager, and
    /// the glows are then detached from the hidden piece.
    /// </summary>
    private void Destroy()
    {
        if (JewelLockIds.Contains(id))
        {
            JewelLockIds = JewelLockIds.Replace(id, string.Empty);
        }
        gameObject.SetActive(false);
        GameManager.current.OnJewelLand(this);

        if (goldEffect)
        {
            goldEffect.transform.parent = null;
            goldEffect.SetActive(false);
            goldEffect = null;
        }
        if (silverEffect)
        {
            silverEffect.transform.parent = null;
            silverEffect.SetActive(false);
            silverEffect = null;
        }
    }

    public void OnTouchRelease()
    {
    }

    /// <summary>
    /// Grows the piece from defaultSize toward defaultSize + 0.3 over 5 frames. The fraction runs
    /// from 0 to 0.8, so the last frame leaves it 80% of the way.
    /// </summary>
    private IEnumerator TouchEffect()
    {
        int i = 0;
        while (i < 5)
        {
            transform.localScale = Vector3.Lerp(defaultSize, new Vector3(defaultSize.x + swipeScaleSize, defaultSize.y + swipeScaleSize, 1f), (float)i / 5f);
            yield return null;
            i++;
        }
        yield return null;
    }

    /// <summary>
    /// Starts a player swap with target; the combo count restarts on every attempt. Both pieces
    /// must be landed, active and movable. Both lose AllowMove until SwipeJewel ends, which blocks
    /// falling and further swaps.
    /// </summary>
    public void Swipe(Jewel target)
    {
        ComboHitCounter = 0;
        if (IsLanded && target != null && target.IsLanded && target.MyGameObject.activeInHierarchy && MyGameObject.activeInHierarchy && AllowMove && target.AllowMove)
        {
            AllowMove = false;
            target.AllowMove = false;
            StartCoroutine(SwipeJewel(target, false));
        }
    }

    /// <summary>
    /// Animates and resolves a swap. An orb swap explodes after half the move. Otherwise the pieces
    /// fully trade places and cells; then either a power-up pair combines, or a match is looked up.
    /// If there is no match, the coroutine restarts itself with noMatch set, to swap the pair back.
    /// </summary>
    private IEnumerator SwipeJewel(Jewel target, bool noMatch)
    {
        Vector3 startPos = MyTransform.position;
        Vector3 endPos = target.MyTransform.position;
        Vector2 currentCoordinations = new Vector2(column, row);
        float swipeSpeed = 10f;
        // Fruit never triggers an orb. The orb moves only half way (fractions 0 to 0.4 over 5
        // fixed steps), the partner is placed onto it, and the orb is hit with the other piece as
        // its target, so that piece's colour and power decide the clear. This also covers two
        // orbs.
        if ((PowerUp == 3 || target.PowerUp == 3) && !IsFruit && !target.IsFruit)
        {
            GameManager.current.OnValidSwipe();
            int i = 0;
            while (i < swipeSpeed / 2f)
            {
                Vector3 selfStep = Vector3.Lerp(startPos, endPos, (float)i / swipeSpeed);
                Vector3 targetStep = Vector3.Lerp(endPos, startPos, (float)i / swipeSpeed);
                selfStep.z = 0f;
                targetStep.z = 1f;

                MyTransform.position = selfStep;
                target.MyTransform.position = targetStep;
                yield return new WaitForFixedUpdate();
                i++;
            }
            target.MyTransform.position = MyTransform.position;
            AllowMove = true;
            target.AllowMove = true;
            if (target.PowerUp == 3)
            {
                target.OnHit(this, 0f);
            }
            else
            {
                OnHit(target, 0f);
            }
            yield break;
        }
        int k = 0;
        // Ten fixed-update steps at fractions 0 to 0.9, then an exact snap to the end positions.
        // During the first half the piece eases toward the enlarged size. From step 6, or
        // throughout a swap back, the scale follows a sine pulse of up to one third. Step 5
        // changes no scale.
        while (k < swipeSpeed)
        {
            Vector3 selfStep = Vector3.Lerp(startPos, endPos, (float)k / swipeSpeed);
            Vector3 targetStep = Vector3.Lerp(endPos, startPos, (float)k / swipeSpeed);
            selfStep.z = 0f;
            targetStep.z = 1f;
            float scaleStep = Mathf.Sin(Mathf.PI * (float)k / swipeSpeed) / 3f;
            if (noMatch || (float)k > swipeSpeed / 2f)
            {
                MyTransform.localScale = new Vector3((defaultSize.x + scaleStep), (defaultSize.y + scaleStep), defaultSize.z);
            }
            else
            {
                if ((float)k < swipeSpeed / 2f)
                {
                    MyTransform.localScale = Vector3.Lerp(MyTransform.localScale, new Vector3(defaultSize.x + swipeScaleSize, defaultSize.y + swipeScaleSize, 1f), (float)k / 15f);
                }
            }
            MyTransform.position = selfStep;
            target.MyTransform.position = targetStep;

            yield return new WaitForFixedUpdate();
            k++;
        }
        MyTransform.localScale = defaultSize;
        MyTransform.position = endPos;
        target.MyTransform.localScale = defaultSize;
        target.MyTransform.position = startPos;
        // Cells are traded only after the animation, using the cell saved before the move.
        column = target.column;
        row = target.row;
        target.column = Mathf.FloorToInt(currentCoordinations.x);
        target.row = Mathf.FloorToInt(currentCoordinations.y);
        // Two line power-ups become a cross: one piece is set to clear its row and the other its
        // column, which one depending on whether the swap was vertical. Two gold pieces both
        // explode normally.
        if ((PowerUp == 2 && target.PowerUp == 2) || (PowerUp == 1 && target.PowerUp == 1))
        {
            AllowMove = true;
            target.AllowMove = true;
            if (PowerUp == 1)
            {
                if (target.row != row)
                {
                    target.SetPowerUp(1, false);
                    SetPowerUp(1, true);
                }
                else
                {
                    target.SetPowerUp(1, true);
                    SetPowerUp(1, false);
                }
            }
            OnHit(target, 0f);
            target.OnHit(this, 0f);
            GameManager.current.OnValidSwipe();
            yield break;
        }
        // Line plus gold: both lose their power-ups, the partner is removed, and this piece is
        // hidden, marked destroyed and holds a lock so nothing falls during the sweep. First a
        // band three rows high is hit outward, distance 0 to 9, one step every 0.04 seconds,
        // skipping the centre cell. Then a band three columns wide is hit up and down, distance 1
        // to 9.
        if ((PowerUp == 1 && target.PowerUp == 2) || (PowerUp == 2 && target.PowerUp == 1))
        {
            JewelLockIds += id;
            GetComponent<Renderer>().enabled = false;
            SetPowerUp(0, false);
            target.SetPowerUp(0, false);
            IsDestroyed = true;
            target.Destroy();
            AddSilverBeams(new Vector3(column, row, 0f), true);
            AddSilverBeams(new Vector3(column, row - 1, 0f), true);
            AddSilverBeams(new Vector3(column, row + 1, 0f), true);
            GameObject goldExplosion = PoolManager.current.GetPooledGoldExplosionEffect();
            goldExplosion.transform.position = MyTransform.position;
            goldExplosion.SetActive(true);
            SoundManager.current.PlaySilverExplosionSound();

            int i = 0;
            while (i < 10)
            {
                for (int j = -1; j < 2; j++)
                {
                    if (i != 0 || j != 0)
                    {
                        Jewel hitJewel = GameManager.current.getLevel().GetJewel(column + i, row + j);
                        if (hitJewel && !GameManager.current.getLevel().GetGhostAtLocation(column + i, row + j))
                        {
                            hitJewel.OnHit(this, 0f);
                        }
                        else
                        {
                            GameManager.current.OnHit(this, column + i, row + j, false, 1);
                        }
                        hitJewel = GameManager.current.getLevel().GetJewel(column - i, row + j);
                        if (hitJewel && !GameManager.current.getLevel().GetGhostAtLocation(column - i, row + j))
                        {
                            hitJewel.OnHit(this, 0f);
                        }
                        else
                        {
                            GameManager.current.OnHit(this, column - i, row + j, false, 1);
                        }
                    }
                }
                yield return new WaitForSeconds(0.04f);
                i++;
            }
            goldExplosion = PoolManager.current.GetPooledGoldExplosionEffect();
            goldExplosion.transform.position = MyTransform.position;
            goldExplosion.SetActive(true);
            AddSilverBeams(new Vector3(column, row, 0f), false);
            AddSilverBeams(new Vector3(column - 1, row, 0f), false);
            AddSilverBeams(new Vector3(column + 1, row, 0f), false);
            SoundManager.current.PlaySilverExplosionSound();

            i = 1;
            while (i < 10)
            {
                for (int j = -1; j < 2; j++)
                {
                    Jewel hitJewel = GameManager.current.getLevel().GetJewel(column + j, row + i);
                    if (hitJewel && !GameManager.current.getLevel().GetGhostAtLocation(column + j, row + i))
                    {
                        hitJewel.OnHit(this, 0f);
                    }
                    else
                    {
                        GameManager.current.OnHit(this, column + j, row + i, false, 1);
                    }
                    hitJewel = GameManager.current.getLevel().GetJewel(column - j, row - i);
                    if (hitJewel && !GameManager.current.getLevel().GetGhostAtLocation(column - j, row - i))
                    {
                        hitJewel.OnHit(this, 0f);
                    }
                    else
                    {
                        GameManager.current.OnHit(this, column - j, row - i, false, 1);
                    }
                }
                yield return new WaitForSeconds(0.04f);
                i++;
            }
            // Destroy releases the lock before the move flags are restored.
            Destroy();
            AllowMove = true;
            target.AllowMove = true;
            GameManager.current.OnValidSwipe();
            yield break;
        }
        else
        {
            // Only a forward swap looks for a match. A failed one plays the error sound and reruns
            // this coroutine with noMatch; its start and end positions are now reversed, so both
            // pieces move back and trade cells again. AllowMove stays false until that return swap
            // finishes.
            if (!noMatch)
            {
                Match match = GameManager.current.getLevel().FindBestMatch(id, target.id);
                if (match.length == 0)
                {
                    SoundManager.current.PlayIncorrectMoveSound();
                    StartCoroutine(SwipeJewel(target, true));
                    yield break;
                }
                target.AllowMove = true;
                AllowMove = true;
                // Both pieces are marked landed so the match can be processed straight away.
                IsLanded = true;
                target.IsLanded = true;
                GameManager.current.OnValidSwipe();
                GameManager.current.ProcessMatch(match);
            }
        }
        // Reached after a swap back or a processed match: movement is released and GameManager is
        // notified through OnJewelLand.
        target.AllowMove = true;
        AllowMove = true;
        GameManager.current.OnJewelLand(this);
        yield return null;
    }
}
