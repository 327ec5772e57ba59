/*
 * Moves this object's x and/or y onto a point in the camera's view, given as 0–1 fractions, at
 * Start or whenever Anchor is called; z is left unchanged.
 */
using UnityEngine;

public class AnchorSpriteToCamera : MonoBehaviour {
    public Camera anchorCamera;
    [Range(0, 1)]
    public float anchorX;
    [Range(0, 1)]
    public float anchorY;
    public bool useAnchorX = true;
    public bool useAnchorY = true;
    // Use this for initialization
    void Start() {
        Anchor();	
    }
	
    public void Anchor() {
        if (anchorCamera == null) {
            anchorCamera = Camera.main;
        }
        Vector3 position = transform.position;
        // Viewport 0,0 is the bottom-left of the view and 1,1 the top-right, so anchorX 0.5 and
        // anchorY 0 give the bottom centre.
        Vector3 anchorPosition = anchorCamera.ViewportToWorldPoint(new Vector3(anchorX, anchorY));

        if (useAnchorX) {
            position.x = anchorPosition.x;
        }
        if (useAnchorY) {
            position.y = anchorPosition.y;
        }
        transform.position = position;
    }
}
