/*
 * Shows one ingredient as three stacked image layers that share a sprite-name prefix and a tint.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SmoothieIngredient : MonoBehaviour {
    public UIImage topImage;
    public UIImage middleImage;
    public UIImage bottomImage;

    /// <summary>
    /// Sprite names add _top, _middle and _bottom to the ingredient key.
    /// </summary>
    public void Populate( string ingredient ) {
        topImage.ChangeSprite( ingredient + "_top" );
        middleImage.ChangeSprite( ingredient + "_middle" );
        bottomImage.ChangeSprite( ingredient + "_bottom" );
    }

    public void SetColor( Color color ) {
        topImage.color = color;
        middleImage.color = color;
        bottomImage.color = color;
    }
}
