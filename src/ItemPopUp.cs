/*
 * Shows a purchasable utility item and routes its buy press to a purchase handler picked by the
 * displayed label. Populate caches the scene root, fills in the text and sprite, and swaps in the
 * town name in the description. BuyButtonPressed maps the label text to one of seven handlers.
 * Each handler calls TryToMakePurchase with a price key. On success, the build and map handlers
 * move the scene flow and hide the pop-up, while the others set a progression flag and go back
 * through the parent ShopScreen. sceneRoot is only set in Populate, so the flow handlers need
 * Populate to have run first.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine.UI;
using UnityEngine;

public class ItemPopUp : MonoBehaviour
{
    public UIImage itemImage;

    public UIImage filterImage;

    /// <summary>
    /// Assigned in Populate and used by the handlers that change the scene flow.
    /// </summary>
    private KittyvilleSceneRoot sceneRoot;

    public TextMeshProUGUI itemLabel;

    public TextMeshProUGUI itemDescription;

    public Button buyButton;

    public TextMeshProUGUI buyCostText;

    public void Populate(string name, string image, string description, int cost, bool canBuy, bool filter = false)
    {
        sceneRoot = (Top.Instance.sceneRoot as KittyvilleSceneRoot);
        Show();
        itemLabel.text = name;
        buyCostText.text = cost.ToString();
        buyButton.interactable = canBuy;
        itemImage.ChangeSprite(image);
        ((Graphic)itemImage).SetNativeSize();
        itemDescription.text = ReplaceSymbolsInDescription(description);
        // The filter overlay shows only when the caller passes filter as true.
        SceneToolbox.SetActive(((Component)filterImage).gameObject, filter);
    }

    public void Hide()
    {
        SceneToolbox.SetActive(base.gameObject, false);
    }

    public void Show()
    {
        SceneToolbox.SetActive(base.gameObject, true);
    }

    public void BuyButtonPressed()
    {
        // Dispatch uses the label text shown on screen, so a name that doesn't exactly match a key
        // below makes the button do nothing.
        string text = itemLabel.text;
        if (text != null)
        {
            Dictionary<string, int> buttonIndexByLabel = new Dictionary<string, int>(7)
            {
                { "Salon", 0 },
                { "Road", 1 },
                { "Recruitment Center", 2 },
                { "Expand Map Size", 3 },
                { "Gift Shop", 4 },
                { "Mood Filters", 5 },
                { "Job Filters", 6 }
            };
            int buttonIndex;
            if (buttonIndexByLabel.TryGetValue(text, out buttonIndex))
            {
                switch (buttonIndex)
                {
                    case 0:
                        BuildSalonButtonPressed();
                        break;
                    case 1:
                        BuildRoadPressed();
                        break;
                    case 2:
                        BuildRecruitmentCenterButtonPressed();
                        break;
                    case 3:
                        ExpandMapButtonPressed();
                        break;
                    case 4:
                        GiftShopButtonPressed();
                        break;
                    case 5:
                        MoodFiltersButtonPressed();
                        break;
                    case 6:
                        JobFiltersButtonPressed();
                        break;
                }
            }
        }
    }

    public void BuildRoadPressed()
    {
        // Road mode sets no specific building key; the build screen reads the static mode when the
        // flow reaches BuildLocation.
        if (Top.Instance.TryToMakePurchase(PriceHelper.GetPrice("#cost_build_road"), false))
        {
            BuildLocationScreen.mode = BuildLocationScreen.BuildMode.Road;
            sceneRoot.Flow(KittyvilleSceneFlow.BuildLocation);
            Hide();
        }
    }

    public void BuildSalonButtonPressed()
    {
        if (Top.Instance.TryToMakePurchase(PriceHelper.GetPrice(LocationHelper.salon + PriceHelper.COST_SUFFIX_STR), false))
        {
            // The key and mode are static fields on BuildLocationScreen and must be set before
            // Flow so that screen builds only this building.
            BuildLocationScreen.specificBuildingKey = LocationHelper.salon;
            BuildLocationScreen.mode = BuildLocationScreen.BuildMode.SpecificBuilding;
            sceneRoot.Flow(KittyvilleSceneFlow.BuildLocation);
            Hide();
        }
    }

    public void BuildRecruitmentCenterButtonPressed()
    {
        if (Top.Instance.TryToMakePurchase(PriceHelper.GetPrice(LocationHelper.recruitmentCenter + PriceHelper.COST_SUFFIX_STR), false))
        {
            BuildLocationScreen.specificBuildingKey = LocationHelper.recruitmentCenter;
            BuildLocationScreen.mode = BuildLocationScreen.BuildMode.SpecificBuilding;
            sceneRoot.Flow(KittyvilleSceneFlow.BuildLocation);
            Hide();
        }
    }

    public void ExpandMapButtonPressed()
    {
        Progression progression = GameWorld.GameState.player.progression;
        // The price key is the next map level: at currentMapLevel 2 it reads "#cost_map_level3".
        // The level goes up only after the purchase succeeds.
        if (Top.Instance.TryToMakePurchase(PriceHelper.GetPrice("#cost_map_level" + (progression.currentMapLevel + 1)), true))
        {
            progression.currentMapLevel++;
            sceneRoot.Flow(KittyvilleSceneFlow.ExpandMap);
            Hide();
        }
    }

    public void GiftShopButtonPressed()
    {
        Progression progression = GameWorld.GameState.player.progression;
        if (Top.Instance.TryToMakePurchase(PriceHelper.GetPrice("#cost_gift_shop"), true))
        {
            // The flag is set before going back, so the shop shown next can reflect the purchase.
            progression.hasGiftShop = true;
            GoBackAfterPurchase();
        }
    }

    public void MoodFiltersButtonPressed()
    {
        Progression progression = GameWorld.GameState.player.progression;
        if (Top.Instance.TryToMakePurchase(PriceHelper.GetPrice("#cost_mood_filters"), true))
        {
            progression.hasUnlockedMoodFilters = true;
            GoBackAfterPurchase();
        }
    }

    public void JobFiltersButtonPressed()
    {
        Progression progression = GameWorld.GameState.player.progression;
        if (Top.Instance.TryToMakePurchase(PriceHelper.GetPrice("#cost_job_filters"), true))
        {
            progression.hasUnlockedJobFilters = true;
            GoBackAfterPurchase();
        }
    }

    private void GoBackAfterPurchase()
    {
        // This needs a ShopScreen above this object. Its BackButtonPressed follows whatever back
        // behaviour is recorded there, which PopulateUtilityPopUp sets to return to the utilities
        // shop.
        ShopScreen componentInParent = GetComponentInParent<ShopScreen>();
        componentInParent.BackButtonPressed();
    }

    private string ReplaceSymbolsInDescription(string description)
    {
        // Only the @townName token is replaced.
        description = description.Replace("@townName", GameWorld.GameState.townName);
        return description;
    }
}
