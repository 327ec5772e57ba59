/*
 * Runs the layer drawn over the village map: pooled location indicators reused per building, a
 * location popup and a road popup, markers over empty houses, a move-in particle effect and a
 * clouds animation. Indicators are spawned through ObjectPool under locationIndicatorParent and
 * kept in one list. The add, bounce, hide and reorder methods all search that list by building.
 * HideAll hides both popups, returns every indicator and deactivates the clouds.
 */
using UnityEngine;

public class KittyvilleMapOverlay : MonoBehaviour
{
    public UILocationPopup uiLocationPopup;
    public UIRoadPopup uiRoadPopup;
    public UILocationIndicator uiLocationIndicatorPrefab;
    [SerializeField] Transform locationIndicatorParent;
    [SerializeField] Camera overlayCamera;

    [SerializeField] GameObject emptyHouseIndicatorContainer;
    [SerializeField] GameObject emptyHouseIndicatorPrefab;
    [SerializeField] GameObject moveInPFX;

    [SerializeField] Animation cloudsAnimation;

    /// <summary>
    /// Indicators spawned by AddLocationIndicator; HideIndicators and HideIndicator return them to
    /// the pool and drop them from here.
    /// </summary>
    BetterList<UILocationIndicator> uiLocationIndicators = new BetterList<UILocationIndicator>();

    public void HideAll()
    {
        SceneToolbox.SetActive(uiLocationIndicatorPrefab.gameObject, false);
        SceneToolbox.SetActive(cloudsAnimation.gameObject, false);

        HideLocationPopup();
        HideIndicators();
        HideRoadPopup();
    }

    public void StartCloudsTransition()
    {
        cloudsAnimation.transform.position = GameWorld.GameState.kittyvilleParameters.mapPosition;
        cloudsAnimation.Play();
        // Poses the clouds at 1% of the Clouds Open clip and stops there, so they show that frame
        // when activated below.
        cloudsAnimation["Clouds Open"].normalizedTime = 0.01f;
        cloudsAnimation.Sample();
        cloudsAnimation.Stop();
        SceneToolbox.SetActive(cloudsAnimation.gameObject, true);
    }

    public float DoCloudsTransition()
    {
        cloudsAnimation.Play();
        // Returns the clip length in seconds so the caller can wait for the clouds to open.
        return cloudsAnimation["Clouds Open"].length;
    }

    public void ShowRoadPopup(Vector3 spawnPosition, IntVector2 roadPosition)
    {
        // Showing one popup hides the other first.
        HideLocationPopup();

        uiRoadPopup.Populate(spawnPosition, roadPosition);
    }

    public void HideRoadPopup()
    {
        uiRoadPopup.Hide();
    }

    public void ShowLocationPopup(Vector3 spawnPosition, KittyvilleBuilding building)
    {
        HideRoadPopup();

        uiLocationPopup.Populate(spawnPosition, building);
    }

    public void HideLocationPopup()
    {
        uiLocationPopup.Hide();
    }

    public void ReorderLocationIndicators()
    {
        for(int i = 0; i < uiLocationIndicators.size; i++)
        {
            // Level 0 moves to the start of the parent's child list and level 2 to the end; other
            // levels stay between them in their current order.
            if(uiLocationIndicators[i].eventLevel == 0)
            {
                uiLocationIndicators[i].transform.SetAsFirstSibling();
            }
            else if(uiLocationIndicators[i].eventLevel == 2)
            {
                uiLocationIndicators[i].transform.SetAsLastSibling();
            }
        }
    }

    public void AddLocationIndicator(Vector3 spawnPosition, Building building)
    {
        UILocationIndicator uiLocationIndicator = null;
        // find the indicator, if it exists
        for(int i = 0; i < uiLocationIndicators.size; i++)
        {
            // Matches by building, so repeated calls for one building reuse and repopulate the
            // same indicator.
            if(uiLocationIndicators[i].building == building)
            {
                uiLocationIndicator = uiLocationIndicators[i];
                break;
            }            
        }

        if(uiLocationIndicator == null)
        {
            GameObject spawnedIndicator = ObjectPool.Instantiate(uiLocationIndicatorPrefab.gameObject, locationIndicatorParent);
            spawnedIndicator.transform.localScale = Vector3.one;
            uiLocationIndicator = spawnedIndicator.GetComponent<UILocationIndicator>();
            spawnedIndicator.GetComponent<ScaleWithCamera>().SetSceneCamera(overlayCamera);
            uiLocationIndicators.Add(uiLocationIndicator);
        }
        

        uiLocationIndicator.Populate(building, spawnPosition);
    }

    public void BounceLocationIndicator(Building building)
    {
        for(int i = 0; i < uiLocationIndicators.size; i++)
        {
            if(uiLocationIndicators[i].building == building)
            {
                // Unlike HideIndicator, this does not stop at the first match.
                uiLocationIndicators[i].PopInIndicator();
            }
        }
    }

    public void ShowMoveInEffect(Building building, Vector3 position)
    {
        BounceLocationIndicator(building);
        SceneToolbox.SetActive(moveInPFX, true);
        moveInPFX.transform.position = position;
        // Stop followed by Play restarts the effect even if it is still running.
        moveInPFX.GetComponent<ParticleSystem>().Stop();
        moveInPFX.GetComponent<ParticleSystem>().Play();
    }

    public void HideIndicators()
    {
        for(int i = 0; i < uiLocationIndicators.size; i++)
        {
            uiLocationIndicators[i].StopBuilderRefresh();
            ObjectPool.Destroy(uiLocationIndicators[i].gameObject);
        }

        // The list is cleared once after the loop, because removing entries inside it would shift
        // indices and skip some.
        uiLocationIndicators.Clear();
    }

    public void HideIndicator(Building building)
    {
        for(int i = 0; i < uiLocationIndicators.size; i++)
        {
            if(uiLocationIndicators[i].building == building)
            {
                uiLocationIndicators[i].StopBuilderRefresh();
                ObjectPool.Destroy(uiLocationIndicators[i].gameObject);
                // The break right after RemoveAt matters, since the removal shifts later entries
                // down by one.
                uiLocationIndicators.RemoveAt(i);
                break;
            }
        }
    }

    public bool AreIndicatorsShowing()
    {
        for(int i = 0; i < uiLocationIndicators.size; i++)
        {
            // Only activeSelf is checked, so an indicator under an inactive parent still counts as
            // showing.
            if(uiLocationIndicators[i].gameObject.activeSelf)
            {
                return true;
            }
        }

        return false;
    }

    public void ShowEmptyHouseIndicators()
    {
        // The as cast yields null if the scene root is not a KittyvilleSceneRoot.
        KittyvilleSceneRoot sceneRoot = Top.Instance.sceneRoot as KittyvilleSceneRoot;
        BetterList<Building> buildings = GameWorld.GameState.kittyvilleBuildings;
        for(int i = 0; i < buildings.size; i++)
        {
            Building building = buildings[i];
            // Houses without a couple get a marker at their scene building's uiTransform; markers
            // are not recorded, so a second call adds another set.
            if(building.couple == null && building.buildingType == BuildingType.House)
            {
                GameObject indi = ObjectPool.Instantiate(emptyHouseIndicatorPrefab, emptyHouseIndicatorContainer.transform);
                KittyvilleBuilding kittyvilleBuilding = sceneRoot.kittyvilleBuilder.FindKittyvilleBuildingForBuilding(building);
                indi.transform.position = kittyvilleBuilding.uiTransform.position;
            }
        }
    }

    public void HideEmptyHouseIndicators()
    {
        // Markers are cleared by resetting the pool for their prefab rather than through a list.
        ObjectPool.ResetPool(emptyHouseIndicatorPrefab);
        
    }
}
