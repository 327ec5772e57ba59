/*
 * Popup for a tapped road tile that shows whether the road can be removed and offers a paid
 * demolition. Populate stores the tile, places and activates the popup, and sets the demolish
 * button and the essential-road marker through Refresh. It then asks the scene controller to show
 * house indicators, and Hide does the same after deactivating the popup. While the component
 * exists, Refresh runs again every in-game hour.
 */
using DarkTonic.MasterAudio;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIRoadPopup : MonoBehaviour
{
	public TextMeshProUGUI locationNameText;

	public TextMeshProUGUI emptyLocationText;

	public GameObject essentialRoadObject;

	public Button demolishButton;

	public TextMeshProUGUI demolishCostText;

	[SerializeField]
	private GameObject content;

	[SerializeField]
	private RectTransform bubble;

	private KittyvilleSceneRoot sceneRoot;

	/// <summary>
	/// Fixed price, shown in the cost text and charged on demolition.
	/// </summary>
	private uint demolishCost = 10u;

	private IntVector2 position = default(IntVector2);

	/// <summary>
	/// On-screen bubble size: sizeDelta times lossyScale on each axis, so 200x100 at a lossy scale
	/// of 0.5 gives 100x50.
	/// </summary>
	public Vector2 size
	{
		get
		{
			Vector2 sizeDelta = bubble.sizeDelta;
			return new Vector2(sizeDelta.x * bubble.lossyScale.x, bubble.sizeDelta.y * bubble.lossyScale.y);
		}
	}

	private void Start()
	{
		GameWorld.GameState.gameSimulation.HourChanged += OnGameTimeHourChanged;
	}

	private void OnDestroy()
	{
		GameWorld.GameState.gameSimulation.HourChanged -= OnGameTimeHourChanged;
	}

	public void Populate(Vector3 spawnPosition, IntVector2 roadPosition)
	{
		position = roadPosition;
		SceneToolbox.SetActive(base.gameObject, true);
		base.transform.position = spawnPosition;
		if (!GameWorld.GameState.map.CanRemoveRoadTile(roadPosition))
		{
			SceneToolbox.SetActive(demolishButton.gameObject, false);
		}
		else
		{
			SceneToolbox.SetActive(demolishButton.gameObject, true);
		}
		demolishCostText.text = demolishCost.ToString();
		// Hide needs sceneRoot, and it null-checks it because Hide can run before any Populate.
		sceneRoot = GetComponentInParent<KittyvilleSceneRoot>();
		Refresh();
		sceneRoot.kittyvilleController.ShowHouseIndicators();
	}

	private void OnEmptySpaceClicked()
	{
		if (base.gameObject.activeSelf && !IsPointerOverUI())
		{
			Hide();
		}
	}

	public void DemolishButtonPressed()
	{
		// The road is removed only when the purchase succeeds, and the popup is hidden first.
		if (Top.Instance.TryToMakePurchase(demolishCost))
		{
			Hide();
			GameWorld.GameState.map.RemoveRoad(position);
		}
	}

	public void Hide()
	{
		// The back sound plays only when the popup was actually visible, so repeated Hide calls
		// stay silent.
		if (base.gameObject.activeSelf)
		{
			MasterAudio.PlaySoundAndForget("gui_back_generic");
		}
		SceneToolbox.SetActive(base.gameObject, false);
		if (sceneRoot != null && sceneRoot.kittyvilleController != null)
		{
			sceneRoot.kittyvilleController.ShowHouseIndicators();
		}
	}

	public void HideButtonPressed()
	{
		Hide();
	}

	public void Refresh()
	{
		// Does nothing while the popup is hidden, so hour ticks have no effect between openings.
		if (base.gameObject.activeSelf)
		{
			bool canRemoveRoad = GameWorld.GameState.map.CanRemoveRoadTile(position);
			SceneToolbox.SetActive(demolishButton.gameObject, canRemoveRoad);
			SceneToolbox.SetActive(essentialRoadObject, !canRemoveRoad);
		}
	}

	private void OnGameTimeHourChanged(int hour)
	{
		Refresh();
	}

	private void HideEmptyLocationUI()
	{
		SceneToolbox.SetActive(emptyLocationText.transform.parent.gameObject, false);
	}

	private bool IsPointerOverUI()
	{
		// On non-mobile platforms the mouse pointer counts. Touches that have ended or been
		// cancelled are ignored, so a lifting finger does not count as over the UI.
		if (!Application.isMobilePlatform && EventSystem.current.IsPointerOverGameObject())
		{
			return true;
		}
		for (int i = 0; i < Input.touchCount; i++)
		{
			Touch touch = Input.touches[i];
			if (touch.phase != UnityEngine.TouchPhase.Ended && touch.phase != UnityEngine.TouchPhase.Canceled && EventSystem.current.IsPointerOverGameObject(touch.fingerId))
			{
				return true;
			}
		}
		return false;
	}
}
