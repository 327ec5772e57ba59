/*
 * Holds button handlers that open one shared pop-up in a chosen mode. Each handler stores its own
 * fixed code in popUpIndex, then activates the popUp object. The codes run from 2 to 43, one per
 * handler with no repeats, so the value alone tells which handler ran. Codes 0 and 1 are not set
 * here. popUpIndex must be written before SetActive(true), because Unity runs OnEnable on the
 * pop-up's scripts during activation and those scripts then see the new code.
 */
using UnityEngine;

public partial class CharacterBuildTesting : MonoBehaviour
{
    /// <summary>
    /// If popUp is already active, SetActive(true) changes nothing and OnEnable does not run again.
    /// Only popUpIndex changes, so anything that reads the code only on enable keeps the previous
    /// mode.
    /// </summary>
    public void PopUpOuterType()
    {
        popUpIndex = 2;
        popUp.SetActive(true);
    }

    public void PopUpInnerType()
    {
        popUpIndex = 3;
        popUp.SetActive(true);
    }

    public void PopUpOccupation()
    {
        popUpIndex = 4;
        popUp.SetActive(true);
    }

    public void PopUpStarRating()
    {
        popUpIndex = 5;
        popUp.SetActive(true);
    }

    /// <summary>
    /// Birthday (6) and birth month (7) have separate codes; giving two handlers the same code
    /// would make their calls indistinguishable by popUpIndex.
    /// </summary>
    public void PopUpBirthday()
    {
        popUpIndex = 6;
        popUp.SetActive(true);
    }

    public void PopUpBirthMonth()
    {
        popUpIndex = 7;
        popUp.SetActive(true);
    }

    public void PopUpSkin()
    {
        popUpIndex = 8;
        popUp.SetActive(true);
    }

    public void PopUpFace()
    {
        popUpIndex = 9;
        popUp.SetActive(true);
    }

    public void PopUpNose()
    {
        popUpIndex = 10;
        popUp.SetActive(true);
    }

    public void PopUpMouth()
    {
        popUpIndex = 11;
        popUp.SetActive(true);
    }

    public void PopUpHair()
    {
        popUpIndex = 12;
        popUp.SetActive(true);
    }

    public void PopUpHairColour()
    {
        popUpIndex = 13;
        popUp.SetActive(true);
    }

    public void PopUpEyeStyle()
    {
        popUpIndex = 14;
        popUp.SetActive(true);
    }

    public void PopUpEyeColour()
    {
        popUpIndex = 15;
        popUp.SetActive(true);
    }

    public void PopUpFacialHair()
    {
        popUpIndex = 16;
        popUp.SetActive(true);
    }

    public void PopUpMakeUp()
    {
        popUpIndex = 17;
        popUp.SetActive(true);
    }

    public void PopUpEyebrows()
    {
        popUpIndex = 18;
        popUp.SetActive(true);
    }

    /// <summary>
    /// Each clothing and accessory item is followed by its colour handler with the next code, e.g.
    /// inner clothes 19 and its colour 20, headwear 23 and its colour 24.
    /// </summary>
    public void PopUpInnerClothes()
    {
        popUpIndex = 19;
        popUp.SetActive(true);
    }

    public void PopUpInnerClothesColour()
    {
        popUpIndex = 20;
        popUp.SetActive(true);
    }

    public void PopUpOuterClothes()
    {
        popUpIndex = 21;
        popUp.SetActive(true);
    }

    public void PopUpOuterClothesColour()
    {
        popUpIndex = 22;
        popUp.SetActive(true);
    }

    public void PopUpHeadwear()
    {
        popUpIndex = 23;
        popUp.SetActive(true);
    }

    public void PopUpHeadwearColour()
    {
        popUpIndex = 24;
        popUp.SetActive(true);
    }

    public void PopUpAccessory()
    {
        popUpIndex = 25;
        popUp.SetActive(true);
    }

    public void PopUpAccessoryColour()
    {
        popUpIndex = 26;
        popUp.SetActive(true);
    }

    public void PopUpGlasses()
    {
        popUpIndex = 27;
        popUp.SetActive(true);
    }

    public void PopUpGlassesColour()
    {
        popUpIndex = 28;
        popUp.SetActive(true);
    }

    public void PopUpEarrings()
    {
        popUpIndex = 29;
        popUp.SetActive(true);
    }

    public void PopUpEarringColour()
    {
        popUpIndex = 30;
        popUp.SetActive(true);
    }

    public void PopUpGoodHabit()
    {
        popUpIndex = 31;
        popUp.SetActive(true);
    }

    public void PopUpBadHabit()
    {
        popUpIndex = 32;
        popUp.SetActive(true);
    }

    /// <summary>
    /// The three hobby slots take 33, 34 and 35 in slot order; inserting a handler between existing
    /// ones means renumbering every later handler to keep the codes unique.
    /// </summary>
    public void PopUpHobby1()
    {
        popUpIndex = 33;
        popUp.SetActive(true);
    }

    public void PopUpHobby2()
    {
        popUpIndex = 34;
        popUp.SetActive(true);
    }
    
    public void PopUpHobby3()
    {
        popUpIndex = 35;
        popUp.SetActive(true);
    }

    public void PopUpActive()
    {
        popUpIndex = 36;
        popUp.SetActive(true);
    }
    
    public void PopUpControl()
    {
        popUpIndex = 37;
        popUp.SetActive(true);
    }
    public void PopUpIntrovert()
    {
        popUpIndex = 38;
        popUp.SetActive(true);
    }
    public void PopUpModern()
    {
        popUpIndex = 39;
        popUp.SetActive(true);
    }
    public void PopUpRomantic()
    {
        popUpIndex = 40;
        popUp.SetActive(true);
    }
    public void PopUpGuilty1()
    {
        popUpIndex = 41;
        popUp.SetActive(true);
    }
    public void PopUpGuilty2()
    {
        popUpIndex = 42;
        popUp.SetActive(true);
    }

    /// <summary>
    /// 43 is the highest code set here; a new handler needs a code not already used above, such as
    /// 44.
    /// </summary>
    public void PopUpGuilty3()
    {
        popUpIndex = 43;
        popUp.SetActive(true);
    }

    private static string saveFolder = "";
}
