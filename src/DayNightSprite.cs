/*
 * Swaps a SpriteRenderer between a day sprite and a night sprite.
 */
using UnityEngine;

public class DayNightSprite : MonoBehaviour
{
    public Sprite daySprite;

    public Sprite nightSprite;

    SpriteRenderer spriteRenderer;
    private void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    public void SetAsDaySprite()
    {
        SetSprite(daySprite);
    }

    public void SetAsNightSprite()
    {
        SetSprite(nightSprite);
    }

    private void SetSprite(Sprite sprite)
    {
        // If a setter is called before Unity has run Awake, the renderer is fetched here first, so
        // early calls still work.
        if (spriteRenderer == null)
            Awake();

        spriteRenderer.sprite = sprite;
    }
}
