using System;
using IsoTools;
using UnityEngine;

/// <summary>
/// Zooms the town camera (its orthographic size) between minZoomSize (closest) and maxZoomSize
/// (furthest). The player zooms with the mouse wheel or a pinch, around the pointer; the ZoomTo
/// calls ease the size to a target, then raise onZoomCompleted. Every change of size raises
/// onZoomChanged with the screen point the zoom centres on and that point's world position before
/// the change, so DragCamera can keep the point in place and clamp the view to the map again.
/// </summary>
[RequireComponent(typeof(Camera))]
public class ZoomCamera : MonoBehaviour
{
    public float minZoomSize = 3.2f;
    public float maxZoomSize = 9.6f;
    private const float wheelZoomSpeed = 10f;
    private const float pinchZoomSpeed = 0.02f;
    public bool zoomEnabled = true;

    /// <summary>
    /// True while a ZoomTo call eases the size; player zooming waits until it ends.
    /// </summary>
    public bool doFixedZoom = false;

    public event Action<Vector3, Vector3> onZoomChanged;
    public event Action onZoomCompleted;

    private Camera zoomCamera;
    private IsoWorld isoWorld;
    private SceneInput sceneInput;
    private float targetZoomSize;
    private float zoomSpeed;
    private float lastPinchDistance = -1f;

    public Camera Camera
    {
        get
        {
            if (zoomCamera == null)
            {
                zoomCamera = GetComponent<Camera>();
            }
            return zoomCamera;
        }
    }

    public float ZoomSize
    {
        get { return Camera.orthographicSize; }
    }

    /// <summary>
    /// Where the size sits between the limits: 0 fully in, 1 fully out.
    /// </summary>
    public float zoomLevel
    {
        get
        {
            if (Mathf.Approximately(maxZoomSize, minZoomSize))
            {
                return 0f;
            }
            return (ZoomSize - minZoomSize) / (maxZoomSize - minZoomSize);
        }
    }

    void Awake()
    {
        isoWorld = GetComponent<IsoWorld>();
        sceneInput = GetComponent<SceneInput>();
        targetZoomSize = ZoomSize;
    }

    void Update()
    {
        if (doFixedZoom)
        {
            UpdateFixedZoom();
            return;
        }

        if (!zoomEnabled || (sceneInput != null && !sceneInput.enabled))
        {
            lastPinchDistance = -1f;
            return;
        }

        if (Input.touchCount == 2)
        {
            Vector2 touch0 = Input.GetTouch(0).position;
            Vector2 touch1 = Input.GetTouch(1).position;
            float distance = (touch0 - touch1).magnitude;
            if (lastPinchDistance >= 0f)
            {
                // Fingers moving apart zoom in.
                float change = (lastPinchDistance - distance) * pinchZoomSpeed;
                Vector2 centre = (touch0 + touch1) * 0.5f;
                ZoomAroundScreenPoint(new Vector3(centre.x, centre.y, 0f), ZoomSize + change);
            }
            lastPinchDistance = distance;
            return;
        }
        lastPinchDistance = -1f;

        float wheel = Input.GetAxis("Mouse ScrollWheel");
        if (wheel != 0f && (sceneInput == null || (sceneInput.InputInCameraBounds(Input.mousePosition) && !sceneInput.IsPointerOverUI())))
        {
            // Wheel forward zooms in.
            ZoomAroundScreenPoint(Input.mousePosition, ZoomSize - wheel * wheelZoomSpeed);
        }
    }

    private void ZoomAroundScreenPoint(Vector3 screenPoint, float newSize)
    {
        newSize = Mathf.Clamp(newSize, minZoomSize, maxZoomSize);
        if (Mathf.Approximately(newSize, ZoomSize))
        {
            return;
        }

        Vector3 worldPoint = Camera.ScreenToWorldPoint(screenPoint);
        Camera.orthographicSize = newSize;
        targetZoomSize = newSize;

        if (onZoomChanged != null)
        {
            onZoomChanged(screenPoint, worldPoint);
        }
    }

    private void UpdateFixedZoom()
    {
        Vector3 screenCentre = Camera.ViewportToScreenPoint(new Vector3(0.5f, 0.5f, 0f));
        Vector3 worldCentre = Camera.ScreenToWorldPoint(screenCentre);

        // Snaps once within 0.01; until then eases toward the target like DragCamera's moves.
        float size = Mathf.Lerp(ZoomSize, targetZoomSize, zoomSpeed * Time.deltaTime);
        bool finished = Mathf.Abs(size - targetZoomSize) < 0.01f;
        Camera.orthographicSize = finished ? targetZoomSize : size;

        if (onZoomChanged != null)
        {
            onZoomChanged(screenCentre, worldCentre);
        }

        if (finished)
        {
            doFixedZoom = false;
            if (onZoomCompleted != null)
            {
                onZoomCompleted();
            }
        }
    }

    /// <summary>
    /// Eases to the size at the speed (a large speed is instant); onZoomCompleted follows on the
    /// frame the size is reached.
    /// </summary>
    public void ZoomToSize(float size, float speed = 7.5f)
    {
        targetZoomSize = Mathf.Clamp(size, minZoomSize, maxZoomSize);
        zoomSpeed = speed;
        doFixedZoom = true;
    }

    public void ZoomToMax(float speed)
    {
        ZoomToSize(maxZoomSize, speed);
    }

    public void ZoomToMin(float speed = 7.5f)
    {
        ZoomToSize(minZoomSize, speed);
    }

    /// <summary>
    /// Zooms to the smallest size at which the whole town fits the screen.
    /// </summary>
    public void ZoomToOptimalSizeForMapAndAspectRatio(float speed)
    {
        float size = maxZoomSize;

        if (isoWorld != null && GameWorld.GameState != null && GameWorld.GameState.map != null)
        {
            Bounds bounds = GameWorld.GameState.map.GetBounds();
            Vector2 a = isoWorld.IsoToScreen(new Vector3(bounds.min.x, bounds.min.y, 0f));
            Vector2 b = isoWorld.IsoToScreen(new Vector3(bounds.max.x, bounds.max.y, 0f));
            Vector2 c = isoWorld.IsoToScreen(new Vector3(bounds.min.x, bounds.max.y, 0f));
            Vector2 d = isoWorld.IsoToScreen(new Vector3(bounds.max.x, bounds.min.y, 0f));

            float width = Mathf.Max(Mathf.Max(a.x, b.x), Mathf.Max(c.x, d.x)) - Mathf.Min(Mathf.Min(a.x, b.x), Mathf.Min(c.x, d.x));
            float height = Mathf.Max(Mathf.Max(a.y, b.y), Mathf.Max(c.y, d.y)) - Mathf.Min(Mathf.Min(a.y, b.y), Mathf.Min(c.y, d.y));
            float aspect = Camera.aspect > 0f ? Camera.aspect : 1f;

            size = Mathf.Max(height * 0.5f, width * 0.5f / aspect);
        }

        ZoomToSize(size, speed);
    }

    /// <summary>
    /// The world position of the viewport point if the camera, where it is, had the zoom size.
    /// </summary>
    public Vector3 GetWorldPositionAtZoomLevel(Vector2 viewportPosition, float zoomSize)
    {
        float aspect = Camera.aspect > 0f ? Camera.aspect : 1f;
        Vector3 position = transform.position;
        position.x += (viewportPosition.x - 0.5f) * 2f * zoomSize * aspect;
        position.y += (viewportPosition.y - 0.5f) * 2f * zoomSize;
        return position;
    }

    /// <summary>
    /// The camera position that centres the town on screen at the zoom size, moved by the
    /// viewport offset (a fraction of the screen).
    /// </summary>
    public Vector3 GetViewportPositionAtZoomLevel(Vector3 viewportOffset, float zoomSize)
    {
        Vector3 centre = Vector3.zero;
        if (isoWorld != null && GameWorld.GameState != null && GameWorld.GameState.map != null)
        {
            Vector2 screen = isoWorld.IsoToScreen(GameWorld.GameState.map.GetBounds().center);
            centre = new Vector3(screen.x, screen.y, 0f);
        }

        float aspect = Camera.aspect > 0f ? Camera.aspect : 1f;
        centre.x += viewportOffset.x * 2f * zoomSize * aspect;
        centre.y += viewportOffset.y * 2f * zoomSize;
        centre.z = transform.position.z;
        return centre;
    }
}
