/*
 * Applies character appearance data to fixed sets of SpriteRenderer slots by overriding the hooks
 * that CharacterVisualsBase.GenerateCharacter calls in the order hair, eyes, skin and makeup,
 * clothes, headwear. Each hook maps its arguments to array indices. When a sprite is null it hides
 * that slot's GameObject through SceneToolbox.SetActive, then it tints renderers with the given
 * colours, and most hooks skip a null renderer entry. The skin hook tints the mouth slot before
 * the makeup hook gives it the lips colour, so that order must hold. SetAlpha later fades every
 * slot, rebuilding the makeup colours from the ones the base class stored.
 */
using UnityEngine;

public class CharacterVisuals : CharacterVisualsBase
{

    /// <summary>
    /// The code fills 0 with body, 1 with face, 2 with nose and 3 with mouth. The mouth slot later
    /// takes the lips colour from SetMakeupAssets.
    /// </summary>
    public SpriteRenderer[] skinSprites;//skin,face,nose,mouth
    /// <summary>
    /// Index 2 is the eyebrows slot that ChangeEyebrows swaps. Every entry, eyebrows included,
    /// takes the hair colour.
    /// </summary>
    public SpriteRenderer[] hairSprites;//hairShort,hairLong,eyebrows
    /// <summary>
    /// The code uses 0 for the eye shape, 1 for its mask, 2 for the left pupil and 3 for the right
    /// pupil. In this class, entries past 3 are touched only by SetAlpha.
    /// </summary>
    public SpriteRenderer[] eyesSprites;//eyes,eyesMask,pupils,out,in,out,in
    public SpriteRenderer[] facialHairSprites;//facialHair
    public SpriteRenderer[] makeupSprites;//eyeshadow,blush

    public SpriteRenderer[] clothesSprites;//innerclothes,outerclothes,bodyAccesory
    /// <summary>
    /// The code fills 0 with glasses, 1 with the hair accessory and 2 with the earring.
    /// </summary>
    public SpriteRenderer[] headWearSprites;//wear,hatAccesory,earring

    public Material defaultSpriteMaterial;


    /// <summary>
    /// Facial hair slot 0 and hair slots 0 and 1 each show their sprite, or are hidden when it is
    /// null. Then the hair colour goes onto every non-null renderer in both arrays, including the
    /// eyebrows and any slot just hidden, so a slot shown later already has the right tint.
    /// </summary>
    protected override void SetHairAssets(Sprite hairShort, Sprite hairLong, Sprite facialHair, Color hairColor)
    {
        if (facialHairSprites[0] != null)
        {
            if (facialHair == null)
            {
                SceneToolbox.SetActive(facialHairSprites[0].gameObject, false);
            }
            else
            {
                SceneToolbox.SetActive(facialHairSprites[0].gameObject, true);
                facialHairSprites[0].sprite = facialHair;
            }
        }

        if (hairSprites[0] != null)
        {
            if (hairShort == null)
            {
                SceneToolbox.SetActive(hairSprites[0].gameObject, false);
            }
            else
            {
                SceneToolbox.SetActive(hairSprites[0].gameObject, true);
                hairSprites[0].sprite = hairShort;
            }
        }

        if (hairSprites[1] != null)
        {
            if (hairLong == null)
            {
                SceneToolbox.SetActive(hairSprites[1].gameObject, false);
            }
            else
            {
                SceneToolbox.SetActive(hairSprites[1].gameObject, true);
                hairSprites[1].sprite = hairLong;
            }
        }

        foreach (SpriteRenderer sr in hairSprites)
        {
            if (sr != null)
            {
                sr.color = hairColor;
            }
        }

        foreach (SpriteRenderer sr in facialHairSprites)
        {
            if (sr != null)
            {
                sr.color = hairColor;
            }
        }
    }


    /// <summary>
    /// Alien mode is on when testAlienMode is set or Top.Instance exists with useAlienMode on, and
    /// it swaps both pupils to the alien sprites. The pupils take the eye colour, while the eye
    /// shape keeps whatever colour it had.
    /// </summary>
    protected override void SetEyeAssets(Sprite eyes, Color eyeColor)
    {
        ChangeSprite(eyesSprites, 0, eyes);

        bool isalien = (testAlienMode || (Top.Instance != null && Top.Instance.useAlienMode));
        if (isalien)
        {
            // In alien mode this moves the parent of eye slot 0 to a local z of 0.16, and the
            // non-alien path leaves that z unchanged. eyesSprites[0] must be assigned here because
            // it is not null-checked.
            Transform tr = eyesSprites[0].transform.parent;
            tr.localPosition = new Vector3(tr.localPosition.x, tr.localPosition.y, 0.16f);
        }
        if (eyesSprites[2] != null)
        {
            eyesSprites[2].color = eyeColor;
            if (isalien)
            {
                eyesSprites[2].sprite = eyesCollection.GetSpriteByName("pupil_alien_left");
            }
            else
            {
                eyesSprites[2].sprite = eyesCollection.GetSpriteByName("pupil_left");
            }
        }

        if (eyesSprites[3] != null)
        {
            eyesSprites[3].color = eyeColor;
            if (isalien)
            {
                eyesSprites[3].sprite = eyesCollection.GetSpriteByName("pupil_alien_right");
            }
            else
            {
                eyesSprites[3].sprite = eyesCollection.GetSpriteByName("pupil_right");
            }
        }
    }


    /// <summary>
    /// The parameters arrive as body, face, mouth, nose, but the slots are body 0, face 1, nose 2,
    /// mouth 3. Every skin slot, mouth included, takes the skin colour. For characters given
    /// makeup, SetMakeupAssets runs afterwards and recolours the mouth.
    /// </summary>
    protected override void SetSkinAssets(Sprite body, Sprite face, Sprite mouth, Sprite nose, Color color)
    {

        ChangeSprite(skinSprites, 0, body);
        ChangeSprite(skinSprites, 1, face);
        ChangeSprite(skinSprites, 2, nose);
        ChangeSprite(skinSprites, 3, mouth);



        foreach (SpriteRenderer sr in skinSprites)
        {
            if (sr != null)
            {
                sr.color = color;
            }
        }
    }


    public void MakeMannequin()
    {
    }


    /// <summary>
    /// Each makeup slot is shown or hidden by its flag but always tinted, so a hidden slot still
    /// holds its colour. The lips colour overwrites the skin tint that SetSkinAssets just put on
    /// skin slot 3.
    /// </summary>
    protected override void SetMakeupAssets(bool blusher, bool eyeshadow, Color blusherColor, Color eyeshadowColor, Color lipsColor)
    {
        if (makeupSprites[0] != null)
        {
            SceneToolbox.SetActive(makeupSprites[0].gameObject, eyeshadow);
            makeupSprites[0].color = eyeshadowColor;
        }
        if (makeupSprites[1] != null)
        {
            SceneToolbox.SetActive(makeupSprites[1].gameObject, blusher);
            makeupSprites[1].color = blusherColor;
        }
        if (skinSprites[3] != null)
        {
            skinSprites[3].color = lipsColor;
        }
    }


    /// <summary>
    /// Hides both makeup slots without touching their colours or the mouth slot, which therefore
    /// keeps the skin colour.
    /// </summary>
    protected override void DisableMakeup()
    {
        if (makeupSprites[0] != null)
        {
            SceneToolbox.SetActive(makeupSprites[0].gameObject, false);
        }

        if (makeupSprites[1] != null)
        {
            SceneToolbox.SetActive(makeupSprites[1].gameObject, false);
        }
    }


    /// <summary>
    /// The inner slot takes its sprite directly, so a null inner sprite leaves it active but empty,
    /// while the outer and accessory slots are hidden when null. Depth reordering runs only when an
    /// accessory is shown; otherwise the three slots keep the z values from earlier calls.
    /// </summary>
    protected override void SetClothesAssets(Sprite innerClothes, Sprite outerClothes, Sprite clothesAccessory, Color innerClothesColor, Color outerClothesColor, Color accessoryColor, string accessoryDepth)
    {
        if (clothesSprites[0] != null)
        {
            clothesSprites[0].sprite = innerClothes;
            clothesSprites[0].color = innerClothesColor;
        }

        if (clothesSprites[1] != null)
        {
            if (outerClothes == null)
            {
                SceneToolbox.SetActive(clothesSprites[1].gameObject, false);
            }
            else
            {
                SceneToolbox.SetActive(clothesSprites[1].gameObject, true);
                clothesSprites[1].sprite = outerClothes;
                clothesSprites[1].color = outerClothesColor;
            }
        }

        if (clothesSprites[2] != null)
        {
            if (clothesAccessory == null)
            {
                SceneToolbox.SetActive(clothesSprites[2].gameObject, false);
            }
            else
            {
                SceneToolbox.SetActive(clothesSprites[2].gameObject, true);
                clothesSprites[2].sprite = clothesAccessory;
                clothesSprites[2].color = accessoryColor;


                // All three z values are offsets from the body slot's world z. Without a body
                // renderer the base is 0.
                float depthSkin = 0f;
                if (skinSprites[0] != null)
                {
                    Vector3 skinPosition = skinSprites[0].transform.position;
                    depthSkin = skinPosition.z;
                }

                // With depth "skin" and a base z of 1.0, inner goes to 0.98, outer to 0.97 and the
                // accessory to 0.99, which puts the accessory at the offset closest to the body.
                if (accessoryDepth == "skin")
                {
                    clothesSprites[0].transform.position = new Vector3(clothesSprites[0].transform.position.x, clothesSprites[0].transform.position.y, depthSkin + -0.02f);
                    clothesSprites[1].transform.position = new Vector3(clothesSprites[1].transform.position.x, clothesSprites[1].transform.position.y, depthSkin + -0.03f);
                    clothesSprites[2].transform.position = new Vector3(clothesSprites[2].transform.position.x, clothesSprites[2].transform.position.y, depthSkin + -0.01f);
                }
                else if (accessoryDepth == "inner")
                {
                    // With "inner", the accessory sits between the two clothing layers: inner
                    // -0.01, accessory -0.02, outer -0.03.
                    clothesSprites[0].transform.position = new Vector3(clothesSprites[0].transform.position.x, clothesSprites[0].transform.position.y, depthSkin + -0.01f);
                    clothesSprites[1].transform.position = new Vector3(clothesSprites[1].transform.position.x, clothesSprites[1].transform.position.y, depthSkin + -0.03f);
                    clothesSprites[2].transform.position = new Vector3(clothesSprites[2].transform.position.x, clothesSprites[2].transform.position.y, depthSkin + -0.02f);
                }
                else
                {
                    // Any other depth text puts the accessory at the largest offset, past the
                    // outer layer.
                    clothesSprites[0].transform.position = new Vector3(clothesSprites[0].transform.position.x, clothesSprites[0].transform.position.y, depthSkin + -0.01f);
                    clothesSprites[1].transform.position = new Vector3(clothesSprites[1].transform.position.x, clothesSprites[1].transform.position.y, depthSkin + -0.02f);
                    clothesSprites[2].transform.position = new Vector3(clothesSprites[2].transform.position.x, clothesSprites[2].transform.position.y, depthSkin + -0.03f);
                }
            }
        }
    }


    /// <summary>
    /// Arguments come in as glasses, earring, hair accessory, but the slots are glasses 0, hair
    /// accessory 1, earring 2. Each slot is hidden when its sprite is null and is tinted only when
    /// shown.
    /// </summary>
    protected override void SetHeadWearAssets(Sprite glasses, Sprite earring, Sprite hairAccessory, Color glassesColor, Color earringColor, Color accessoryColor)
    {
        if (headWearSprites[0] != null)
        {
            if (glasses == null)
            {
                SceneToolbox.SetActive(headWearSprites[0].gameObject, false);
            }
            else
            {
                SceneToolbox.SetActive(headWearSprites[0].gameObject, true);
                headWearSprites[0].sprite = glasses;
                headWearSprites[0].color = glassesColor;
            }
        }

        if (headWearSprites[1] != null)
        {
            if (hairAccessory == null)
            {
                SceneToolbox.SetActive(headWearSprites[1].gameObject, false);
            }
            else
            {
                SceneToolbox.SetActive(headWearSprites[1].gameObject, true);
                headWearSprites[1].sprite = hairAccessory;
                headWearSprites[1].color = accessoryColor;
            }
        }

        if (headWearSprites[2] != null)
        {
            if (earring == null)
            {
                SceneToolbox.SetActive(headWearSprites[2].gameObject, false);
            }
            else
            {
                SceneToolbox.SetActive(headWearSprites[2].gameObject, true);
                headWearSprites[2].sprite = earring;
                headWearSprites[2].color = earringColor;
            }
        }
    }


    /// <summary>
    /// The mouth name is looked up in baseSpriteCollection. Callers pass the full name with any
    /// suffix, as MakeSkin does with defaultMouth plus "_01".
    /// </summary>
    public override void ChangeMouth(string spriteName)
    {
        ChangeSprite(skinSprites, 3, baseSpriteCollection, spriteName);
    }

    /// <summary>
    /// Eyebrows live in hair slot 2 and are also looked up in baseSpriteCollection.
    /// </summary>
    public override void ChangeEyebrows(string spriteName)
    {
        ChangeSprite(hairSprites, 2, baseSpriteCollection, spriteName);
    }

    /// <summary>
    /// Loads the eye shape and a mask named after it with "_mask" appended, both from
    /// eyesCollection. showPupils turns the mask and both pupils on or off together, and the eye
    /// shape slot is never hidden here.
    /// </summary>
    public override void ChangeEyes(string spriteName, bool showPupils)
    {
        ChangeSprite(eyesSprites, 0, eyesCollection, spriteName);
        ChangeSprite(eyesSprites, 1, eyesCollection, spriteName + "_mask");
        if (eyesSprites[1] != null)
        { SceneToolbox.SetActive(eyesSprites[1].gameObject, showPupils); }
        if (eyesSprites[2] != null)
        { SceneToolbox.SetActive(eyesSprites[2].gameObject, showPupils); }
        if (eyesSprites[3] != null)
        { SceneToolbox.SetActive(eyesSprites[3].gameObject, showPupils); }
    }


    /// <summary>
    /// Replaces the alpha of every non-null renderer in the main arrays and keeps their RGB. Makeup
    /// instead scales the stored eyeshadow and blusher colours, so their own translucency survives:
    /// a stored alpha of 0.5 with alpha 0.5 gives 0.25.
    /// </summary>
    public void SetAlpha(float alpha)
    {
        UpdateSpriteArrayAlpha(skinSprites, alpha);
        UpdateSpriteArrayAlpha(hairSprites, alpha);
        UpdateSpriteArrayAlpha(eyesSprites, alpha);
        UpdateSpriteArrayAlpha(facialHairSprites, alpha);
        UpdateSpriteArrayAlpha(clothesSprites, alpha);
        UpdateSpriteArrayAlpha(headWearSprites, alpha);
        if (makeupSprites[0] != null)
        {
            UpdateSpriteAlpha(makeupSprites[0], alpha, eyeshadowColor);
        }
        if (makeupSprites[1] != null)
        {
            UpdateSpriteAlpha(makeupSprites[1], alpha, blusherColor);
        }
    }


    /// <summary>
    /// Both overloads skip a null slot. An index past the array length throws.
    /// </summary>
    private void ChangeSprite(SpriteRenderer[] spritesArray, int index, SpriteCollection spriteCollection, string spriteName)
    {
        if (spritesArray[index] != null)
        {
            spritesArray[index].sprite = spriteCollection.GetSpriteByName(spriteName);
        }
    }

    private void ChangeSprite(SpriteRenderer[] spritesArray, int index, Sprite sprite)
    {
        if (spritesArray[index] != null)
        {
            spritesArray[index].sprite = sprite;
        }
    }

    /// <summary>
    /// Alpha is set, not multiplied, so repeated calls do not compound; calling with 0.3 twice
    /// still leaves 0.3.
    /// </summary>
    private void UpdateSpriteArrayAlpha(SpriteRenderer[] spriteArray, float alpha)
    {
        for (int i = 0; i < spriteArray.Length; i++)
        {
            if (spriteArray[i] != null)
            {
                spriteArray[i].color = new Color(spriteArray[i].color.r, spriteArray[i].color.g, spriteArray[i].color.b, alpha);
            }
        }
    }

    /// <summary>
    /// Starts from the given colour rather than the renderer's current one, so fading back to 1
    /// restores the stored makeup alpha.
    /// </summary>
    private void UpdateSpriteAlpha(SpriteRenderer sr, float alpha, Color originalColor)
    {
        sr.color = new Color(originalColor.r, originalColor.g, originalColor.b, originalColor.a * alpha);
    }

}
