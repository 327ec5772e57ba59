/*
 * Keeps the camera's normalized viewport rect at position and size, reapplying them every frame so
 * changes made elsewhere are overwritten.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class ForceCameraViewport : MonoBehaviour {
    Camera cam;

    public Vector2 position = Vector2.zero;
    public Vector2 size = Vector2.one;

    void Start() {
        cam = GetComponent<Camera>();
        UpdateViewport();
    }

    void Update() {
        UpdateViewport();
    }

    void UpdateViewport() {
        // Assigns only when a value differs.
        if (cam.rect.x != position.x || cam.rect.y != position.y || cam.rect.width != size.x || cam.rect.height != size.y) {
            cam.rect = new Rect(position, size);
        }
    }
}
