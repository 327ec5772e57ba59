/*
 * Describes one gift for the shop and draws it as a list cell. GiftItemShopInfo carries the key,
 * display name, location, owned amount, rarity and locked flag. UIGiftShopItem shows them much as
 * the detail page does and, when pressed, hands the same info to the parent shop's detail page.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Rarity 0 means a coin gift; amount is filled in only for unlocked gifts above rarity 0.
/// </summary>
public class GiftItemShopInfo {
	public string key;
	public string name;
	public string locationKey;
	public int amount;
	public int rarity;
	public bool locked;
}

public class UIGiftShopItem : MonoBehaviour {
	public RectTransform coinsParentRT;
	public RectTransform infoParentRT;
	public TextMeshProUGUI nameText;
	public TextMeshProUGUI costText;
	public TextMeshProUGUI ownedText;
	public UIGiftItemPivot imagePivot;
	public UIImage infoBuildingImage;
	public Image[] infoStarImageArray;

	private GiftItemShopInfo itemInfo;

	public void Populate(GiftItemShopInfo info, SpreadsheetTableRow giftSpreadsheetRow) {
		itemInfo = info;
		nameText.text = info.name;

		//update image pivot
		string giftSpriteName = giftSpreadsheetRow.GetValueFromColumnIndex(5);
		imagePivot.giftImage.ChangeSprite(giftSpriteName);
		imagePivot.giftImage.SetNativeSize();
		imagePivot.ForceUpdate();

		if (info.locked) {
			imagePivot.giftImage.color = Color.black;
			nameText.text = "???";
		} else {
			imagePivot.giftImage.color = Color.white;
		}

		float angle = 0f;
		if (ToolBox.TryParseFloat(giftSpreadsheetRow.GetValueFromColumnIndex(6), out angle)) {
			imagePivot.transform.rotation = Quaternion.Euler(0f, 0f, angle);
		} else {
			imagePivot.transform.rotation = Quaternion.identity;
		}

		//update shop item UI based on info.rarity
		SceneToolbox.SetActive(coinsParentRT.gameObject, (info.rarity == 0));
		SceneToolbox.SetActive(infoParentRT.gameObject, (info.rarity > 0));

		//costs coins
		if (info.rarity == 0) {
			costText.text = "50";
			SceneToolbox.SetActive(ownedText.transform.parent.gameObject, false);
		} else {
			//not coin purchase so show "owned" & location/rarity data
			if (info.amount > 0) {
				SceneToolbox.SetActive(ownedText.transform.parent.gameObject, true);
				ownedText.text = info.amount.ToString();
			} else {
				SceneToolbox.SetActive(ownedText.transform.parent.gameObject, false);
			}

			//set location & rarity UI
			infoBuildingImage.ChangeSprite(LocationHelper.GetSpriteNameForLocation(info.locationKey));
			infoBuildingImage.SetNativeSize();

			//star UI
			SceneToolbox.SetActive(infoStarImageArray[0].gameObject, info.rarity >= 1);
			SceneToolbox.SetActive(infoStarImageArray[1].gameObject, info.rarity >= 2);
			SceneToolbox.SetActive(infoStarImageArray[2].gameObject, info.rarity >= 3);
		}
	}

	public void Pressed() {
		UIGiftShop shop = GetComponentInParent<UIGiftShop>();
		shop.ShowDetailsPage(itemInfo);
	}
}
