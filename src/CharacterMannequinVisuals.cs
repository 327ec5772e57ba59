/*
 * Paints a simple mannequin for the assigned character. genderNumber chooses the body and mouth
 * sprites; body, head and eyes are tinted with the skin colour read from asset table 2; the mouth
 * is tinted from the make-up table for genderNumber 1, or grey otherwise. character is not
 * serialized, so it must be assigned before GenerateMannequin runs.
 */
using UnityEngine;

public class CharacterMannequinVisuals : MonoBehaviour
{
    public SpriteCollection mannequinSpriteCollection;
    public SpriteRenderer bodySprite;
    public SpriteRenderer headSprite;
    public SpriteRenderer eyesSprite;
    public SpriteRenderer mouthSprite;

    [System.NonSerialized] public Character character;

    public void GenerateMannequin()
    {
        CharacterAppearance appearance = character.Appearance;
        if (character.genderNumber == 0)
        {
            bodySprite.sprite = mannequinSpriteCollection.GetSpriteByName("mannequin_male");
            mouthSprite.sprite = mannequinSpriteCollection.GetSpriteByName("mannequin_mouth_male");
        }
        else
        {
            bodySprite.sprite = mannequinSpriteCollection.GetSpriteByName("mannequin_female");
            mouthSprite.sprite = mannequinSpriteCollection.GetSpriteByName("mannequin_mouth_female");
        }

        int colorSkinIndex = appearance.colour_skin;
        SpreadsheetTable table = CharacterAppearance.GetSpreadsheetTableForCharacterAssets(2, character);
        // The skin row's second column holds "R/G/B" text, and "/"[0] is the char '/'. For
        // example, "200/150/120" gives those three channel values, and a malformed cell makes
        // int.Parse throw.
        string[] rgbAlpha = table.arrayData[colorSkinIndex][1].Split("/"[0]);

        Color skinColor = ToolBox.MakeColorRGB(int.Parse(rgbAlpha[0]), int.Parse(rgbAlpha[1]), int.Parse(rgbAlpha[2]));

        bodySprite.color = skinColor;
        headSprite.color = skinColor;
        eyesSprite.color = skinColor;

        if (character.genderNumber == 1)
        {
            SpreadsheetTable makeUpTable = CharacterAppearance.GetSpreadsheetTableForCharacterAssets(11, character);
            string mouthRGBALabel = makeUpTable.arrayData[appearance.make_up][4];
            Color mouthColor = Color.white;
            // The literal text null in the make-up column makes the mouth take the skin colour.
            // Any other value must hold four R/G/B/A numbers.
            if(mouthRGBALabel == "null")
            {
                mouthColor = skinColor;
            }
            else
            {
                string[] rgbaValues = mouthRGBALabel.Split("/"[0]);
                mouthColor = ToolBox.MakeColorRGBA(int.Parse(rgbaValues[0]), int.Parse(rgbaValues[1]), int.Parse(rgbaValues[2]), int.Parse(rgbaValues[3]));
            }

            mouthSprite.color = mouthColor;
        }
        else
        {
            mouthSprite.color = Color.gray;
        }
    }
}
