/*
 * Every late update, also in edit mode, copies the target camera's orthographic size onto this
 * object's camera.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CameraCopy : MonoBehaviour {

    public Camera targetCamera;
    private Camera camera;
	
    void Awake() {
         camera = GetComponent<Camera>();
    }

    void LateUpdate() {
        camera.orthographicSize = targetCamera.orthographicSize;
    }
}
