/*
 * Shows a scrolling list of town buildings for the player to pick one. Populate must be called
 * first: it shows a message HUD, activates the panel, sets up and resets the item pool, and
 * scrolls to the top. The Add methods then place pooled rows under the scroll content. A row's
 * Selected call reaches SelectLocation, which, like CancelPressed, hides the message and the panel
 * before invoking the caller's callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILocationPicker : MonoBehaviour
{
    public delegate void LocationSelectedHandler(Building building);
    public LocationSelectedHandler LocationSelectedDelegate;

    public System.Action onCancelPressed;

    public ScrollRect scrollRect;
    public UILocationPickerItem prefab;
    public SpriteCollection buildingSpriteCollection;

    private KittyMessageUI kittyUI;
    private ItemPool<UILocationPickerItem> pickerItemPool = new ItemPool<UILocationPickerItem>();

    public void Populate()
    {
        kittyUI = KittyMessageUI.MakeHUD();
        kittyUI.horizontalLayout = false;
        kittyUI.position = KittyMessageScreenPosition.Explicit;
        // Fixed screen placement for the message, used because position is set to Explicit.
        kittyUI.explicitPosition = new Vector3(-254, -150, 0.0f);
        Top.Instance.Kitty.ShowTitle("#kittyUISelectLocation", kittyUI, TopKittyMessage.MessageType.UI, true);
        Top.Instance.Kitty.SetScale(0.8f);

        SceneToolbox.SetActive(gameObject, true);

        pickerItemPool.Setup(prefab);
        pickerItemPool.ResetPool();

        // 1 is the top of a vertical ScrollRect, so each opening starts at the first row.
        scrollRect.verticalNormalizedPosition = 1.0f;
    }

    public void AddLocation(string townKey)
    {
        // Only the first building with a matching town key is added; no match adds nothing.
        for (int i = 0; i < GameWorld.GameState.kittyvilleBuildings.size; i++)
        {
            if (ToolBox.StringCompare(townKey, GameWorld.GameState.kittyvilleBuildings[i].townKey))
            {
                AddBuilding(GameWorld.GameState.kittyvilleBuildings[i]);
                break;
            }
        }
    }

    public void AddBuilding(Building building)
    {
        UILocationPickerItem pickerItem = pickerItemPool.GetItemFromPool();

        SceneToolbox.SetParent(pickerItem.gameObject, scrollRect.content.gameObject, false);
        SceneToolbox.SetActive(pickerItem.gameObject, true);

        Sprite buildingSprite = null;
        string buildingName = string.Empty;

        string spriteNameForLocation = LocationHelper.GetSpriteNameForLocation(building.townKey);

        buildingSprite = buildingSpriteCollection.GetSpriteByName(spriteNameForLocation);

        // Get name 
        if (building.buildingType != BuildingType.House)
        {
            buildingName = GameText.GetString(building.spreadsheetKey);
        }
        else
        {
            buildingName = LocationHelper.homeString;
        }

        pickerItem.Populate(building, buildingSprite, buildingName);
    }

    public void AddAllPublicPlacesInTown(bool includeUtilities = false)
    {
        foreach (Building building in GameWorld.GameState.kittyvilleBuildings)
        {
            // Only places of interest count, minus the out-of-town entry; the salon and
            // recruitment centre are added only when includeUtilities is true.
            if (building.buildingType == BuildingType.PlaceOfInterest && !ToolBox.StringCompare(building.spreadsheetKey, LocationHelper.outOfTownLocationKey))
            {
                bool include = true;

                if (ToolBox.StringCompare(building.spreadsheetKey, LocationHelper.salon))
                {
                    include = includeUtilities;
                }

                if (ToolBox.StringCompare(building.spreadsheetKey, LocationHelper.recruitmentCenter))
                {
                    include = includeUtilities;
                }

                if (include)
                {
                    AddBuilding(building);
                }
            }
        }
    }

    public void SelectLocation(Building building)
    {
        Top.Instance.Kitty.Hide(false);

        SceneToolbox.SetActive(gameObject, false);

        // The null checks let either callback stay unset.
        if (LocationSelectedDelegate != null)
        {
            LocationSelectedDelegate(building);
        }
    }

    public void CancelPressed()
    {
        Top.Instance.Kitty.Hide(false);

        SceneToolbox.SetActive(gameObject, false);

        if (onCancelPressed != null)
        {
            onCancelPressed();
        }
    }
}
