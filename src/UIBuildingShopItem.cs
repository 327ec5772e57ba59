/*
 * Shows one building entry in the shop list and turns clicks into a selection on the parent
 * BuildingShopScreen. The building overload of Populate sets the name, cost, image, rent line and
 * new icon, and stores the building for Selected. The cost overload sets the cost and chooses a
 * locked or enabled state. SetEnabled, SetDisabled and SetLocked switch the button sprite, whether
 * it can be clicked, and whether the cost or a reason panel shows.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class UIBuildingShopItem : MonoBehaviour
{
	public SpriteCollection spriteCollection;
	public Image itemImage;
    public TextMeshProUGUI itemText;
    public TextMeshProUGUI costText;

	public Button button;

	public GameObject coinCost;

	public GameObject cantBuild;
	public TextMeshProUGUI cantBuildText;

    public TextMeshProUGUI rentText;
    public RectTransform rentParentRT;
    /// <summary>
    /// Vertical position given to the name text when the rent line is visible; without rent the
    /// name is placed at y 0.
    /// </summary>
    public float yPositionForItemTextWithRent;

    public RectTransform newIconRT;

    public GameObject unlockObject;
	public TextMeshProUGUI unlockText;

	private BuildingInformation buildingInformation;

	public Sprite normalButtonSprite;
	public Sprite disabledButtonSprite;
	/// <summary>
	/// When set, locked rows keep the normal sprite and stay clickable, while the reason panel and
	/// lock still show.
	/// </summary>
	public bool interactableWhenLocked;

	/// <summary>
	/// Resets the sprite, lock and name position because pooled rows keep state from their previous
	/// entry. A missing or empty name string is shown as "Unknown".
	/// </summary>
	public void Populate(BuildingInformation buildingInformation, uint cost, uint rent, bool showNewIcon = false)
    {
        // Text for name
        string locationName = GameText.GetStringOrNull (buildingInformation.key);
		if (string.IsNullOrEmpty(locationName))
		{
			locationName = "Unknown";
		}
		itemText.text = locationName;

		//Coin Cost
		costText.text = cost.ToString();

        // Building Image
		itemImage.sprite = spriteCollection.GetSpriteByName(buildingInformation.imageName);

        // Income per day (from lots/amenity) or utility rental
        if (rent > 0)
        {
            SceneToolbox.SetActive(rentParentRT.gameObject, true);

            rentText.text = string.Format(GameText.Hardcoded("+{0}/day"), rent);
            itemText.transform.localPosition = new Vector3(itemText.transform.localPosition.x, yPositionForItemTextWithRent, itemText.transform.localPosition.z);
        }
        else
        {
            SceneToolbox.SetActive(rentParentRT.gameObject, false);
            itemText.transform.localPosition = new Vector3(itemText.transform.localPosition.x, 0, itemText.transform.localPosition.z);
        }

        button.image.sprite = normalButtonSprite;

        if (newIconRT != null)
        {
            SceneToolbox.SetActive(newIconRT.gameObject, showNewIcon);
        }

        this.buildingInformation = buildingInformation;

		// Don't show the lock
		SceneToolbox.SetActive(unlockObject, false);
	}
	/// <summary>
	/// The unlock type and value are passed to progression to get the unlock text shown on locked
	/// rows.
	/// </summary>
	public void Populate(uint cost, bool unlocked = true, string unlockType = null, string unlockValue = null, bool showNewIcon = false)
    {
		//Coin Cost
		costText.text = cost.ToString();

		// Don't show the lock
		SceneToolbox.SetActive(unlockObject, false);

        button.image.sprite = normalButtonSprite;

        if (!unlocked && !GameDebug.unlockEverything)
		{
			//show lock amount
			SetLocked(GameWorld.GameState.player.progression.GetUnlockPoint(unlockType, unlockValue));
            
		}
		else
		{
            SetEnabled();
		}

        if (newIconRT != null)
        {
            SceneToolbox.SetActive(newIconRT.gameObject, showNewIcon);
        }
    }
    /// <summary>
    /// Disables the row with "Locked" through SetDisabled, then shows the lock object with the
    /// unlock text when one is assigned.
    /// </summary>
    public void SetLocked(string level)
    {
        button.image.sprite = disabledButtonSprite;
        SetEnabled(false, "Locked");
        SceneToolbox.SetActive(unlockObject, true);

        if (unlockText != null)
            unlockText.text = level;

        if (interactableWhenLocked)
        {
            button.image.sprite = normalButtonSprite;
            button.interactable = true;
        }
    }

    public void SetEnabled(bool enabled, string reason)
	{
		if (enabled)
		{
			SetEnabled();
		}
		else
		{
			SetDisabled(reason);
		}
	}

	/// <summary>
	/// Also hides the lock object, so a row that was locked earlier becomes fully enabled.
	/// </summary>
	public void SetEnabled()
	{
        button.image.sprite = normalButtonSprite;
        button.interactable = true;
		SceneToolbox.SetActive(coinCost, true);
		SceneToolbox.SetActive(cantBuild, false);
        SceneToolbox.SetActive(unlockObject, false);
    }

	/// <summary>
	/// Leaves the lock object untouched, so SetLocked can show it after calling this.
	/// </summary>
	public void SetDisabled(string reason)
	{
        button.image.sprite = disabledButtonSprite;
        button.interactable = false;
		SceneToolbox.SetActive(coinCost, false);
		SceneToolbox.SetActive(cantBuild, true);
		cantBuildText.text = reason;
	}

	/// <summary>
	/// Finds the nearest BuildingShopScreen above this row; the row must sit under one, as AddItem
	/// ensures by parenting it to the scroll content.
	/// </summary>
	public void Selected()
	{
		BuildingShopScreen shopScreen = GetComponentInParent<BuildingShopScreen>();
		shopScreen.BuildingItemSelected(buildingInformation);
	}
}
