/*
 * Draws a character on a Unity UI canvas from seven arrays of Image slots, one array per body
 * part. Each overridden asset hook puts sprites into fixed slots, hides slots whose sprite is
 * null, and tints the ones shown. It then calls UpdateImageArrayImageSize so each image takes its
 * sprite's native size and pivot. SetBlack instead turns every image black for a silhouette, and
 * the Change methods swap single expression sprites by name.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICharacterVisuals: CharacterVisualsBase {
	/// <summary>
	/// Slot order the methods rely on: skin 0 body, 1 face, 2 nose, 3 mouth; hair 0 short, 1 long,
	/// 2 eyebrows; eyes 0 eyes, 1 mask, 2 left pupil, 3 right pupil; makeup 0 eyeshadow, 1 blusher;
	/// clothes 0 inner, 1 outer, 2 accessory; headwear 0 glasses, 1 hair accessory, 2 earring.
	/// </summary>
	public Image[] skinImages;
	public Image[] hairImages;
	public Image[] eyesImages;
	public Image[] facialHairImages;
	public Image[] makeupImages;
	public Image[] clothesImages;
	public Image[] headWearImages;

    private bool naked;
	/// <summary>
	/// Sets every image in all seven arrays to black and clears its material; sprites and
	/// visibility stay as they are.
	/// </summary>
	public void SetBlack() {
		foreach (Image img in skinImages) {
			img.color = Color.black;
			img.material = null;
		}
        foreach (Image img in hairImages) {
			img.color = Color.black;
			img.material = null;
		}
		foreach (Image img in eyesImages) {
			img.color = Color.black;
			img.material = null;
		}
		foreach (Image img in facialHairImages) {
			img.color = Color.black;
			img.material = null;
		}
		foreach (Image img in makeupImages) {
			img.color = Color.black;
			img.material = null;
		}
		foreach (Image img in clothesImages) {
			img.color = Color.black;
			img.material = null;
		}
		foreach (Image img in headWearImages) {
			img.color = Color.black;
			img.material = null;
		}
	}

    protected override void SetHairAssets(Sprite hairShort, Sprite hairLong, Sprite facialHair, Color hairColor) {
        if (SetImageSprite(facialHairImages[0], facialHair)) {
			this.UpdateImageArrayImageSize(facialHairImages);
		}

        SetImageSprite(hairImages[0], hairShort);
        SetImageSprite(hairImages[1], hairLong);

        // The hair colour goes to every non-null slot, including hidden ones and the eyebrows in
        // slot 2.
        foreach (Image img in hairImages) {
			if (img != null) {
				img.color = hairColor;
			}
        }
		foreach (Image img in facialHairImages) {
			if (img != null) {
				img.color = hairColor;
			}
        }
		this.UpdateImageArrayImageSize(hairImages);
    }

	protected override void SetEyeAssets(Sprite eyes, Color eyeColor) {
		SetImageSprite(eyesImages[0], eyes);

        // Alien mode also picks the alien pupil sprites below. It holds when the test flag is set,
        // or when Top.Instance exists and has useAlienMode on.
        bool isAlien = testAlienMode || (Top.Instance != null && Top.Instance.useAlienMode);
        if (isAlien) {
            // Move eyes behind the head. 
            Transform tranParent = eyesImages[0].transform.parent;
            tranParent.SetSiblingIndex(3);
        }


		if (eyesImages[2] != null) {
			eyesImages[2].color = eyeColor;
            if (isAlien) {
                eyesImages[2].sprite = this.eyesCollection.GetSpriteByName("pupil_alien_left");
            }
            else {
                eyesImages[2].sprite = this.eyesCollection.GetSpriteByName("pupil_left");
            }
		}
		if (eyesImages[3] != null) {
			eyesImages[3].color = eyeColor;
            if (isAlien) {
                eyesImages[3].sprite = this.eyesCollection.GetSpriteByName("pupil_alien_right");
            }
            else {
                eyesImages[3].sprite = this.eyesCollection.GetSpriteByName("pupil_right");
            }
		}
		this.UpdateImageArrayImageSize(eyesImages);
	}

	protected override void SetSkinAssets(Sprite body, Sprite face, Sprite mouth, Sprite nose, Color color) {
		SetImageSprite(skinImages[0], body);
		SetImageSprite(skinImages[1], face);
		SetImageSprite(skinImages[2], nose);
		SetImageSprite(skinImages[3], mouth);

		foreach (Image img in skinImages) {
			if (img != null) {
				img.color = color;
			}
		}

        this.UpdateImageArrayImageSize(skinImages);
	}

	protected override void SetMakeupAssets(bool blusher, bool eyeshadow, Color blusherColor, Color eyeshadowColor, Color lipsColor) {
		if (makeupImages[0] != null) {
			SceneToolbox.SetActive(makeupImages[0].gameObject, eyeshadow);
			makeupImages[0].color = eyeshadowColor;
        }
		if (makeupImages[1] != null) {
			SceneToolbox.SetActive(makeupImages[1].gameObject, blusher);
			makeupImages[1].color = blusherColor;
        }

		// Lips share the mouth image, so this tint replaces the skin colour SetSkinAssets gave it.
		// If SetSkinAssets runs later, the mouth goes back to skin colour.
		if (skinImages[3] != null) {
			skinImages[3].color = lipsColor;
        }
    }

	protected override void DisableMakeup() {
		if (makeupImages[0] != null) {
            SceneToolbox.SetActive(makeupImages[0].gameObject, false);
        }
		if (makeupImages[1] != null) {
            SceneToolbox.SetActive(makeupImages[1].gameObject, false);
        }
	}


    protected override void SetClothesAssets(Sprite innerClothes, Sprite outerClothes, Sprite clothesAccessory, Color innerClothesColor, Color outerClothesColor, Color accessoryColor, string accessoryDepth) {
        // SetImageSprite returns false for a null sprite, so a hidden slot keeps its old colour.
        if (SetImageSprite(clothesImages[0], innerClothes)) {
			clothesImages[0].color = innerClothesColor;
        }
        if (SetImageSprite(clothesImages[1], outerClothes)) {
			clothesImages[1].color = outerClothesColor;
        }
        if (SetImageSprite(clothesImages[2], clothesAccessory)) {
			clothesImages[2].color = accessoryColor;
            // Later siblings draw on top. "skin" puts the accessory behind both clothes layers,
            // "inner" puts it between inner and outer, and any other value puts it above both. The
            // order only changes when an accessory sprite is shown.
            if (accessoryDepth == "skin") {
                clothesImages[2].transform.SetSiblingIndex(0);
                clothesImages[0].transform.SetSiblingIndex(1);
                clothesImages[1].transform.SetSiblingIndex(2);
            }
            else if (accessoryDepth == "inner") {
                clothesImages[0].transform.SetSiblingIndex(0);
                clothesImages[2].transform.SetSiblingIndex(1);
                clothesImages[1].transform.SetSiblingIndex(2);
            }
            else {
                clothesImages[0].transform.SetSiblingIndex(0);
                clothesImages[1].transform.SetSiblingIndex(1);
                clothesImages[2].transform.SetSiblingIndex(2);
            }
        }

        this.UpdateImageArrayImageSize(clothesImages);
    }
	protected override void SetHeadWearAssets(Sprite glasses, Sprite earring, Sprite hairAccessory, Color glassesColor, Color earringColor, Color accessoryColor) {
        if (SetImageSprite(headWearImages[0], glasses)) {
			headWearImages[0].color = glassesColor;
        }
        if (SetImageSprite(headWearImages[1], hairAccessory)) {
			headWearImages[1].color = accessoryColor;
        }
        if (SetImageSprite(headWearImages[2], earring)) {
			headWearImages[2].color = earringColor;
        }

        this.UpdateImageArrayImageSize(headWearImages);
    }

	public override void ChangeMouth(string spriteName) {
		if (skinImages[3] != null) {
            skinImages[3].sprite = baseSpriteCollection.GetSpriteByName(spriteName);
            skinImages[3].SetNativeSize();
        }
	}

	public override void ChangeEyebrows(string spriteName) {
		if (hairImages[2] != null) {
            hairImages[2].sprite = baseSpriteCollection.GetSpriteByName(spriteName);
            hairImages[2].SetNativeSize();
        }
	}

	/// <summary>
	/// The mask sprite name is spriteName plus "_mask". showPupils hides or shows the mask and both
	/// pupils together.
	/// </summary>
	public override void ChangeEyes(string spriteName, bool showPupils) {
		if (eyesImages[0] != null) {
			eyesImages[0].sprite = eyesCollection.GetSpriteByName(spriteName);
        }
		if (eyesImages[1] != null) {
            eyesImages[1].sprite = eyesCollection.GetSpriteByName(spriteName+"_mask");
            SceneToolbox.SetActive(eyesImages[1].gameObject, showPupils);
        }
        SceneToolbox.SetActive(eyesImages[2].gameObject, showPupils);
        SceneToolbox.SetActive(eyesImages[3].gameObject, showPupils);
        this.UpdateImageArrayImageSize(eyesImages);
    }

	// Private Stuff
	
	private bool SetImageSprite(Image image, Sprite sprite) {
		// A null image is skipped, and a null sprite hides the image but leaves its old sprite in
		// place. Returns true only when a sprite was shown, which callers use to decide whether to
		// tint.
		if (image != null) {
			if (sprite != null) {
				SceneToolbox.SetActive(image.gameObject, true);
				image.sprite = sprite;
				return true;
			} else {
				SceneToolbox.SetActive(image.gameObject, false);
			}
		}

		return false;
	}

	private void UpdateImageArrayImageSize(Image[] array) {
		// Update the locations of the graphics to match the updated sprites.
		for (int ii = 0; ii < array.Length; ++ii) {
			if (array[ii] != null) {
                array[ii].SetNativeSize();

                if (array[ii].sprite != null) {
                    Vector2 center = array[ii].sprite.pivot;
                    // Sprite pivot is in pixels, while the RectTransform pivot is a 0 to 1
                    // fraction. A pivot of (32, 16) in a 64 by 64 rect gives (0.5, 0.25), so the
                    // image is placed around the sprite's own pivot point.
                    Vector2 locatePivot = new Vector2((float)(center.x / array[ii].sprite.textureRect.width), (float)(array[ii].sprite.pivot.y / array[ii].sprite.textureRect.height));
                    array[ii].rectTransform.pivot = locatePivot;
                }

            }
        }
	}

}
