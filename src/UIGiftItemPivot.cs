/*
 * Scales a gift image down, keeping its aspect ratio, so its sprite fits within maxWidth by
 * maxHeight. Update reapplies the fit only when the limits change, so a changed sprite needs
 * ForceUpdate.
 */
using UnityEngine;

public class UIGiftItemPivot : MonoBehaviour
{
    public UIImage giftImage;
    public float maxWidth;
    public float maxHeight;
    /// <summary>
    /// Starting at -1 makes the first Update with non-negative limits trigger a fit.
    /// </summary>
    private float width = -1f;
    private float height = -1f;

    private void Update()
    {
        if (giftImage != null)
        {
            if (maxWidth != width || maxHeight != height)
            {
                ForceUpdate();
            }
        }
    }

    public void ForceUpdate()
    {
        width = maxWidth;
        height = maxHeight;
        UpdateSprite();
    }

    private void UpdateSprite()
    {
        Sprite sprite = giftImage.sprite;
        if (sprite != null)
        {
            float spriteWidth = sprite.rect.width;
            float spriteHeight = sprite.rect.height;
            float scaleX = 1f;
            float scaleY = 1f;
            if (spriteWidth > width)
            {
                float widthScale = width / spriteWidth;
                scaleX = widthScale;
                scaleY = widthScale;
            }
            // Rechecks the height after any width shrink and, if the sprite is still too tall,
            // uses the height ratio: a 100x300 sprite in 200x150 gets 0.5, and a 400x100 sprite
            // gets 0.5 from the width.
            if (spriteHeight * scaleY > height)
            {
                float heightScale = height / spriteHeight;
                scaleX = heightScale;
                scaleY = heightScale;
            }
            giftImage.transform.localScale = new Vector3(scaleX, scaleY, giftImage.transform.localScale.z);
        }
    }
}
