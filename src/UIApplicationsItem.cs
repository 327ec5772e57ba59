using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIApplicationsItem : MonoBehaviour
{
    public TextMeshProUGUI name1Text;
    public TextMeshProUGUI name2Text;

    public UICharacterVisuals characterVisuals1;
    public UICharacterVisuals characterVisuals2;

    public Image gender1Image;
    public Image gender2Image;

    public Image[] stars1Array;

    public Image[] stars2Array;

    public RectTransform vip1RT;
    public RectTransform vip2RT;

    private CharacterCouple couple;

    public void Populate(CharacterCouple couple)
    {
        this.couple = couple;

        Character character1 = couple.character1;
        Character character2 = couple.character2;

        name1Text.text = character1.GetDisplayName();
        name2Text.text = character2.GetDisplayName();

        UpdateGenderImage(gender1Image, (Gender) character1.genderNumber);
        UpdateGenderImage(gender2Image, (Gender) character2.genderNumber);

        UpdateStars(stars1Array, vip1RT, character1.Occupation.successLevel);
        UpdateStars(stars2Array, vip2RT, character2.Occupation.successLevel);

        characterVisuals1.character = character1;
        characterVisuals1.GenerateCharacter();

        characterVisuals2.character = character2;
        characterVisuals2.GenerateCharacter();
    }

    public void OpenLetterPressed()
    {
        NewApplicationsScreen newApplicationScreen = GetComponentInParent<NewApplicationsScreen>();
        newApplicationScreen.OnCoupleButtonClicked(couple);
    }

    private void UpdateGenderImage(Image genderImage, Gender gender)
    {
        KittyvilleSceneRoot sceneRoot = GetComponentInParent<KittyvilleSceneRoot>();
        var itemSpriteCollection = sceneRoot.uiSpriteCollection;

        if(gender == Gender.Male)
        {
            genderImage.sprite = itemSpriteCollection.GetSpriteByName("male");
        }
        else
        {
            genderImage.sprite = itemSpriteCollection.GetSpriteByName("female");
        }
    }

    private void UpdateStars(Image[] starsArray, RectTransform vipRT, int successLevel)
    {
        KittyvilleSceneRoot sceneRoot = GetComponentInParent<KittyvilleSceneRoot>();
        var itemSpriteCollection = sceneRoot.uiSpriteCollection;

        for (int i = 0; i < 3; i++)
        {
            if (i + 1 <= successLevel)
            {
                starsArray[i].sprite = itemSpriteCollection.GetSpriteByName("star");
            }
            else
            {
                starsArray[i].sprite = itemSpriteCollection.GetSpriteByName("star_empty");
            }
        }

        SceneToolbox.SetActive(vipRT.gameObject, successLevel == 4);
    }
}
