/*
 * Shows the kitty's speech bubble: KittyMessage switches on the face and tail, sizes the bubble to
 * the speech and title text, asks KittyFace for an expression sprite and pops the bubble in with a
 * scale tween. KittyFace maps an expression string to a face type and cycles through numbered
 * sprite variants. It moves to the next variant only when the same type is asked for twice in a
 * row. The variant counters are static, so every KittyFace shares them. KittyMessageInfo and
 * KittyMessageUI are plain holders for the text and the placement settings of one message.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class KittyFace : MonoBehaviour {
    public UIImage faceImage;

    /// <summary>
    /// Type currently shown by this instance; each change is compared against it to decide whether
    /// to step to the next variant.
    /// </summary>
    private KittyFaceType kittyFaceType;

    /// <summary>
    /// Number of sprite variants per face type; each counter below wraps back to 1 after passing
    /// its count, e.g. positive goes 1 to 5 and then 1 again, while ridiculous always stays at 1.
    /// </summary>
    private static readonly int neutralFaceCount = 5;
    private static readonly int positiveFaceCount = 5;
    private static readonly int superPositiveFaceCount = 5;
    private static readonly int negativeFaceCount = 5;
    private static readonly int superNegativeFaceCount = 5;
    private static readonly int ridiculousFaceCount = 1;
    /// <summary>
    /// Current 1-based variant per type, static and so shared by all KittyFace instances; the next
    /// change of the same type carries on from where any instance left off.
    /// </summary>
    private static int kittyNeutralFaceNumber = 1;
    private static int kittyPositiveFaceNumber = 1;
    private static int kittySuperPositiveFaceNumber = 1;
    private static int kittyNegativeFaceNumber = 1;
    private static int kittySuperNegativeFaceNumber = 1;
    private static int kittyRidiculousFaceNumber = 1;

    /// <summary>
    /// Accepts each type name with or without the "01" suffix; anything else, null included, logs a
    /// warning and shows neutral. No string maps to NoKitty.
    /// </summary>
    public void ChangeFace(string face) {
        KittyFaceType faceType = KittyFaceType.Neutral;
        if (face == "neutral" || face == "neutral01") {
            faceType = KittyFaceType.Neutral;
        } else if (face == "positive" || face == "positive01") {
            faceType = KittyFaceType.Positive;
        } else if (face == "superpositive" || face == "superpositive01") {
            faceType = KittyFaceType.SuperPositive;
        } else if (face == "negative" || face == "negative01") {
            faceType = KittyFaceType.Negative;
        } else if (face == "supernegative" || face == "supernegative01") {
            faceType = KittyFaceType.SuperNegative;
        } else if (face == "ridiculous" || face == "ridiculous01") {
            faceType = KittyFaceType.Ridiculous;
        } else {
            Debug.LogWarning("wrong face type: " + face);
            faceType = KittyFaceType.Neutral;
        }

        ChangeFace(faceType);
    }

    /// <summary>
    /// updateIndex is true only when the type repeats. Showing positive after neutral displays the
    /// stored positive variant, and showing positive again steps it, e.g. from 1 to 2.
    /// </summary>
    private void ChangeFace(KittyFaceType faceType) {
        bool updateIndex = true;
        if (faceType != kittyFaceType) {
            updateIndex = false;
        }
        kittyFaceType = faceType;
        UpdateFaceSprite(updateIndex);
    }

    /// <summary>
    /// Steps the counter of the current type when asked, wrapping past its count to 1, then loads
    /// the sprite named from a prefix and the variant, e.g. super_positive_3. NoKitty instead shows
    /// the blank sprite at 0.8 scale.
    /// </summary>
    private void UpdateFaceSprite(bool updateIndex) {
        switch (kittyFaceType) {
        case KittyFaceType.Neutral:
                if (updateIndex) {
                    kittyNeutralFaceNumber++;
                    if (kittyNeutralFaceNumber > neutralFaceCount) {
                        kittyNeutralFaceNumber = 1;
                    }
                }
                SetFaceSprite("neutral", kittyNeutralFaceNumber);                    
                break;
            case KittyFaceType.Positive:
                if (updateIndex) {
                    kittyPositiveFaceNumber++;
                    if (kittyPositiveFaceNumber > positiveFaceCount) {
                        kittyPositiveFaceNumber = 1;
                    }
                }
                SetFaceSprite("positive", kittyPositiveFaceNumber);
                break;
            case KittyFaceType.SuperPositive:
                if (updateIndex) {
                    kittySuperPositiveFaceNumber++;
                    if (kittySuperPositiveFaceNumber > superPositiveFaceCount) {
                        kittySuperPositiveFaceNumber = 1;
                    }
                }
                SetFaceSprite("super_positive", kittySuperPositiveFaceNumber);
                break;
            case KittyFaceType.Negative:
                if (updateIndex) {
                    kittyNegativeFaceNumber++;
                    if (kittyNegativeFaceNumber > negativeFaceCount) {
                        kittyNegativeFaceNumber = 1;
                    }
                }
                SetFaceSprite("negative", kittyNegativeFaceNumber);
                break;
            case KittyFaceType.SuperNegative:
                if (updateIndex) {
                    kittySuperNegativeFaceNumber++;
                    if (kittySuperNegativeFaceNumber > superNegativeFaceCount) {
                        kittySuperNegativeFaceNumber = 1;
                    }
                }
                SetFaceSprite("super_negative", kittySuperNegativeFaceNumber);
                break;
            case KittyFaceType.Ridiculous:
                if (updateIndex) {
                    kittyRidiculousFaceNumber++;
                    if (kittyRidiculousFaceNumber > ridiculousFaceCount) {
                        kittyRidiculousFaceNumber = 1;
                    }
                }
                // Ridiculous faces use the "stupid" sprite prefix.
                SetFaceSprite("stupid", kittyRidiculousFaceNumber);
                break;
            case KittyFaceType.NoKitty:
                faceImage.ChangeSprite("blank");
                faceImage.SetNativeSize();
                faceImage.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
                break;
        }
    }

    /// <summary>
    /// The sprite name is the prefix, an underscore and the number; SetNativeSize then resizes the
    /// image to that sprite.
    /// </summary>
    private void SetFaceSprite(string name, int number) {
        faceImage.ChangeSprite(string.Format("{0}_{1}", name, number));
        faceImage.SetNativeSize();
    }
}

public class KittyMessage : MonoBehaviour {
	public KittyFace kittyFace;
    public LayoutElement maxTextWidthLayoutElement;
    public LayoutGroup paddingLayoutGroup;
    public RectTransform bubbleImageRT;
    public TextMeshProUGUI speechText;
    public TextMeshProUGUI titleText;
    public TextMeshProUGUI tapToContinueText;
    public RectTransform tailRT;


    /// <summary>
    /// Preferred width of the layout element as first seen, kept so that a later default call can
    /// undo widths set by earlier calls; 0 means not yet captured.
    /// </summary>
    private float defaultContainerWidth;

    /// <summary>
    /// Hides both texts; the bubble, face and tail keep their current state.
    /// </summary>
    public void ResetText() {
		SceneToolbox.SetActive(speechText.gameObject, false);
		SceneToolbox.SetActive(titleText.gameObject, false);
	}

	/// <summary>
	/// A textWidth of -1 makes the layout use the captured default width.
	/// </summary>
	public bool ShowSpeechAndTitle(string speech, string title, string expression) {
        return ShowSpeechAndTitle(speech, title, expression, -1);
    }

    /// <summary>
    /// Face and tail are switched on even when both strings are empty; in that case nothing else
    /// changes and false is returned. Otherwise the width cap is set, the texts are filled and the
    /// bubble animates in, and the method returns true.
    /// </summary>
    public bool ShowSpeechAndTitle(string speech, string title, string expression, float textWidth) {
        if (kittyFace != null) {
			SceneToolbox.SetActive(kittyFace.gameObject, true);
        }
        if (tailRT != null) {
            SceneToolbox.SetActive(tailRT.gameObject, true);
        }

        bool hasSpeech = !string.IsNullOrEmpty(speech);
        bool hasTitle = !string.IsNullOrEmpty(title);
        if (hasSpeech || hasTitle) {
            // Must run before preferredWidth is overwritten below, so that the first call records
            // the scene's own value.
            SetDefaultTextWidth();
            int horizontalPadding = paddingLayoutGroup.padding.left + paddingLayoutGroup.padding.right;

			if (kittyFace != null) {
				kittyFace.ChangeFace(expression);
			}

            // Any width of zero or less falls back to the default.
            if (textWidth > 0) {
                maxTextWidthLayoutElement.preferredWidth = textWidth;
            } else {
                maxTextWidthLayoutElement.preferredWidth = defaultContainerWidth;
            }

			if (hasSpeech) {
				SceneToolbox.SetActive(speechText.gameObject, true);
				speechText.text = speech;

                //Must enable the layout element if the speech is too long to fit otherwise the preferred width will keep on increasing
                maxTextWidthLayoutElement.enabled = (speechText.preferredWidth >= maxTextWidthLayoutElement.preferredWidth);
			}

			if (hasTitle) {
				SceneToolbox.SetActive(titleText.gameObject, true);
				titleText.SetText(title);

                // The title needs its own width plus the group's left and right padding. For
                // example, a 380 title with 20 + 20 padding asks for 420, which raises a 400 cap
                // to 420.
                float requestedWidth = titleText.preferredWidth + horizontalPadding;
                if (requestedWidth > maxTextWidthLayoutElement.preferredWidth) {
                    maxTextWidthLayoutElement.preferredWidth = requestedWidth;
                } else if (!hasSpeech) {
                    //the title fits and there is no speech, so let the bubble size to the title
                    maxTextWidthLayoutElement.enabled = false;
                }
            }

            // Cancelling first stops any tween still running from an earlier message, so the scale
            // restarts from zero.
            LeanTween.cancel(bubbleImageRT.gameObject);
            bubbleImageRT.localScale = SceneToolbox.UIVec3Zero();
            // Grows from zero to full size over 0.5 seconds after a 0.1 second delay, overshooting
            // slightly with easeOutBack; ignoring time scale keeps it running while the game's
            // time scale is zero.
            LTDescr anim = LeanTween.scale(bubbleImageRT.gameObject, SceneToolbox.UIVec3One(), 0.5f).setEase(LeanTweenType.easeOutBack);
            anim.setDelay(0.1f);
            anim.setIgnoreTimeScale(true);

            return true;
		}

        return false;
	}

    /// <summary>
    /// Toggles the text's parent object, so anything else under that parent shows or hides with it;
    /// the wording is refreshed only when showing.
    /// </summary>
    public void SetTapToContinueVisible(bool visible) {
        SceneToolbox.SetActive(tapToContinueText.transform.parent.gameObject, visible);
        if (visible) {
            if (Application.isMobilePlatform) {
                tapToContinueText.text = GameText.Hardcoded("Tap to continue");
            } else {
                tapToContinueText.text = GameText.Hardcoded("Click to continue");
            }
        }
    }

    /// <summary>
    /// Hides only the face and tail, and each one only when it is assigned; the bubble and texts
    /// stay as they are.
    /// </summary>
    public void HideKitty() {
        if (kittyFace != null) {
            SceneToolbox.SetActive(kittyFace.gameObject, false);
        }
        if (tailRT != null) {
            SceneToolbox.SetActive(tailRT.gameObject, false);
        }
    }

    /// <summary>
    /// Captures the value once; if the scene value is itself 0, it is read again on each call.
    /// </summary>
    private void SetDefaultTextWidth() {
        if (defaultContainerWidth == 0) {
            defaultContainerWidth = maxTextWidthLayoutElement.preferredWidth;
        }
    }
}

/// <summary>
/// Text and expression of one message; Reset clears every field to null so the instance can be
/// reused.
/// </summary>
public class KittyMessageInfo {
    public string fullHash;
    public string expression;
    public string messageText;
    public string titleText;

    public void Reset() {
        fullHash = null;
        expression = null;
        messageText = null;
        titleText = null;
    }
}

/// <summary>
/// Placement and behaviour settings for one message; fields the factories do not set keep C#
/// defaults, such as a zero explicitPosition and hideKitty false.
/// </summary>
public class KittyMessageUI {
    public KittyMessageScreenPosition position;
    public Vector2 explicitPosition;
    public bool tapToContinue;
    public bool hideKitty;
    public float textWidth;
    public bool horizontalLayout = true;

    /// <summary>
    /// A tap-to-continue message at the top centre, using TopKittyMessage's default width.
    /// </summary>
    public static KittyMessageUI MakeDefault() {
        KittyMessageUI ui = new KittyMessageUI();
        ui.position = KittyMessageScreenPosition.TopCenter;
        ui.tapToContinue = true;
        ui.textWidth = TopKittyMessage.DefaultTextWidth;
        return ui;
    }

    /// <summary>
    /// Same width as the default message, but placed at the middle centre with no tap prompt.
    /// </summary>
    public static KittyMessageUI MakeHUD() {
        KittyMessageUI ui = new KittyMessageUI();
        ui.position = KittyMessageScreenPosition.MiddleCenter;
        ui.tapToContinue = false;
        ui.textWidth = TopKittyMessage.DefaultTextWidth;

        return ui;
    }
}
