using System.Collections;
using System.Collections.Generic;
using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif
using UnityEngine.SceneManagement;

// Controls loading of house scene data and visuals.
public class HomeSceneController : MonoBehaviour
{
	public GameObject			houseBackgroundParentGO;
	public SpriteCollection		tableSpriteCollection;		// All sprite for objects on table.
	public SceneClock			wallClock;
	public SpriteRenderer		wallClockBigHandSprite;
	public SpriteRenderer		wallClockLittleHandSprite;

	public float				assetScaleMedium						= 1.0f;		// Scale multiplier applied to objects when in medium sized house.
	public float				assetScaleLarge							= 1.0f;		// Scale multiplier applied to objects when in large sized house.
	public float				assetScaleMansion						= 1.0f;		// Scale multiplier applied to objects when in mansion sized house.

	public HomeSceneSize		testingSize;
	public StereoType			testingType1;
	public StereoType			testingType2;

	public bool					FinishedLoading							{ get { return finishedLoading; } }

	private Building			houseBuilding;												// Current house we're loading assets for.
	private HouseInterior		houseInterior;												// Current interior we're loading assets for.
	private HomeSceneSize		currentSize;
	private BetterList<GameObject>	instantiatedObjectList				= new BetterList<GameObject>();	// Stuff we create so we can destroy them cleanly when needed.
	private bool				finishedLoading;											// If false, haven't finished loading this scene.

	// Called when script instance is being loaded.
	private void Awake()
	{
		// This is so when running in game view, as only one scene don't need to go through all the scene management loading stuff, instead load the testing house setup.
		if(SceneManager.sceneCount == 1)
		{
			SpreadsheetDatabase.Instance.Initialise();
			currentSize = HomeSceneSize.Small;
			houseInterior = HouseInteriorCreator.CreateInterior(string.Empty, testingType1, testingType2);
			LoadHouseBackground(testingSize);
		}
	}

	// Load house scene.
	public void LoadHouse()
	{
		houseBuilding = GameWorld.GameState.currentBuilding;
		houseInterior = (houseBuilding == null) ? null : GameWorld.GameState.GetHouseInterior(houseBuilding.townKey);

		// For debugging it's handy to be able to hit play from any scene with a home scene controller, otherwise you'd need to go into the game manager every time to create an interior cus it doesn't exist.
		if(houseInterior == null)
		{
			houseInterior = HouseInteriorCreator.CreateInterior(string.Empty, (StereoType) GameWorld.GameState.client.outerTypeNumber, (StereoType) GameWorld.GameState.otherCharacter.outerTypeNumber);
		}

		int locationAffluence = (houseBuilding == null) ? 1 : LocationHelper.GetLocationAffluenceLevel(houseBuilding.townKey);
		currentSize = (HomeSceneSize) (locationAffluence - 1);
		LoadHouseBackground(currentSize);
	}

	// Change scale of house scene assets.
	public void ChangeAssetSize(HomeSceneSize size)
	{
		float scaleToApply = 1.0f;
		switch(size)
		{
			case HomeSceneSize.Medium:
			{
				scaleToApply = assetScaleMedium;
			}
			break;

			case HomeSceneSize.Large:
			{
				scaleToApply = assetScaleLarge;
			}
			break;

			case HomeSceneSize.Mansion:
			{
				scaleToApply = assetScaleMansion;
			}
			break;
		}

		// Change asset sizes.
		HomeSceneAsset[] assets = GetComponentsInChildren<HomeSceneAsset>(true);
		for(int i = 0; i < assets.Length; i++)
		{
			if(!assets[i].dontResize)
			{
				assets[i].transform.localScale = new Vector3(scaleToApply, scaleToApply, scaleToApply);
			}
		}
	}

	// Load a house with a particular scene.
	public void LoadHouseBackground(HomeSceneSize houseSize)
	{
		finishedLoading = false;
		currentSize = houseSize;

		// Work out name of house scene.
		string sceneName = null;
		switch(houseSize)
		{
			case HomeSceneSize.Small:
			{
				sceneName = "Home_Location_BG_1";
			}
			break;
			case HomeSceneSize.Medium:
			{
				sceneName = "Home_Location_BG_2";
			}
			break;
			case HomeSceneSize.Large:
			{
				sceneName = "Home_Location_BG_3";
			}
			break;
			case HomeSceneSize.Mansion:
			{
				sceneName = "Home_Location_BG_4";
			}
			break;
		}

		if(Application.isPlaying)
		{
			StartCoroutine(LoadSceneCoroutine(sceneName));
		}
	}

	// Scene loading waiting a few frames is required for all SetParent calls to work correctly so all parent containers are orientated correctly afterwards.
	private IEnumerator LoadSceneCoroutine(string sceneName)
	{
		AsyncOperation loadHomeScene = null;
		if(sceneName != null)
		{
			// For some reason having LoadSceneMode.Single can cause the scene to stop loading after 91% has loaded if the far back element exists in another all new scene we are loading to (eg when going from tent to house).
			// So have to explicitly load with additive then finish load.
			loadHomeScene = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
			if(loadHomeScene != null)
			{
				yield return loadHomeScene;
				Scene loadedScene = SceneManager.GetSceneByName(sceneName);
				FinishSceneLoad(loadedScene, sceneName);
			}
		}
		else
		{
			finishedLoading = true;
		}
	}

	// Loading of scene complete?
	private void FinishSceneLoad(Scene loadedScene, string sceneName)
	{
		if(loadedScene.IsValid())
		{
			// Destroy anything old.
			for(int i = 0; i < instantiatedObjectList.Count; i++)
			{
				Object.Destroy(instantiatedObjectList[i]);
			}
			instantiatedObjectList.Clear();

			GameObject[] sceneObjects = loadedScene.GetRootGameObjects();
			foreach(GameObject sceneObject in sceneObjects)
			{
				// Look for root, move background stuff to this root.
				LoadedSceneRoot loadedSceneRoot = sceneObject.GetComponent<LoadedSceneRoot>();
				if(loadedSceneRoot != null)
				{
					if(loadedSceneRoot.backgroundParentGO != null)
					{
						SceneToolbox.SetParent(loadedSceneRoot.backgroundParentGO, houseBackgroundParentGO.gameObject);
					}
					break;
				}
			}

			if(Application.isPlaying)
			{
				StartRuntimeLoad();
			}
			else
			{
				finishedLoading = true;
			}

			UnloadScene(loadedScene);
		}
	}

	// Sprite loading etc at runtime.
	private void StartRuntimeLoad()
	{
		StartCoroutine(RuntimeLoadCoroutine());
	}

	// Sprite loading etc at runtime.
	private IEnumerator RuntimeLoadCoroutine()
	{
		// Get resource path for sprite collection.
		string spriteCollectionResourceName = "House1_SpriteCollection";
		switch(currentSize)
		{
			case HomeSceneSize.Medium:
			{
				spriteCollectionResourceName = "House2_SpriteCollection";
			}
			break;

			case HomeSceneSize.Large:
			{
				spriteCollectionResourceName = "House3_SpriteCollection";
			}
			break;

			case HomeSceneSize.Mansion:
			{
				spriteCollectionResourceName = "House4_SpriteCollection";
			}
			break;
		}

		// Load the sprite collection as the home scene has now been set.
		ResourceRequest loadSpriteCollectionResource = Resources.LoadAsync(spriteCollectionResourceName);
		yield return loadSpriteCollectionResource;
		GameObject houseSpriteCollectionObject = (GameObject) loadSpriteCollectionResource.asset;

		// Create instances of any sprite scene assets to the Home scene.
		SpriteCollection houseSpriteCollection = houseSpriteCollectionObject.GetComponent<SpriteCollection>();
		HomeSceneAsset[] assets = GetComponentsInChildren<HomeSceneAsset>(true);

		// Need access to sprite tables.
		SpreadsheetTable houseInteriorColoursTable = SpreadsheetDatabase.Instance.GetTable("interior_colours");
		SpreadsheetTable houseDecorationTable = SpreadsheetDatabase.Instance.GetTable("house_decoration");

		for(int i = 0; i < houseInterior.definitionList.Count; i++)
		{
			// Tables need to swap in sprites from a different collection.
			SpriteCollection currentSpriteCollection = houseSpriteCollection;
			if(houseInterior.definitionList[i].identifier.Contains("table"))
			{
				currentSpriteCollection = tableSpriteCollection;
			}

			SetupHouseAsset(houseInterior.definitionList[i], assets, houseDecorationTable, houseInteriorColoursTable, currentSpriteCollection);
		}

		// Apply sizing to new scene assets.
		ChangeAssetSize(currentSize);

		finishedLoading = true;
	}

	// Setup sprite and other parameters for a house scene asset.
	private void SetupHouseAsset(HouseInteriorPartDefinition definition, HomeSceneAsset[] assetsArray, SpreadsheetTable houseDecorationTable, SpreadsheetTable houseInteriorColoursTable, SpriteCollection spriteCollection)
	{
		// Search assets for ones with similar identifier, then do setup on them.
		BetterList<HomeSceneAsset> assets = new BetterList<HomeSceneAsset>();
		for(int i = 0; i < assetsArray.Length; i++)
		{
			if(ToolBox.StringCompare(assetsArray[i].identifier, definition.identifier))
			{
				assets.Add(assetsArray[i]);
			}
		}
		if(assets.Count > 0)
		{
			// Remove previous sprites.
			for(int i = 0; i < assets.Count; i++)
			{
				HomeSceneAsset asset = assets[i];
				if(asset.useDynamicSprites == true)
				{
					for(int j = 0; j < asset.spriteInfo.Length; j++)
					{
						asset.spriteInfo[j].spriteRenderer.sprite = null;
					}
				}
			}

			// Set sprite + tint for asset.
			SpreadsheetTableRow houseDecoratationRow = houseDecorationTable.GetRowByKey(definition.key);
			string primarySpriteNameTag = houseDecoratationRow.GetValueFromColumnIndex(3);
			string primarySpriteSpriteName = houseDecoratationRow.GetValueFromColumnIndex(4);
			Color primarySpriteColor = GetColorForHouseAssetSprite(definition.colorNumber1, houseInteriorColoursTable);
			for(int i = 0; i < assets.Count; i++)
			{
				assets[i].SetupSprite(primarySpriteNameTag, spriteCollection.GetSpriteByName(primarySpriteSpriteName), primarySpriteColor);
			}
			
			// Set an extra sprite on the asset if one exists.
			string secondarySpriteNameTag = houseDecoratationRow.GetValueFromColumnIndex(6);
			if(string.IsNullOrEmpty(secondarySpriteNameTag) == false)
			{
				string secondarySpriteSpriteName = houseDecoratationRow.GetValueFromColumnIndex(7);
				Color secondarySpriteColor = GetColorForHouseAssetSprite(definition.colorNumber2, houseInteriorColoursTable);
				for(int i = 0; i < assets.Count; i++)
				{
					assets[i].SetupSprite(secondarySpriteNameTag, spriteCollection.GetSpriteByName(secondarySpriteSpriteName), secondarySpriteColor);
				}

				// Set a third sprite on the asset if one exists.
				string tertiarySpriteNameTag = houseDecoratationRow.GetValueFromColumnIndex(9);
				if(string.IsNullOrEmpty(tertiarySpriteNameTag) == false)
				{
					string tertiarySpriteSpriteName = houseDecoratationRow.GetValueFromColumnIndex(10);
					Color tertiarySpriteColor = GetColorForHouseAssetSprite(definition.colorNumber3, houseInteriorColoursTable);
					for(int i = 0; i < assets.Count; i++)
					{
						assets[i].SetupSprite(tertiarySpriteNameTag, spriteCollection.GetSpriteByName(tertiarySpriteSpriteName), tertiarySpriteColor);
					}
				}
			}

			// Extra setup for some assets.
			// Wall clock.
			if(ToolBox.StringCompare(definition.identifier, "wall"))
			{
				bool useWallClock = false;
				if(ToolBox.StringCompare(definition.key, "#hdWall02"))
				{
					useWallClock = true;

					// Change sprite on clock handGO to different one that's right angles with 0 rotation on base sprite.
					Sprite handSprite = spriteCollection.GetSpriteByName("wall_2_pointer1");
					wallClockBigHandSprite.sprite = handSprite;
					wallClockLittleHandSprite.sprite = handSprite;
				}
				else if(ToolBox.StringCompare(definition.key, "#hdWall04"))
				{
					// Back wall without door, cover hole with wall.
					for(int i = 0; i < assets.Count; i++)
					{
						SceneToolbox.SetActive(assets[i].gameObject, false);
					}
				}

				SceneToolbox.SetActive(wallClock.gameObject, useWallClock);;
			}
			// Extra setup for table objects.
			if(ToolBox.StringCompare(definition.identifier, "table object") == true)
			{
				if(ToolBox.StringCompare(definition.key, "#hdTableDec04"))
				{
					// If cushion is right angled style, need to have 2 of them. One behind and one in front so it looks good.
					HomeSceneAssetSpriteInfo cushionSceneAssetSpriteInfo = null;
					for(int i = 0; i < assets[0].spriteInfo.Length; i++)
					{
						if(ToolBox.StringCompare(assets[0].spriteInfo[i].identifier, "tint"))
						{
							cushionSceneAssetSpriteInfo = assets[0].spriteInfo[i];
							break;
						}
					}
					if(cushionSceneAssetSpriteInfo != null)
					{
						GameObject cushionFront = GameObject.Instantiate(cushionSceneAssetSpriteInfo.spriteRenderer.gameObject);
						SceneToolbox.SetParent(cushionFront, cushionSceneAssetSpriteInfo.spriteRenderer.transform.parent.gameObject);
						cushionFront.transform.localPosition = new Vector3(0.52f, 0.15f, cushionSceneAssetSpriteInfo.spriteRenderer.transform.localPosition.z + 0.001f);

						GameObject cushionBack = GameObject.Instantiate(cushionSceneAssetSpriteInfo.spriteRenderer.gameObject);
						SceneToolbox.SetParent(cushionBack, cushionSceneAssetSpriteInfo.spriteRenderer.transform.parent.gameObject);
						cushionBack.transform.localPosition = new Vector3(-0.31f, 0.33f, cushionSceneAssetSpriteInfo.spriteRenderer.transform.localPosition.z + 0.002f);

						// Assign colours to cushions.
						HouseInteriorPartDefinition cushionColorSearch = ToolBox.Find(houseInterior.definitionList, delegate(HouseInteriorPartDefinition partDef)
						{
							return ToolBox.StringCompare(partDef.identifier, "table object 2");
						});
						if(cushionColorSearch != null)
						{
							SpriteRenderer cushionRenderer1 = cushionFront.GetComponent<SpriteRenderer>();
							cushionRenderer1.color = GetColorForHouseAssetSprite(cushionColorSearch.colorNumber1, houseInteriorColoursTable);
							SpriteRenderer cushionRenderer2 = cushionBack.GetComponent<SpriteRenderer>();
							cushionRenderer2.color = GetColorForHouseAssetSprite(cushionColorSearch.colorNumber2, houseInteriorColoursTable);
						}
						// Keep track of instances we made.
						instantiatedObjectList.Add(cushionFront);
						instantiatedObjectList.Add(cushionBack);
					}
				}
			}
		}
	}

	// Some things are just too specific to go in the scene asset class.
	private void ExtraSetupForHouseAsset()
	{
	}

	// Get a colour from the colour table.
	private Color GetColorForHouseAssetSprite(int colorNumber, SpreadsheetTable houseInteriorColoursTable)
	{
		string[][] arrayData = houseInteriorColoursTable.arrayData;
		string[] rgbConstruction = arrayData[colorNumber][1].Split('/');
		return ToolBox.MakeColorRGB(int.Parse(rgbConstruction[0]), int.Parse(rgbConstruction[1]), int.Parse(rgbConstruction[2]));
	}

	// Unload all scene asset gameobjects.
	public void UnloadSceneBackground()
	{
		// Use backwards for loop as editor destroy pops items off end of list when count - 1.
		for(int i = houseBackgroundParentGO.transform.childCount - 1; i >= 0; i--)
		{
			SceneToolbox.EditorDestroy(houseBackgroundParentGO.transform.GetChild(i).gameObject);
		}
	}

	// Wrapper to unload scene. No-op when not playing.
	private void UnloadScene(Scene scene)
	{
		if(Application.isPlaying)
		{
			SceneManager.UnloadSceneAsync(scene.name);
		}
	}
}
