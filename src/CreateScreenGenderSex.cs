/*
 * Lets the player pick which gender their character is attracted to, plus a preferred eye colour
 * and hair colour, each stepped with up/down buttons. Populate reads the sizes of the colour
 * tables and converts the flow's playerSexuality into a likes index. Each step method moves likes
 * or a colour index with wraparound, and every one of them ends in FillSprites. FillSprites
 * redraws the icon, labels and swatches, then writes the choice back into the public sexuality
 * field. Populate must run before the colour steps, because it sets the wrap limits they use.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DarkTonic.MasterAudio;
using DG.Tweening;


public class CreateScreenGenderSex : MonoBehaviour {

    public CreateCharacterFlow createFlow;

    public UIImage likesSprite;
    public TextMeshProUGUI likesLabel;

    public UIImage hairColourSprite;
    public UIImage eyeColourSprite;

    public TextMeshProUGUI eyeColourLabel;
    public TextMeshProUGUI hairColourLabel;

    /// <summary>
    /// Colour indices start at 1, so row 0 of each colour table is never selected. Populate does
    /// not reset them, so coming back to this screen keeps the earlier pick.
    /// </summary>
    public int likeEyeColour = 1;
    public int likeHairColour = 1;

    /// <summary>
    /// FillSprites draws 0 as liking men, 1 as liking women and 2 as liking both. It is absolute,
    /// not relative to the player's gender.
    /// </summary>
    private int likes;

    /// <summary>
    /// Copied from the flow in Populate and rewritten by every FillSprites call, so it always
    /// matches the likes index currently shown.
    /// </summary>
    public int sexuality;

    int totalEyeColours;
    int totalHairColours;

    public void Populate ()
	{
		SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("colour_eyes");
        // Length-1 is the largest usable index. With 6 rows, the picks run from 1 to 5.
        totalEyeColours = table.arrayData.Length-1;
		table = SpreadsheetDatabase.Instance.GetTable("colour_hair_female");
		// The female hair table is used whatever the player's gender, and FillSprites reads this
		// same table for the swatch.
		totalHairColours = table.arrayData.Length-1;

		SceneToolbox.SetActive(createFlow.backButton.gameObject, true);
        SceneToolbox.SetActive(createFlow.nextButton.gameObject, true);

        sexuality = createFlow.playerSexuality;

        // For gender 0, sexuality 0 becomes likes 1 (women) and sexuality 1 becomes likes 0 (men).
        // For any other gender the two values match. Any sexuality other than 0 or 1 maps to 2.
        if(createFlow.playerGender == 0)
        {
            if(sexuality == 0)
            {
                likes = 1;
            }
            else if(sexuality == 1)
            {
                likes = 0;
            }
            else
            {
                likes = 2;
            }
        }
        else
        {
            if(sexuality == 0)
            {
                likes = 0;
            }
            else if(sexuality == 1)
            {
                likes = 1;
            }
            else
            {
                likes = 2;
            }
        }

        FillSprites();
       
    }

    public void LikesUp()
    {
        likes++;
        // Wraps 2 back to 0, so the three options cycle in a loop; LikesDown cycles the other way.
        if(likes > 2)
        {
            likes = 0;
        }
        FillSprites();
    }

    public void LikesDown()
    {
        likes--;
        if(likes < 0)
        {
            likes = 2;
        }
        FillSprites();
    }

    public void EyeColourUp()
    {
        likeEyeColour++;
        // Passing the last row wraps back to 1, skipping row 0. The Down methods wrap from 1 to
        // the last row instead.
        if(likeEyeColour > totalEyeColours)
        {
            likeEyeColour = 1;
        }
        FillSprites();
    }

    public void EyeColourDown()
    {
        likeEyeColour--;
        if(likeEyeColour < 1)
        {
            likeEyeColour = totalEyeColours;
        }
        FillSprites();
    }

    public void HairColourUp()
    {
        likeHairColour++;
        if(likeHairColour > totalHairColours)
        {
            likeHairColour = 1;
        }
        FillSprites();
    }

    public void HairColourDown()
    {
        likeHairColour--;
        if(likeHairColour < 1)
        {
            likeHairColour = totalHairColours;
        }
        FillSprites();
    }

    void FillSprites()
    {
        if(likes == 0)
        {
            likesSprite.ChangeSprite("male");
            likesLabel.text = GameText.GetString("#likesMen");
        }
        else if(likes == 1)
        {
            likesSprite.ChangeSprite("female");
            likesLabel.text = GameText.GetString("#likesWomen");
        }
        else
        {
            likesSprite.ChangeSprite("both_gender");
            likesLabel.text = GameText.GetString("#likesBoth");
        }

        // This is the inverse of the mapping in Populate, so calling Populate and then FillSprites
        // leaves sexuality unchanged. For example, gender 0 with likes 0 (men) stores sexuality 1.
        if (createFlow.playerGender == 0)
        {
            if (likes == 0)
            {
                sexuality = 1;
            }
            else if (likes == 1)
            {
                sexuality = 0;
            }
            else
            {
                sexuality = 2;
            }
        }
        else
        {
            if (likes == 0)
            {
                sexuality = 0;
            }
            else if (likes == 1)
            {
                sexuality = 1;
            }
            else
            {
                sexuality = 2;
            }
        }
    
		// UPDATE EYE COLOUR
		eyeColourLabel.text = GameText.GetString("#bioPopUpEye").Replace ("@eyeColour", GameText.GetString("#eyeColour" + likeEyeColour));
		// Column 1 of the row holds the colour as slash-separated 0-255 parts, which are scaled to
		// 0-1. For example, "255/128/0" becomes (1, 0.502, 0). The row needs at least three parts.
		SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("colour_eyes");
		string[] eyeRgb = table.arrayData[likeEyeColour][1].Split("/"[0]);
		float eyeRed = ToolBox.ParseFloat(eyeRgb[0]) / 255f;
		float eyeGreen = ToolBox.ParseFloat(eyeRgb[1]) / 255f;
		float eyeBlue = ToolBox.ParseFloat(eyeRgb[2]) / 255f;
		eyeColourSprite.color = new Color(eyeRed, eyeGreen, eyeBlue);
		
		// UPDATE HAIR
		hairColourLabel.text = GameText.GetString("#bioPopUpHair").Replace ("@hairColour", GameText.GetString("#hairColour" + likeHairColour));
		// Parsed the same way as the eye swatch, using the same hair table whose size Populate
		// measured.
		table = SpreadsheetDatabase.Instance.GetTable("colour_hair_female");
		string[] hairRgb = table.arrayData[likeHairColour][1].Split("/"[0]);
		float hairRed = ToolBox.ParseFloat(hairRgb[0]) / 255f;
		float hairGreen = ToolBox.ParseFloat(hairRgb[1]) / 255f;
		float hairBlue = ToolBox.ParseFloat(hairRgb[2]) / 255f;
		hairColourSprite.color = new Color(hairRed, hairGreen, hairBlue);
    }

}
