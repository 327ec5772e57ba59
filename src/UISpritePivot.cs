/*
 * Keeps the RectTransform pivot matched to the pivot stored in the current sprite, converting from
 * pixels to the 0 to 1 range. Example: a 100 by 50 sprite with its pivot at (25, 50) pixels gives
 * (0.25, 1). The check runs in Update and in LateUpdate, in the editor too, and on demand through
 * ForceUpdate.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
[RequireComponent(typeof(Image))]
[ExecuteInEditMode]
public class UISpritePivot : MonoBehaviour
{
	private RectTransform rectTransform;
	private Image image;

	private void Awake()
	{
		rectTransform = GetComponent<RectTransform>();
		image = GetComponent<Image>();
	}

    private void Update ()
    {
		TryPivotUpdate();
    }

	private void LateUpdate ()
	{
		TryPivotUpdate();
	}

	public void ForceUpdate()
	{
		TryPivotUpdate();
	}

	private void TryPivotUpdate()
	{
		// Does nothing while there is no sprite, so the pivot keeps its last value.
		if (image != null && image.sprite != null)
		{
            float pivotX = image.sprite.pivot.x / image.sprite.rect.width;
            float pivotY = image.sprite.pivot.y / image.sprite.rect.height;
            rectTransform.pivot = new Vector2(pivotX, pivotY);
        }
	}
}
