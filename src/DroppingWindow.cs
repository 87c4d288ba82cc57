/*
 * Drops a board window from above the screen onto a line at 65% of the camera's viewport height,
 * bounces it once and settles it, and can later lift it back out of view. OnEnable sizes and
 * places it from the level's larger dimension, DropBoard starts the fall, and Update moves it each
 * frame. Once the window has landed, MoveUp starts the lift. The first bounce pushes the Board's
 * Rigidbody2D sideways and plays the landing sound.
 */
using UnityEngine;

public class DroppingWindow : MonoBehaviour
{
	public GameObject Board;
    private Transform myTransform;
    /// <summary>
    /// Update does nothing until DropBoard sets this, so the window stays parked above the screen
    /// after enabling.
    /// </summary>
    private bool AllowDrop;
    public bool isLanded;
    public bool isMovingUp;
    /// <summary>
    /// Ensures the bounce, board push and landing sound happen only on the first arrival at the
    /// landing line.
    /// </summary>
    private bool isBouncedUp;
		
    public Vector3 gravity;
    /// <summary>
    /// World y of the landing line, set by adjustCamera.
    /// </summary>
    private float windowYPosition;
    private float hideYPosition;
		
    /// <summary>
    /// Fall and lift speeds all scale with cellCount, so larger boards move faster.
    /// </summary>
    private Vector3 velocity = Vector3.zero;
    private float maxVelocity = 20.0f;
		
    public float HideYPositionMargin;
    /// <summary>
    /// Larger of the level's columns and rows. It stays 9 when there is no GameManager.
    /// </summary>
    private int cellCount = 9;

    public float ScaleFactor;
    public float SwingForceFactor;
		
    void Awake ()
    {
        myTransform = transform;
    }
		
    void OnEnable ()
    {
        AllowDrop = false;
        myTransform = transform;
        // This first call runs before cellCount is read from the level, so it uses the old or
        // default count. The second call below applies the level's count.
        adjustCamera ();
        if (GameManager.current != null)
        {
            cellCount = GameManager.current.getLevel ().Columns;
            if (GameManager.current.getLevel ().Rows > cellCount)
                cellCount = GameManager.current.getLevel ().Rows;
        }
        adjustCamera();
        isLanded = false;
        isMovingUp = false;
        isBouncedUp = false;
        // Parks the window 13 units plus the margin above the landing line.
        hideYPosition = windowYPosition + 13f + HideYPositionMargin;
        myTransform.localPosition = new Vector3 (0, hideYPosition, myTransform.localPosition.z);
        // With 9 cells, the window starts falling at 9 units per second, and its speed is capped
        // at 27.
        velocity = new Vector3 (0, -cellCount, 0);
        maxVelocity = cellCount * 3f;
    }

    /// <summary>
    /// Recomputes the parked height after HideYPositionMargin changes, without moving the window.
    /// </summary>
    public void CalculateHideMargin()
    {
        hideYPosition = windowYPosition + 13f + HideYPositionMargin;
    }
		
    void adjustCamera ()
    {
        // With 9 cells and a ScaleFactor of 0, the scale is 9 / 9.5, about 0.947.
        myTransform.localScale = new Vector3 ((float)(cellCount) / (9.5f + ScaleFactor), (float)(cellCount) / (9.5f + ScaleFactor), 1f);
        windowYPosition = Camera.main.ViewportToWorldPoint (new Vector3 (0f, 0.65f, 0f)).y;
		
    }
		
    // Update is called once per frame
    void Update ()
    {
        if (!AllowDrop)
            return;
        // During the lift the window moves against its velocity, which is the reverse of the drop
        // branch, and it stops once it reaches the parked height.
        if (isMovingUp)
        {
            velocity += gravity * Time.deltaTime * (cellCount / 3f);
            velocity = Vector3.ClampMagnitude (velocity, maxVelocity);
            if (myTransform.localPosition.y < hideYPosition)
                myTransform.localPosition -= velocity * Time.deltaTime;
            else
                isMovingUp = false;
        }
        else if (!isLanded)
        {
            velocity += gravity * Time.deltaTime * ((float)cellCount / 4f);
            velocity = Vector3.ClampMagnitude (velocity, maxVelocity);
            // This compares the world y with the world landing line, whereas the lift branch uses
            // local y.
            if (myTransform.position.y > windowYPosition)
            {
                myTransform.localPosition += velocity * Time.deltaTime;
            }
            else if (!isBouncedUp)
            {
                // On the first arrival, the window gets an upward speed of cellCount / 1.5 (6 for
                // 9 cells) and is set just above the line, so the next frame keeps moving instead
                // of landing at once.
                velocity = new Vector3 (0f, (float)cellCount / 1.5f, 0);
                isBouncedUp = true;
                myTransform.position = new Vector3 (myTransform.position.x, windowYPosition + 0.01f, 0f);
                Board.GetComponent<Rigidbody2D>().AddForce(new Vector2(450f + SwingForceFactor, 0f));
                SoundManager.current.PlayBoardLandedSound ();
            }
            else
            {
                // The second arrival snaps the window exactly onto the line and ends all motion.
                myTransform.position = new Vector3 (myTransform.position.x, windowYPosition, myTransform.position.z);
                isLanded	= true;
            }
        }
    }
		
    public void DropBoard ()
    {
        // Delays the drop sound by 0.1 seconds, while the fall itself starts on the next Update.
        Invoke ("PlayDropSound", 0.1f);
        AllowDrop = true;

    }
		
    private void PlayDropSound ()
    {
        SoundManager.current.PlayBoardDropSound ();
    }
		
    /// <summary>
    /// Starts the lift at cellCount units per second and lets Update run the lift branch, which
    /// ignores isLanded.
    /// </summary>
    public void MoveUp ()
    {
        SoundManager.current.PlayBoardMoveUpSound ();
        velocity = new Vector3 (0f, (float)cellCount, 0f);
        isMovingUp = true;
    }
}
