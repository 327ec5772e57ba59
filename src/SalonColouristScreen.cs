/*
 * Lets the player pick a new hair colour from a row of buttons and previews it on a deep copy of
 * the client, so the real character stays unchanged until the parent SalonScreenController applies
 * the choice. Populate gives the buttons every colour number except the current one, selects the
 * first button and previews it. Button presses come back through ChangeSelectedColour.
 * ConfirmSelection or Skip then hides the screen and hands a character and a price to the
 * controller.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UI for changing the appearance of the hair
/// </summary>
public class SalonColouristScreen : MonoBehaviour
{
    public SalonHairColourButton[] hairColourButtons;

    public TextMeshProUGUI coinCostText;

    public CharacterVisuals characterVisuals;
    public Button backButton;
    public Button skipButton;

    private Character client;
    private bool useMannequin;
    /// <summary>
    /// Price of the colour being previewed, overwritten by each UpdatePreview from the table's
    /// price column and passed on by ConfirmSelection.
    /// </summary>
    private int coinCost = 100;

    private SalonScreenButtonMode buttonMode = SalonScreenButtonMode.Back;

    public void Populate(Character client, bool useMannequin)
    {
        this.useMannequin = useMannequin;
        SceneToolbox.SetActive(gameObject, true);
        this.client = client;
        Gender playerGender = (Gender)client.genderNumber;
        // Colour numbers start at 1 and step over the client's current colour, so that colour
        // never gets a button; with current colour 2 and four buttons the numbers are 1, 3, 4, 5.
        int hairColourNumber = 1;
        for (int i = 0; i < hairColourButtons.Length; i++)
        {
            if (hairColourNumber == client.Appearance.colour_hair)
                hairColourNumber++;

            hairColourButtons[i].Populate(hairColourNumber++,playerGender);
            hairColourButtons[i].SetSelected(false);
        }

        // Assumes at least one button; the first starts selected and is the colour previewed
        // below.
        hairColourButtons[0].SetSelected(true);
        // The preview works on this copy, so UpdatePreview can change colour_hair without touching
        // the client.
        Character clone = Cloner.DeepCopy(client);
        characterVisuals.character = clone;
        int currentHairNumber = hairColourButtons[0].colourNumber;

        UpdatePreview(currentHairNumber);
        UpdateButtonMode(buttonMode);
        Top.Instance.ShowTutorialMessage("#tutSalonHairColor1");
    }

    public void ChangeSelectedColour(int newColourNumber, SalonHairColourButton selectedButton)
    {
        for (int i = 0; i < hairColourButtons.Length; i++)
        {
            hairColourButtons[i].SetSelected(false);
        }

        selectedButton.SetSelected(true);
        UpdatePreview(newColourNumber);
    }

    public void ConfirmSelection()
    {
        SceneToolbox.SetActive(gameObject, false);
        SalonScreenController ssc = GetComponentInParent<SalonScreenController>();
        ssc.ConfirmStyleChange(GetComponent<RectTransform>(), characterVisuals.character, coinCost, AppearanceStyle.Haircolour);
    }

    public void Skip()
    {
        SceneToolbox.SetActive(gameObject, false);
        SalonScreenController ssc = GetComponentInParent<SalonScreenController>();
        // Hands back the untouched client at zero cost, where ConfirmSelection passes the
        // recoloured copy and its price.
        ssc.ConfirmStyleChange(GetComponent<RectTransform>(), client, 0, AppearanceStyle.Haircolour);
    }

    public void UpdateButtonMode(SalonScreenButtonMode buttonMode)
    {
        this.buttonMode = buttonMode;

        switch (buttonMode)
        {
            case SalonScreenButtonMode.None: SceneToolbox.SetActive(backButton.gameObject, false); SceneToolbox.SetActive(skipButton.gameObject, false); break;
            case SalonScreenButtonMode.Back: SceneToolbox.SetActive(backButton.gameObject, true); SceneToolbox.SetActive(skipButton.gameObject, false); break;
            case SalonScreenButtonMode.Skip: SceneToolbox.SetActive(backButton.gameObject, false); SceneToolbox.SetActive(skipButton.gameObject, true); break;
        }
    }

    #region HELPER

    void UpdatePreview(int hairNumber)
    {
        // Writes into the copy assigned in Populate, then rebuilds the visuals from it.
        characterVisuals.character.Appearance.colour_hair = hairNumber;
        characterVisuals.GenerateCharacter();

        if (useMannequin)
            characterVisuals.MakeMannequin();

        CharacterAnimator ca = characterVisuals.GetComponent<CharacterAnimator>();
        ca.SnapPlayer();
        ca.SetPlayIdleAnimations(false);

        SpreadsheetTable colourTable = SpreadsheetDatabase.Instance.GetTable("colour_hair_male");
        // The row index is the colour number itself; int.Parse throws if the price cell is not an
        // integer.
        coinCost = int.Parse(colourTable.arrayData[hairNumber][colourTable.GetColumnIndexByName("price")]);
        coinCostText.text = coinCost.ToString();
    }

    #endregion
}
