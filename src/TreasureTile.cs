/*
 * One clickable cell of the treasure grid. Init records whether it hides the treasure, hides the
 * tick and cross and tints the cover, detail and frame; ChooseDetail may show a decoration sprite;
 * RevealTile disables the button and pops in a tick for the treasure or a cross otherwise;
 * FlashWinningTile toggles only the tick.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DarkTonic.MasterAudio;

public class TreasureTile : RotateTile 
{
    public GameObject tick;
    public GameObject cross;
    public Image coverImage;
    public UIImage detailImage;
    public Image frameImage;
    public string[] potentialDetailImages;
    public bool isRevealed;

    private Button button;
    private bool isTreasure;
    /// <summary>
    /// Static, so one pool is shared by every tile and built from the potentialDetailImages of
    /// whichever tile runs Init first; weights zeroed in ChooseDetail stay zero for later boards.
    /// </summary>
    private static WeightedGroup<string> imageGroup;

    public void Init(bool isTreasure, Color color, Color backgroundColor) 
    {
        // create image group
        if (imageGroup == null)
        {
            imageGroup = new WeightedGroup<string>(potentialDetailImages, null);
            imageGroup.SetAllWeights(1);
            // The empty entry outweighs each name 10 to 1, so with five names the first draw is
            // blank 10 times in 15.
            imageGroup.SetWeight(string.Empty, 10);
        }

        button = GetComponent<Button>();
        this.isTreasure = isTreasure;

        SceneToolbox.SetActive(tick, false);
        SceneToolbox.SetActive(cross, false);

        coverImage.color = color;

        float hue = 0;
        float saturation = 0;
        float brightness = 0;
        // The detail uses the cover colour with saturation and brightness scaled to 90%.
        ToolBox.RGBToHSV(color.r, color.g, color.b, ref hue, ref saturation, ref brightness);
        saturation *= 0.9f;
        brightness *= 0.9f;

        detailImage.color = ToolBox.HSVToColor(hue, saturation, brightness);
        frameImage.color = backgroundColor;
    }

    public void ChooseDetail()
    {
        string detailName = imageGroup.GetRandomElement();

        if (string.IsNullOrEmpty(detailName))
        {
            SceneToolbox.SetActive(detailImage.gameObject, false);
        }
        else
        {
            // Weight 0 means each named sprite appears at most once; when all are used, every draw
            // is blank.
            imageGroup.SetWeight(detailName, 0);
            SceneToolbox.SetActive(detailImage.gameObject, true);
            detailImage.ChangeSprite(detailName);
            detailImage.SetNativeSize();

            // About half the details are mirrored horizontally.
            if (UnityEngine.Random.value > 0.5f)
            {
                detailImage.transform.localScale = new Vector3(-1, 1, 1);
            }
        }
    }

    public override void SetSkin(string skinName) { }

    public void RevealTile()
    {
        isRevealed = true;

        button.interactable = false;

        SceneToolbox.SetActive(tick, isTreasure);
        SceneToolbox.SetActive(cross, !isTreasure);

        GameObject go = tick;
        if (!isTreasure)
        {
            go = cross;
        }

        // Scaled from zero up to full size over 0.2 s.
        go.transform.localScale = SceneToolbox.UIVec3Zero();
        LeanTween.scale(go, Vector3.one, 0.2f).setEase(LeanTweenType.easeOutQuart);
    }

    public void FlashWinningTile(bool revealed)
    {
        // Unlike RevealTile, it clears isRevealed and never shows the cross.
        isRevealed = false;

        button.interactable = false;

        SceneToolbox.SetActive(tick, revealed);
        SceneToolbox.SetActive(cross, false);
    }
}
