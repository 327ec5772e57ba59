using IsoTools;
using System;
using UnityEngine;

/// Moves the camera when dragging the mouse if not moving/zooming.
[RequireComponent(typeof(Camera))]
public class DragCamera : MonoBehaviour
{
    public delegate void MoveToPositionHandler();
    
    /// <summary>
    /// Invoked from LateUpdate once a MoveToPosition move reaches its target. Drags never invoke
    /// it.
    /// </summary>
    public MoveToPositionHandler FinishedMovingToPositionDelegate; // Callback for moving to complete
    public float dragPixels = 5.0f; // The amount of mouse movement to trigger
    public float dragSpeed = 100; // Moving while dragging speed
    private float moveSpeed = 100; // Moving to a location speed
    public Vector3 sizeReduction = new Vector3(7.6f, 10.8f, 0.0f);
    public bool dragEnabled = true; // used to disable dragging outside of the main game screens
    private Vector3 targetPosition; // The position to go to if doing a non-drag move and clamping (see ClampToMap)
    private Vector2 lastInputPos; // The last input position (which may be a touch)
    private SceneInput sceneInput; // The SceneInput component to check for auto-mover disables and cursors
    private Camera sceneCamera; // The scene camera component
    private bool dragStarted = false; // true if we are dragging the camera (moved dragPixels outside of thersold). Not true if move to position called.
    private bool pressed = false; // true while the mouse button is held down
    private bool doFixedMove = false; // indicates if moving to a set location, instead of just a drag clamp
    private ZoomCamera zoomCamera; // use to update positioning when zooming
    private Vector3 left = Vector3.zero, right = Vector3.zero, bottom = Vector3.zero, top = Vector3.zero;
    private IsoWorld isoWorld; // Isometric world container

    public bool isDragging
    {
        get { return dragStarted; }
    }
    public bool isPressed
    {
        get { return pressed; }
    }

    // Use this for initialization
    void Awake()
    {
        sceneCamera = GetComponent<Camera>();
        sceneInput = GetComponent<SceneInput>();
        zoomCamera = GetComponent<ZoomCamera>();
        isoWorld = GetComponent<IsoWorld>();
        if (zoomCamera != null)
        {
            zoomCamera.onZoomChanged += OnZoomChanged;
        }

    }

    // Zooms the targetPosition depending on mouse, so the zooms's focus point matches the drag target
    private void OnZoomChanged(Vector3 zoomScreenPosition, Vector3 zoomWorldPosition)
    {
        // In drag mode, shift the target by how far the zoom's screen point moved in world space,
        // so the point under the cursor stays put. Fixed moves and fixed zooms keep their target.
        if (doFixedMove == false && !zoomCamera.doFixedZoom)
        {
            Vector3 newWorldPosition = sceneCamera.ScreenToWorldPoint(zoomScreenPosition);
            targetPosition = targetPosition - (newWorldPosition - zoomWorldPosition);
        }

        // Since zoom changes clamping, this will update our target position bassed on the new zoomed level
        targetPosition = ClampToMap(targetPosition);
    }

    /// <summary>
    /// Unsubscribe so ZoomCamera does not call back into a destroyed component.
    /// </summary>
    void OnDestroy()
    {
        ZoomCamera zoomCamera = GetComponent<ZoomCamera>();
        if (zoomCamera != null)
        {
            zoomCamera.onZoomChanged -= OnZoomChanged;
        }
    }

    void OnEnable()
    {
        // Clear any press held before disabling, and reset lastInputPos so the first delta after
        // enabling is not a large jump.
        pressed = false;
        dragStarted = false;
        lastInputPos = Input.mousePosition;
    }

    // Update is called once per frame
    void Update()
    {
        if (sceneInput.enabled && sceneInput.InputInCameraBounds(Input.mousePosition) && dragEnabled == true)
        {
			Vector2 inputPos = Input.mousePosition;
            Vector2 inputDelta = inputPos - lastInputPos;
            if (Input.touchCount < 2)
            {
                // Establish a threshold to see if the drag should be confirmed
                bool wasPressed = pressed;
                if (Input.GetMouseButtonDown(0) && !sceneInput.IsPointerOverUI())
                {
                    pressed = true;
                }
                else if (Input.GetMouseButtonUp(0))
                {
                    EndDrag();
                }

                if (pressed)
                {
                    // Skips the frame of the press itself, so a drag is only measured between two
                    // held frames.
                    if (wasPressed)
                    { 
                        // Ok to drag
                        float dragThershold = dragPixels * dragPixels; // compare using squared mags as faster
                        // The threshold only gates the start of a drag. Once started, even
                        // one-pixel moves pan.
                        if (inputDelta.sqrMagnitude >= dragThershold || dragStarted)
                        {
                            // Drag
                            dragStarted = true;
                            Vector3 newPos = sceneCamera.ScreenToWorldPoint(inputPos);
                            Vector3 lastPos = sceneCamera.ScreenToWorldPoint(lastInputPos);
                            // The old point minus the new point: the camera moves opposite to the
                            // pointer, so the map follows the finger.
                            Vector2 delta = lastPos - newPos;

                            targetPosition = ClampToMap(transform.position + new Vector3(delta.x, delta.y));
                            moveSpeed = dragSpeed;
                            // Blocks selection while dragging so releasing a drag does not select.
                            // EndDrag restores it.
                            sceneInput.SetCanSelect(false);
                        }
                    }
                }
                // Updated on every frame, pressed or not, so each delta covers one frame of
                // movement.
                lastInputPos = inputPos;
            }
            else if (dragStarted || pressed)
            {
                // Two or more touches end any drag in progress.
                EndDrag();
            }
        }
        else
        {
            // Runs every frame while input is off, outside the camera or dragging is disabled, so
            // selection keeps being re-enabled.
            EndDrag();
        }

    }

    // Returns a position that can be moved to within the map region
    private Vector3 ClampToMap(Vector3 position)
    {
        // Map bounds are padded, then shrunk in proportion to zoom level. At zoomLevel 2 the size
        // drops by 15.2 x 21.6.
        Bounds mapBounds = GameWorld.GameState.map.GetBounds();
        mapBounds.min += new Vector3(0.25f, -0.25f);
        mapBounds.max += new Vector3(4.5f, 5.25f);
        mapBounds.center += new Vector3(1.0f, 1.0f);
        mapBounds.size -= sizeReduction * zoomCamera.zoomLevel;

        // Clamping a rectangle in iso space gives a diamond on screen.
        Vector3 isoPos = isoWorld.ScreenToIso(position);
        isoPos.x = Mathf.Clamp(isoPos.x, mapBounds.min.x, mapBounds.max.x);
        isoPos.y = Mathf.Clamp(isoPos.y, mapBounds.min.y, mapBounds.max.y);

        // The returned position always has z = -100.
        Vector3 screenPos = IsoUtils.Vec3ChangeZ(isoWorld.IsoToScreen(isoPos), -100);

        // Diamond ground bounds for debug drawing. Convert back to screen space for OnDrawGizmos
        this.left = IsoUtils.Vec3ChangeZ(isoWorld.IsoToScreen(new Vector3(mapBounds.min.x, mapBounds.max.y)), transform.position.z);
        this.right = IsoUtils.Vec3ChangeZ(isoWorld.IsoToScreen(new Vector3(mapBounds.max.x, mapBounds.min.y)), transform.position.z);
        this.bottom = IsoUtils.Vec3ChangeZ(isoWorld.IsoToScreen(new Vector3(mapBounds.min.x, mapBounds.min.y)), transform.position.z);
        this.top = IsoUtils.Vec3ChangeZ(isoWorld.IsoToScreen(new Vector3(mapBounds.max.x, mapBounds.max.y)), transform.position.z);

        return screenPos;
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;

        Gizmos.DrawLine(left, top);
        Gizmos.DrawLine(top, right);
        Gizmos.DrawLine(right, bottom);
        Gizmos.DrawLine(bottom, left);
    }

    // Update is called once after all Update functions have been called
    void LateUpdate()
    {
        // Snap once within 0.05. Otherwise the lerp only ever approaches the target.
        if (MathToolbox.Approx(transform.position, targetPosition, 0.05f))
        {
            transform.position = targetPosition;
            if (doFixedMove == true)
            {
                // No longer moving
                doFixedMove = false;
                if (FinishedMovingToPositionDelegate != null)
                {
                    FinishedMovingToPositionDelegate();
                }
            }
        }
        else
        {
            // Lerp clamps its factor to 1. With dragSpeed 100 at 60 fps (1.67) the camera snaps.
            // With speed 0.5 it covers about 0.8% of the remaining distance per frame.
            transform.position = Vector3.Lerp(transform.position, targetPosition, moveSpeed * Time.deltaTime);
        }
    }

    // Pans to the center of the map then zooms into the camera to the passed zoom level
    public void MoveToCenterOfMap(float speed, float zoomLevel)
    {
        Vector3 position = zoomCamera.GetViewportPositionAtZoomLevel(GetCenterOffsetForAspectRatio(), zoomLevel);
        position.y += 2.5f;
        MoveToPosition(new Vector3(position.x, position.y, transform.position.z), speed);
        // Stores the clamped target, not the requested position.
        GameWorld.GameState.kittyvilleParameters.mapPosition = targetPosition;
    }

    // Moves to the passed position using the speed for moving, clamping the position to the map
    // 0.5f is an about right speed
    public void MoveToPosition(Vector3 target, float speed = 5f)
    {
        // Cancels any drag first, so a drag cannot overwrite the new target.
        EndDrag();
        target.z = transform.position.z;
        targetPosition = ClampToMap(target);
        moveSpeed = speed;
        doFixedMove = true;
    }

    // End the dragging and releases the mouse hold
    private void EndDrag()
    {
        pressed = false;
        dragStarted = false;
        sceneInput.SetCanSelect(true);
    }

    /// <summary>
    /// Horizontal centring offset per aspect ratio. Unlisted ratios get zero.
    /// </summary>
    public Vector3 GetCenterOffsetForAspectRatio()
    {
        switch (Top.Instance.AspectRatio)
        {
            case AspectRatio.FourByThree:
                return new Vector3(-0.07f, 0, 0);
            case AspectRatio.FiveByFour:
                return new Vector3(-0.1f, 0, 0);
            case AspectRatio.ThreeByTwo:
            case AspectRatio.SixteenByTen:
            case AspectRatio.SixtyFourByFourtyFive:
                return new Vector3(-0.08f, 0, 0);
            case AspectRatio.SixteenByNine:
            case AspectRatio.EighteenPointFiveByNine:
                return new Vector3(-0.05f, 0, 0);
            default:
                return new Vector3(0, 0, 0);
        }
    }
}
