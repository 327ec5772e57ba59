/*
 * Builds a results picture around one or two characters. Each UICharacterVisuals is generated,
 * given an expression and parented at zero offset under the left, right or middle anchor. The
 * caption is written with placeholder names filled in, and an icon shows whether the message is
 * positive. The backdrop and sub-images are then chosen by a WeeklyResultsPictureConfigurator
 * found on a parent, which must exist.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Plain data carrier: two character ids, a positivity flag and the caption text.
/// </summary>
public class WeeklyResultsPictureData
{ public int characterId1; public int characterId2; public bool isPositive; public string text; }

public class UIWeeklyResultsPicture : MonoBehaviour 
{
    public UICharacterVisuals leftCharacterVisuals;
    public UICharacterVisuals rightCharacterVisuals;

    public Image imageBacking;
    public RectTransform leftPositionRT;
    public RectTransform rightPositionRT;
    public RectTransform middlePositionRT;
    public TextMeshProUGUI kittyText;
    public UIImage iconImage;
    public UIImage pictureBackground;
    public UIImage pictureSubImage1;
    public UIImage pictureSubImage2;
    public UIImage pictureSubImage3;

    public void Populate(Character leftCharacter, Character rightCharacter, string leftExpression, string rightExpression, string text, bool isPositive)
    {
        SceneToolbox.SetActive(leftCharacterVisuals.gameObject, true);
        SceneToolbox.SetActive(rightCharacterVisuals.gameObject, true);
        SetupCharacter(leftCharacterVisuals, leftCharacter, leftExpression);
        SetupCharacter(rightCharacterVisuals, rightCharacter, rightExpression);

        SceneToolbox.SetParent(leftCharacterVisuals.gameObject, leftPositionRT.gameObject, false);
        SceneToolbox.SetParent(rightCharacterVisuals.gameObject, rightPositionRT.gameObject, false);
        leftCharacterVisuals.transform.localPosition = Vector3.zero;
        rightCharacterVisuals.transform.localPosition = Vector3.zero;
        SetupMessage(ReplaceTextSymbols(text, leftCharacter, rightCharacter), isPositive);
        
        // The raw template text, not the name-filled caption, seeds the configurator, so the same
        // template picks the same layout whichever characters fill it. The left character drives
        // the colours.
        WeeklyResultsPictureConfigurator picConfigurator = GetComponentInParent<WeeklyResultsPictureConfigurator>();
        picConfigurator.SetupPictureWithRandomConfig(this, leftCharacter, text);
    }

    public void Populate(Character character, string expression, string text, bool isPositive)
    {
        SetupCharacter(leftCharacterVisuals, character, expression);
        // The one-character version reuses the left visuals and moves them to the middle anchor.
        // It does not change the right visuals' active state, which DisableSecondCharacter can
        // hide.
        SceneToolbox.SetParent(leftCharacterVisuals.gameObject, middlePositionRT.gameObject, false);
        leftCharacterVisuals.transform.localPosition = Vector3.zero;
        SetupMessage(ReplaceTextSymbols(text, character, null), isPositive);

        WeeklyResultsPictureConfigurator picConfigurator = GetComponentInParent<WeeklyResultsPictureConfigurator>();
        picConfigurator.SetupPictureWithRandomConfig(this, character, text);
    }

    private void SetupCharacter(UICharacterVisuals characterVisuals, Character character, string expression)
    {
        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        CharacterAnimator animator = characterVisuals.GetComponent<CharacterAnimator>();
        animator.ChangeExpression(expression);
    }

    private void SetupMessage(string text, bool isPositive)
    {
        kittyText.text = text;
        // The icon sprite name depends only on the positive flag.
        iconImage.ChangeSprite(isPositive ? "happy_2" : "angry_2");
    }

    private string ReplaceTextSymbols(string text, Character character1, Character character2)
    {
        // A null character leaves its placeholder untouched, so the single-character call keeps
        // any @character2 in the text.
        if (character1 != null)
            text = text.Replace("@character1", character1.firstName);
        if (character2 != null)
            text = text.Replace("@character2", character2.firstName);
        return text;
    }

    public void DisableSecondCharacter()
    {
        SceneToolbox.SetActive(rightCharacterVisuals.gameObject, false);
    }
}
