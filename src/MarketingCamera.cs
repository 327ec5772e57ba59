/*
 * A key toggles a free-fly camera. Turning it on copies Camera.main's pose and lens settings,
 * freezes time, and disables the other active cameras, recording them. Turning it off restores the
 * saved time scale and re-enables only the recorded cameras. While on, the mouse buttons rotate
 * and pan, WASD moves, and the scroll wheel changes the field of view within 1 to 179.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(Camera))]
public class MarketingCamera : MonoBehaviour {
    [SerializeField]
    private KeyCode _pauseButton = KeyCode.Alpha0;
    [SerializeField]
    private float _mouseSensitivity = 0.1f;
    [SerializeField]
    private float _scrollSensitivity = 3.0f;

    bool _enabled;
    float _savedTimescale;

    List<Camera> _disabledCameras;

    void Awake() {
        _disabledCameras = new List<Camera>();
        // Starts off; the object survives scene loads, so the toggle state and the recorded
        // cameras persist.
        GetComponent<Camera>().enabled = false;
        _enabled = false;

        DontDestroyOnLoad(this.gameObject);
    }

    void Update() {
        if(Input.GetKeyDown(_pauseButton)) {
            // Copy over main camera settings
            if (Camera.main != null) {
                this.transform.position = Camera.main.transform.position;
                this.transform.rotation = Camera.main.transform.rotation;

                GetComponent<Camera>().fieldOfView = Camera.main.fieldOfView;
                GetComponent<Camera>().orthographicSize = Camera.main.orthographicSize;
                GetComponent<Camera>().nearClipPlane = Camera.main.nearClipPlane;
                GetComponent<Camera>().farClipPlane = Camera.main.farClipPlane;
                GetComponent<Camera>().cullingMask = Camera.main.cullingMask;
                GetComponent<Camera>().orthographic = Camera.main.orthographic;
                GetComponent<Camera>().layerCullDistances = Camera.main.layerCullDistances;
                GetComponent<Camera>().layerCullSpherical = Camera.main.layerCullSpherical;
                GetComponent<Camera>().useOcclusionCulling = Camera.main.useOcclusionCulling;
            }

            _enabled = !_enabled;
            GetComponent<Camera>().enabled = _enabled;

            // Pause time
            if(_enabled) {
                // The previous scale is saved so the next press restores it rather than forcing 1.
                _savedTimescale = Time.timeScale;
                Time.timeScale = 0;
            } else {
                Time.timeScale = _savedTimescale;
            }

            // Disable all other cameras
            if(_enabled) {
                Object[] cameras = FindObjectsOfType(typeof(Camera));
                foreach(Object cameraObject in cameras) {
                    // Skips itself; only cameras that are both enabled and active are disabled and
                    // listed, so restoring turns back on just those that were running.
                    if(cameraObject != GetComponent<Camera>()) {
                        Camera cam = cameraObject as Camera;
                        if(cam.enabled && cam.gameObject.activeInHierarchy) {
                            cam.enabled = false;
                            _disabledCameras.Add(cam);
                        }
                    }
                }
            } else {
                foreach(Camera cam in _disabledCameras) {
                    cam.enabled = true;
                }
                // Cleared so the next toggle starts a fresh list.
                _disabledCameras.Clear();
            }
        }

        // Update the camera if it's enabled
        if(_enabled) {
            // Rotate
            if(Input.GetMouseButton(1)) {
                // The right mouse button (1) yaws with horizontal motion and pitches about the
                // camera's own right axis with vertical motion.
                this.transform.Rotate(Vector3.up, _mouseSensitivity * Input.GetAxis("Mouse X"));
                this.transform.Rotate(this.transform.right, -_mouseSensitivity * Input.GetAxis("Mouse Y"), Space.World);
            }

            // Move
            if(Input.GetMouseButton(2)) {
                // The middle mouse button (2) pans along the camera's up and right axes.
                this.transform.position += this.transform.up * _mouseSensitivity * Input.GetAxis("Mouse Y");
                this.transform.position += this.transform.right * _mouseSensitivity * Input.GetAxis("Mouse X");
            }

            // Key movement adds one unit per frame with no deltaTime, so it still works while
            // timeScale is 0, and its speed depends on frame rate.
            if(Input.GetKey(KeyCode.A)) {
                this.transform.position -= this.transform.right;
            }

            if(Input.GetKey(KeyCode.D)) {
                this.transform.position += this.transform.right;
            }

            if(Input.GetKey(KeyCode.S)) {
                this.transform.position -= this.transform.forward;
            }

            if(Input.GetKey(KeyCode.W)) {
                this.transform.position += this.transform.forward;
            }

            // Zoom
            GetComponent<Camera>().fieldOfView = Mathf.Clamp(GetComponent<Camera>().fieldOfView - _scrollSensitivity * Input.GetAxis("Mouse ScrollWheel"), 1, 179);
        }
    }
}
