/*
 * Builds a profile picture from one integer seed: seed % 10 picks a background colour row, seed %
 * 8 picks a pattern and seed / 100 picks a subject. For seed 1234 that gives colour option 4,
 * bg_dot and sun.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITimelineParentProfilePicture : MonoBehaviour {
    public UIImage backgroundImage;
    public UIImage subjectImage;

    public void Populate(CharacterRelation character)
    {
        
        SetBackgroundColor(character.timelineImageSeed);
        SetBackgroundImage(character.timelineImageSeed);
        SetSubjectImage(character.timelineImageSeed);
                
    }

    // Set BG col from OUTFIT spreadsheet
    void SetBackgroundColor(int seed)
    {
        // Remainders 0 to 9 select table rows 2 to 11, and the value in column 1 is parsed as a
        // colour.
        int colourNumber = seed % 10;
        SpreadsheetTable colouroptions = SpreadsheetDatabase.Instance.GetTable("colour_clothes_male");
        //Skip first 2 rows which are empty
        Color newCol = CharacterAppearance.StringToColor(colouroptions.arrayData[colourNumber + 2][1]);

        float h = 0, s = 0, v = 0;
        // Hue and saturation are kept and only brightness is raised: 0.5 becomes 0.8, while 0.9
        // stays.
        ToolBox.RGBToHSV(newCol.r, newCol.g, newCol.b, ref h, ref s, ref v);

        //Want light but not white
        if (v < 0.8f)
            v = 0.8f;

        backgroundImage.color = ToolBox.HSVToColor(h, s, v);
    }
	
    void SetBackgroundImage(int seed)
    {
        // Remainder 7 has no case, so the background sprite is left as it was.
        int imageNumber = seed % 8;
        switch(imageNumber)
        {
            case 0: backgroundImage.ChangeSprite("bg_burst"); break;
            case 1: backgroundImage.ChangeSprite("bg_cross"); break;
            case 2: backgroundImage.ChangeSprite("bg_dot"); break;
            case 3: backgroundImage.ChangeSprite("bg_hearths"); break;
            case 4: backgroundImage.ChangeSprite("bg_horizontal"); break;
            case 5: backgroundImage.ChangeSprite("bg_shine"); break;
            case 6: backgroundImage.ChangeSprite("bg_vertical"); break;
        }
    }

    void SetSubjectImage(int seed)
    {
        // Integer division: seeds 0 to 99 give ball and 1200 to 1299 give sun. Seeds of 1300 or
        // more match no case and leave the subject sprite unchanged.
        int imageNumber = seed / 100;
        switch (imageNumber)
        {
            case 0: subjectImage.ChangeSprite("ball"); break;
            case 1: subjectImage.ChangeSprite("bicycle"); break;
            case 2: subjectImage.ChangeSprite("car"); break;
            case 3: subjectImage.ChangeSprite("computer"); break;
            case 4: subjectImage.ChangeSprite("flower"); break;
            case 5: subjectImage.ChangeSprite("food"); break;
            case 6: subjectImage.ChangeSprite("gift"); break;
            case 7: subjectImage.ChangeSprite("glasses"); break;
            case 8: subjectImage.ChangeSprite("horse"); break;
            case 9: subjectImage.ChangeSprite("kitten"); break;
            case 10: subjectImage.ChangeSprite("peers"); break;
            case 11: subjectImage.ChangeSprite("puppy"); break;
            case 12: subjectImage.ChangeSprite("sun"); break;
        }
    }
}
