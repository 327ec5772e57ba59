/*
 * Fills a profile panel from one Character. It builds a birthday line from localized month and
 * horoscope strings. It sets sprite icons for the star sign, the outer type, five personality
 * traits and the liked gender. It tints two swatches with the character's preferred eye and hair
 * colours. Populate is the only public entry: it drives the three private fill helpers, then
 * handles gender and colours itself. Each icon is reset to its new sprite's native size after the
 * swap.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIOnlineFriendBio : MonoBehaviour
{
    public UIImage horoscopeImage;
    public TMPro.TextMeshProUGUI birthdayText;
    public UIImage activeRelaxedImage;
    public UIImage controlCarefreeImage;
    public UIImage introExtraImage;
    public UIImage oldNewImage;
    public UIImage romSpicyImage;
    public UIImage typeImage;
    public UIImage sexualityImage;
    public Image eyePreferenceImage;
    public Image hairPreferenceImage;

    public void Populate(Character character)
    {
        // fill in words
        birthdayText.text = GameText.GetString("#months" + character.birthdayMonth) + " " + character.birthdayDay + " - " + GameText.GetString("#horoscope" + character.horoscopeNumber);

        FillHoroscope(character);
        SetStereotypeImage(character);
        FillPersonality(character);

        // sexuality
        LikesGender gender = character.GetLikesGender();
        // Men and Women each get their own sprite; every other LikesGender value falls through to
        // the shared both-gender sprite.
        if (gender == LikesGender.Men)
        {
            sexualityImage.ChangeSprite("male");
        }
        else if (gender == LikesGender.Women)
        {
            sexualityImage.ChangeSprite("female");
        }
        else
        {
            sexualityImage.ChangeSprite("both_gender");
        }
        sexualityImage.SetNativeSize();

        // preferences
        SpreadsheetTable eyeDataFile = CharacterAppearance.GetSpreadsheetTableForCharacterAssets(0, character);
        // Column 1 of the row at the preference index holds a colour as slash-separated 0–255
        // components; "/"[0] is the '/' char. For example "255/128/0" parses to 255, 128 and 0 and
        // becomes Color(1, 0.502, 0).
        string[] stringColour = eyeDataFile.arrayData[character.Personality.eyeColourPreference][1].Split("/"[0]);
        float r = ToolBox.ParseFloat(stringColour[0]) / 255f;
        float g = ToolBox.ParseFloat(stringColour[1]) / 255f;
        float b = ToolBox.ParseFloat(stringColour[2]) / 255f;
        eyePreferenceImage.color = new Color(r, g, b);
        SceneToolbox.SetActive(eyePreferenceImage.gameObject, true);

        // The hair swatch repeats the same parse on the table fetched with 8 instead of 0, reusing
        // the colour variables.
        SpreadsheetTable hairDataFile = CharacterAppearance.GetSpreadsheetTableForCharacterAssets(8, character);
        stringColour = hairDataFile.arrayData[character.Personality.hairColourPreference][1].Split("/"[0]);
        r = ToolBox.ParseFloat(stringColour[0]) / 255f;
        g = ToolBox.ParseFloat(stringColour[1]) / 255f;
        b = ToolBox.ParseFloat(stringColour[2]) / 255f;
        hairPreferenceImage.color = new Color(r, g, b);
        SceneToolbox.SetActive(hairPreferenceImage.gameObject, true);
    }

    /// <summary>
    /// Maps horoscopeNumber 0–11 to the sign sprite of the same order, 0 to Aries through 11 to
    /// Pisces. Any other value only logs a warning, keeps the previous sprite and still resizes it.
    /// </summary>
    void FillHoroscope(Character character)
    {
        switch (character.horoscopeNumber)
        {
            case 0: horoscopeImage.ChangeSprite("Aries"); break;
            case 1: horoscopeImage.ChangeSprite("Taurus"); break;
            case 2: horoscopeImage.ChangeSprite("Gemini"); break;
            case 3: horoscopeImage.ChangeSprite("Cancer"); break;
            case 4: horoscopeImage.ChangeSprite("Leo"); break;
            case 5: horoscopeImage.ChangeSprite("Virgo"); break;
            case 6: horoscopeImage.ChangeSprite("Libra"); break;
            case 7: horoscopeImage.ChangeSprite("Scorpio"); break;
            case 8: horoscopeImage.ChangeSprite("Sagittarius"); break;
            case 9: horoscopeImage.ChangeSprite("Capricorn"); break;
            case 10: horoscopeImage.ChangeSprite("Aquarius"); break;
            case 11: horoscopeImage.ChangeSprite("Pisces"); break;
            default: Debug.LogWarning("error with horoscope number"); break;
        }
        horoscopeImage.SetNativeSize();
    }

    /// <summary>
    /// Each of the five Personality flags picks one of two opposite sprites, true giving the
    /// first-named one; for example pActive true shows "active" and false shows "relaxed". Resizing
    /// follows all five swaps.
    /// </summary>
    void FillPersonality(Character character)
    {
        if (character.Personality.pActive) activeRelaxedImage.ChangeSprite("active");
        else activeRelaxedImage.ChangeSprite("relaxed");

        if (character.Personality.pControl) controlCarefreeImage.ChangeSprite("control");
        else controlCarefreeImage.ChangeSprite("free");

        if (character.Personality.pIntro) introExtraImage.ChangeSprite("introvert");
        else introExtraImage.ChangeSprite("extrovert");

        if (character.Personality.pOld) oldNewImage.ChangeSprite("oldschool");
        else oldNewImage.ChangeSprite("experimental");

        if (character.Personality.pRom) romSpicyImage.ChangeSprite("romantic");
        else romSpicyImage.ChangeSprite("spicy");

        activeRelaxedImage.SetNativeSize();
        controlCarefreeImage.SetNativeSize();
        introExtraImage.SetNativeSize();
        oldNewImage.SetNativeSize();
        romSpicyImage.SetNativeSize();
    }

    /// <summary>
    /// outerTypeNumber 0–9 selects one of ten type icons. With no default case, any other value
    /// keeps whatever sprite the image had before the native-size reset.
    /// </summary>
    void SetStereotypeImage(Character character)
    {
        switch (character.outerTypeNumber)
        {
            case 0: typeImage.ChangeSprite("edgy_icon"); break;
            case 1: typeImage.ChangeSprite("vintage_icon"); break;
            case 2: typeImage.ChangeSprite("hippy_icon"); break;
            case 3: typeImage.ChangeSprite("chic_icon"); break;
            case 4: typeImage.ChangeSprite("arty_icon"); break;
            case 5: typeImage.ChangeSprite("practical_icon"); break;
            case 6: typeImage.ChangeSprite("sporty_icon"); break;
            case 7: typeImage.ChangeSprite("glam_icon"); break;
            case 8: typeImage.ChangeSprite("geeky_icon"); break;
            case 9: typeImage.ChangeSprite("hipster_icon"); break;
        }
        typeImage.SetNativeSize();
    }
}
