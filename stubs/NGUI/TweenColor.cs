// Stand-in for NGUI's TweenColor: tweens the colour of the UI graphic or sprite on its GameObject
// between from and to.
using UnityEngine;
using UnityEngine.UI;

public class TweenColor : UITweener
{
    public Color from = Color.white;

    public Color to = Color.white;

    protected override void OnUpdate(float factor)
    {
        Color color = Color.Lerp(from, to, factor);
        Graphic graphic = GetComponent<Graphic>();
        if (graphic != null)
        {
            graphic.color = color;
            return;
        }
        SpriteRenderer sprite = GetComponent<SpriteRenderer>();
        if (sprite != null)
        {
            sprite.color = color;
        }
    }
}
