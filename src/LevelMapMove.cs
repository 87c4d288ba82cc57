/*
 * Lets the player pan the level map with one finger, pinch to change the camera's orthographic
 * size, and fling the view so it glides to a stop. A scripted move toward a set point takes over
 * from all touch input until it arrives. Every frame ends by pushing the camera back until the map
 * covers the whole screen; the map's edges come from this object's renderer. Other scripts reach
 * the single instance through the static field, and MoveCamera starts a scripted move.
 */
using UnityEngine;

public class LevelMapMove : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the last instance to wake is the one other scripts reach.
    /// </summary>
    public static LevelMapMove current;

    public Camera selectedCamera;

    Vector2 deltaPosition = Vector2.zero;

    float worldWidth = 10;

    /// <summary>
    /// Taken from the selected camera, so moving it moves that camera; the scripted move goes
    /// through it, while panning and gliding write the camera transform directly.
    /// </summary>
    CharacterController characterController;

    bool allowVerticalDrag = true;
    bool allowHorizontalDrag = true;

    /// <summary>
    /// World corners of the map, fixed in Awake; LockCameraOnMap keeps both corners off-screen or
    /// on the screen edge.
    /// </summary>
    Vector3 mapBottomLeft = Vector3.zero;
    Vector3 mapTopRight = Vector3.zero;

    //Cinematic camera movement
    public bool IsCinematic = false;
    /// <summary>
    /// Target of the scripted move; LockCameraOnMap overwrites an axis with the camera's position
    /// whenever it pushes on that axis, so the move stops at the map edge instead of pressing past
    /// it.
    /// </summary>
    Vector3 cameraDestination = Vector3.zero;

    private bool _allowDrag;
    private bool _isDragging;
    /// <summary>
    /// World point under the finger when the touch began; it is not updated while dragging.
    /// </summary>
    Vector3 _startDragPosition = Vector3.zero;

    /// <summary>
    /// Last frame's drag offset in world units, replayed after release and shrunk each frame.
    /// </summary>
    Vector2 _glideForce = Vector2.zero;
    private bool _allowGlide;
    private bool _allowPinch;

    void Awake()
    {
        current = this;

        characterController = selectedCamera.GetComponent<CharacterController>();
        Vector3 BottomLeft = selectedCamera.ScreenToWorldPoint(new Vector3(0, 0, 0));
        Vector3 BottomRight = selectedCamera.ScreenToWorldPoint(new Vector3(Screen.width, 0, 0));
        // Visible world width at the current zoom, taken from the screen's two bottom corners.
        worldWidth = BottomRight.x - BottomLeft.x;

        Renderer mapSprite = gameObject.GetComponent<Renderer>();
        float w = mapSprite.bounds.size.x;
        float h = mapSprite.bounds.size.y;

        // Treats the renderer bounds as centred on this object's position.
        mapBottomLeft = new Vector3(transform.position.x - (w / 2), transform.position.y - (h / 2), transform.position.z);
        mapTopRight = new Vector3(transform.position.x + (w / 2), transform.position.y + (h / 2), transform.position.z);
    }

	// Update is called once per frame
	void Update ()
    {
        if (IsCinematic)
        {
            // Each frame moves 2 × deltaTime of the remaining distance, so the camera slows as it
            // nears the target: from 10 units away at deltaTime 0.02 it moves 0.4.
            if (characterController.transform.position != cameraDestination)
            {
                Vector3 dir = cameraDestination - characterController.transform.position;
                characterController.Move(dir * Time.deltaTime * 2);
                LockCameraOnMap();

                // Ends within half a unit on both axes, so the exact target need not be reached; z
                // is not checked.
                if (Mathf.Abs(dir.x) < 0.5f && Mathf.Abs(dir.y) < 0.5f)
                {
                    IsCinematic = false;
                }
            }
            else
            {
                IsCinematic = false;
            }
            // Touch input is ignored for the whole scripted move.
            return;
        }

        if (Input.touchCount == 1) // Pan
        {
            Touch touch = Input.GetTouch(0);
            if (touch.phase == TouchPhase.Began)
            {
                _isDragging = false;
                _allowDrag = true;
                _allowGlide = false;
                // Records where the drag starts and cancels any glide still running.
                _startDragPosition = selectedCamera.ScreenToWorldPoint(new Vector3(touch.position.x, touch.position.y, 10));
            }
            
            if (touch.phase == TouchPhase.Moved && _allowDrag)
            {
                Vector3 curDragPosition = selectedCamera.ScreenToWorldPoint(new Vector3(touch.position.x, touch.position.y, 10));
                // The camera has already moved by earlier offsets, so the same world start point
                // gives only this frame's change. A finger moving 0.3 units right yields offset.x
                // 0.3, the camera shifts left 0.3, and the grabbed map point stays under the
                // finger.
                Vector3 offset = curDragPosition - _startDragPosition;
                if (Mathf.Abs(offset.x) > 0 || Mathf.Abs(offset.y) > 0)
                {
                    _isDragging = true;
                }
                
                _glideForce = new Vector2(offset.x, offset.y);
                selectedCamera.transform.localPosition -= new Vector3(offset.x, offset.y, 0);
            }
            // A finger held still leaves nothing to glide with when it lifts.
            if (touch.phase == TouchPhase.Stationary)
            {
                _glideForce = Vector2.zero;
            }
            if (touch.phase == TouchPhase.Ended && _isDragging)
            {
                _allowGlide = true;
            }
        }
        // A second finger stops panning and gliding; _allowDrag stays false until a new one-finger
        // touch begins, so the finger that remains cannot pan.
        if (Input.touchCount == 2) // Zoom
        {
            _allowGlide = false;
            _allowDrag = false;
            _glideForce = Vector2.zero;

            Touch touchZero = Input.GetTouch(0);
            Touch touchOne = Input.GetTouch(1);

            if (touchZero.phase == TouchPhase.Moved && touchOne.phase == TouchPhase.Moved)
            {
                Vector2 centerPoint = new Vector2((touchZero.position.x + touchOne.position.x) / 2, (touchZero.position.y + touchOne.position.y) / 2);
                centerPoint = selectedCamera.ScreenToWorldPoint(new Vector3(centerPoint.x, centerPoint.y, 0));

                Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
                Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

                float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
                float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;
                

                // Change in pixel distance between the fingers this frame. Spreading them by 30
                // pixels at deltaTime 0.02 lowers the size by 0.6, bringing the map closer, and
                // the result is kept between 5 and 16.
                float deltaMagnitude = touchDeltaMag - prevTouchDeltaMag;
                
                selectedCamera.orthographicSize -= deltaMagnitude * Time.deltaTime;
                selectedCamera.orthographicSize = Mathf.Clamp(selectedCamera.orthographicSize, 5f, 16f);

                Vector3 BottomLeft = selectedCamera.ScreenToWorldPoint(new Vector3(0, 0, 0));
                Vector3 BottomRight = selectedCamera.ScreenToWorldPoint(new Vector3(Screen.width, 0, 0));
                worldWidth = BottomRight.x - BottomLeft.x;
            }
        }

        if (Input.touchCount == 0)
        {
            if (Mathf.Abs(_glideForce.x) > 0.5f || Mathf.Abs(_glideForce.y) > 0)
            {
                if (_allowGlide)
                {
                    // Glides only after a real drag has ended. The force eases toward zero by
                    // deltaTime × 3 of itself per frame, about 5% per frame at 60 frames per
                    // second.
                    _glideForce = Vector2.Lerp(_glideForce, new Vector2(0,0), Time.deltaTime * 3);
                    selectedCamera.transform.position -= new Vector3(_glideForce.x, _glideForce.y, 0);
                }   
            }
        }

        // Runs after every input branch, so no pan, pinch or glide leaves the map short of a
        // screen edge.
        LockCameraOnMap();
    }

    /// <summary>
    /// Steps the camera by deltaTime world units per loop pass until the map's bottom-left corner
    /// is at or past the screen's bottom-left and its top-right at or past the top-right, recording
    /// each pushed axis in cameraDestination. The screen point is re-read at the top of each pass,
    /// so the loop condition tests the position from before that pass's step.
    /// </summary>
    void LockCameraOnMap()
    {
        //check if map is too much left or bottom
        Vector3 mapBottomLeftScreen = selectedCamera.WorldToScreenPoint(mapBottomLeft);
        while (mapBottomLeftScreen.x > 0 || mapBottomLeftScreen.y > 0)
        {
            mapBottomLeftScreen = selectedCamera.WorldToScreenPoint(mapBottomLeft);
            if (mapBottomLeftScreen.x > 0)
            {
                selectedCamera.transform.Translate(new Vector3(Time.deltaTime, 0, 0));
                allowHorizontalDrag = false;
                cameraDestination.x = selectedCamera.transform.position.x;
            }
            if (mapBottomLeftScreen.y > 0)
            {
                selectedCamera.transform.Translate(new Vector3(0, Time.deltaTime, 0));
                allowVerticalDrag = false;
                cameraDestination.y = selectedCamera.transform.position.y;
            }
        }

        //check if map is too much right or top
        Vector3 mapTopRightScreen = selectedCamera.WorldToScreenPoint(mapTopRight);
        while (mapTopRightScreen.x < Screen.width || mapTopRightScreen.y < Screen.height)
        {
            mapTopRightScreen = selectedCamera.WorldToScreenPoint(mapTopRight);
            if (mapTopRightScreen.x < Screen.width)
            {
                selectedCamera.transform.Translate(new Vector3(-Time.deltaTime, 0, 0));
                allowHorizontalDrag = false;
                cameraDestination.x = selectedCamera.transform.position.x;
            }
            if (mapTopRightScreen.y < Screen.height)
            {
                selectedCamera.transform.Translate(new Vector3(0, -Time.deltaTime, 0));
                allowVerticalDrag = false;
                cameraDestination.y = selectedCamera.transform.position.y;
            }
        }
    }

    /// <summary>
    /// Keeps the camera's z so the scripted move acts in x and y only; Update starts moving on the
    /// next frame.
    /// </summary>
    public void MoveCamera(Vector2 newPos)
    {
        cameraDestination = new Vector3(newPos .x, newPos.y, selectedCamera.transform.position.z);
        IsCinematic = true;
    }
}
