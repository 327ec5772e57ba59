/*
 * Fills one row of an income breakdown for a single building: the rent and the building's sprite
 * always, plus two tips with their tenants' names and portraits when the income is a house income.
 */
using UnityEngine;
using TMPro;

public class UIIncomeEntry : MonoBehaviour
{
    [SerializeField] private UIImage houseImage;
    [SerializeField] private TextMeshProUGUI rentText;

    [SerializeField] private TextMeshProUGUI tip1Text;
    [SerializeField] private TextMeshProUGUI tip2Text;

    [SerializeField] private TextMeshProUGUI character1NameText;
    [SerializeField] private TextMeshProUGUI character2NameText;


    [SerializeField] private UnityEngine.UI.Image character1Visuals;
    [SerializeField] private UnityEngine.UI.Image character2Visuals;

    public GameObject tipObject;
    public GameObject character1Object;
    public GameObject character2Object;

    public void Populate(RentalIncome.BuildingIncome income)
    {
        // Concatenating with string.Empty converts the numeric rent to its text form.
        rentText.text = string.Empty + income.rent;

        houseImage.ChangeSprite(LocationHelper.GetSpriteNameForLocation(income.buildingKey));

        // Only HouseIncome carries tips and two tenant IDs; any other building income hides the
        // tip and character sections entirely.
        if (income is RentalIncome.HouseIncome)
        {
            RentalIncome.HouseIncome houseIncome = income as RentalIncome.HouseIncome;
            tip1Text.text = string.Empty + houseIncome.character1Tip;
            tip2Text.text = string.Empty + houseIncome.character2Tip;

            // Both tenant IDs must resolve to characters, because their first names and portrait
            // IDs are read without checks.
            Character character1 = GameWorld.GameState.GetCharacterByID(houseIncome.character1ID);
            Character character2 = GameWorld.GameState.GetCharacterByID(houseIncome.character2ID);

            character1NameText.text = character1.firstName;
            character2NameText.text = character2.firstName;

            character1Visuals.sprite = CharacterPictureMaker.GetCharacterUIPortrait(character1.GetCharacterID());
            character2Visuals.sprite = CharacterPictureMaker.GetCharacterUIPortrait(character2.GetCharacterID());

            SceneToolbox.SetActive(tipObject, true);
            SceneToolbox.SetActive(character1Object, true);
            SceneToolbox.SetActive(character2Object, true);
        }
        else
        {
            SceneToolbox.SetActive(tipObject, false);
            SceneToolbox.SetActive(character1Object, false);
            SceneToolbox.SetActive(character2Object, false);
        }
    }
}
