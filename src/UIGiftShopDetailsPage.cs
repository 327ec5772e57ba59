/*
 * Fills the detail view for one gift and handles its buy, give and sell buttons. Populate reads
 * the gift's row from the gifts table and sets the name, image, rotation and locked look. It then
 * shows one of three bottom sections and resizes the page to fit: a 50-coin buy area for rarity 0,
 * a choose area when the player holds the gift, or a sell area otherwise. The sell handlers pay
 * out coins, remove gifts and redraw the owned count, and the back handler picks a shop call based
 * on whether anything was sold.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class UIGiftShopDetailsPage : MonoBehaviour {

	public TextMeshProUGUI nameText;
	public TextMeshProUGUI descriptionText;
	public TextMeshProUGUI costText;
	public TextMeshProUGUI ownedText;
	public TextMeshProUGUI locationText;
	public UIGiftItemPivot imagePivot;
	public UIImage locationImage;
	public Button buyButton;


	public RectTransform ownedAndSellParentRT;
	public TextMeshProUGUI amountOwnedText;
	public TextMeshProUGUI sellOneAmountText;
	public TextMeshProUGUI sellTenAmountText;
	public Button sellOneButton;
	public Button sellTenButton;

	public RectTransform buyParentRT;
	public RectTransform chooseParentRT;

	public float regularHeight;
	public float heightWithLocationInfo;
	public GameObject[] itemsToShowAtHeightWithLocation;

	/// <summary>
	/// giftKey and cost are set by Populate and read by the button handlers; cost stays 0 unless
	/// the gift is bought with coins, in which case BuyButtonPressed skips the purchase.
	/// </summary>
	private string giftKey;
	private int cost;
	private int sellOneCoinsAmount;
	private int sellTenCoinsAmount;
	/// <summary>
	/// Set by any sale since the last Populate; it decides which shop call the back button makes.
	/// </summary>
	private bool amountOwnedChanged;
	private SpreadsheetTableRow spreadsheetRow = new SpreadsheetTableRow();

	public void Populate(GiftItemShopInfo giftInfo, bool viewOnly) {
		giftKey = giftInfo.key;
		cost = 0;
		amountOwnedChanged = false;

		var spreadsheetTable = SpreadsheetDatabase.Instance.GetTable("gifts");
		// If the key has no row, nothing on the page changes apart from the fields reset above.
		if (spreadsheetTable.TryGetRowByKey(giftKey, ref spreadsheetRow)) {
			var name = GameText.GetString(giftKey);
			nameText.text = ToolBox.GetStringWithoutIndefiniteArticle(name);
			descriptionText.text = GameText.GetString(giftKey + "_desc");

			//update image pivot
			string giftSpriteName = spreadsheetRow.GetValueFromColumnIndex(5);
			imagePivot.giftImage.ChangeSprite(giftSpriteName);
			imagePivot.giftImage.SetNativeSize();
			imagePivot.ForceUpdate();

			float angle = 0f;
			// Column 6 holds a rotation in degrees about Z; an empty or unparsable value leaves
			// the image upright.
			if (ToolBox.TryParseFloat(spreadsheetRow.GetValueFromColumnIndex(6), out angle)) {
				imagePivot.transform.rotation = Quaternion.Euler(0f, 0f, angle);
			} else {
				imagePivot.transform.rotation = Quaternion.identity;
			}

			// Locked gifts show as a black silhouette with the name and description hidden.
			if (giftInfo.locked) {
				imagePivot.giftImage.color = Color.black;
				nameText.text = "???";
				descriptionText.text = GameText.Hardcoded("Unlock this gift to see its description");
			} else {
				imagePivot.giftImage.color = Color.white;
			}

			//set the bottom of the screen to what we need
			SceneToolbox.SetActive(buyParentRT.gameObject, false);
			SceneToolbox.SetActive(chooseParentRT.gameObject, false);
			SceneToolbox.SetActive(ownedAndSellParentRT.gameObject, false);
			bool fullerScreen = false;

			//items exist in the shop for this one
			if (giftInfo.rarity == 0) {
				SceneToolbox.SetActive(buyParentRT.gameObject, true);
				// The coin price is fixed at 50 here, the same price the shop items display.
				cost = 50;
				costText.text = cost.ToString();
				buyButton.interactable = !viewOnly;
				SceneToolbox.SetActive(buyButton.gameObject, true);
			} else {
				fullerScreen = true;
				// In view-only mode, even a held gift falls through to the sell section.
				if (giftInfo.amount > 0 && !viewOnly) {
					//this item is currently gifted so we can give it to a kitty
					buyButton.interactable = true;
					SceneToolbox.SetActive(buyButton.gameObject, true);
					SceneToolbox.SetActive(chooseParentRT.gameObject, true);

					ownedText.text = GameText.Hardcoded(string.Format("{0} owned", giftInfo.amount));
				} else {
					//this item isn't being gifted so just give the option to sell it
					SceneToolbox.SetActive(buyButton.gameObject, false);
					SceneToolbox.SetActive(ownedAndSellParentRT.gameObject, true);

					//calc coins get when it's sold
					int coins = 0;
					// Rarities other than 1 to 3 pay 0 coins. Selling ten pays ten times the
					// single price, e.g. 15 per gift gives +150.
					switch (giftInfo.rarity) {
						case 1:
							coins = (int)RewardHelper.GetReward("#sellOneStarGift", 1);
							break;
						case 2:
							coins = (int)RewardHelper.GetReward("#sellTwoStarGift", 1);
							break;
						case 3:
							coins = (int)RewardHelper.GetReward("#sellThreeStarGift", 1);
							break;
					}
					sellOneCoinsAmount = coins;
					sellTenCoinsAmount = (coins * 10);
					sellOneAmountText.text = "+" + sellOneCoinsAmount.ToString();
					sellTenAmountText.text = "+" + sellTenCoinsAmount.ToString();

					UpdateSellUI();
				}

				// Shown for every gift with rarity above 0, whichever bottom section is active.
				locationText.text = GameText.Hardcoded(string.Format("This item can be won at<br><style=pink>the {0}</style>", LocationHelper.GetLocationNameFromKey(giftInfo.locationKey)));
				locationImage.ChangeSprite(LocationHelper.GetSpriteNameForLocation(giftInfo.locationKey));
			}

			//make the bottom of the screen smaller if specified
			for (int i = 0; i < itemsToShowAtHeightWithLocation.Length; ++i) {
				SceneToolbox.SetActive(itemsToShowAtHeightWithLocation[i], fullerScreen);
			}
			// Rarity 0 uses regularHeight; any gift above rarity 0 uses the taller height that has
			// room for the location info.
			RectTransform myRT = GetComponent<RectTransform>();
			myRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, fullerScreen ? heightWithLocationInfo : regularHeight);
		} 
	}

	/// <summary>
	/// Reads the live owned count from the player's gifts, using 0 when the key is absent, rather
	/// than giftInfo.amount. Sell-ten is offered only once 10 or more are owned.
	/// </summary>
	void UpdateSellUI() {
		int owned = 0;
		GameWorld.GameState.player.gifts.ownedGiftsDict.TryGetValue(giftKey, out owned);

		if (owned == 0) {
			amountOwnedText.text = GameText.Hardcoded("Not Owned");
			SceneToolbox.SetActive(sellOneButton.gameObject, false);
		} else {
			amountOwnedText.text = GameText.Hardcoded(string.Format("{0} owned", owned));
			SceneToolbox.SetActive(sellOneButton.gameObject, true);
		}

		SceneToolbox.SetActive(sellTenButton.gameObject, (owned >= 10));
	}

	/// <summary>
	/// Only coin gifts cost anything; for held gifts cost is 0, so the gift is chosen without a
	/// purchase. The shop is told of the choice only when there was no purchase or the purchase
	/// succeeded.
	/// </summary>
	public void BuyButtonPressed() {
		bool success = true;
		if (cost > 0) {
			success = Top.Instance.TryToMakePurchase((uint)cost);
		}

		if (success) {
			UIGiftShop shop = GetComponentInParent<UIGiftShop>();
			shop.GiftChosen(giftKey);
		}
	}

	/// <summary>
	/// Adds the coins before removing the gift, then redraws, so each sell button hides once the
	/// count drops below the amount it sells.
	/// </summary>
	public void SellOneButtonPressed() {
		GameWorld.GameState.AddCoins(sellOneCoinsAmount, true);
		Top.Instance.UpdateCoins(true);
		GameWorld.GameState.player.gifts.RemoveGift(giftKey);
		amountOwnedChanged = true;
		UpdateSellUI();
	}

	/// <summary>
	/// Removes one gift ten times; the button is shown only when at least ten are owned.
	/// </summary>
	public void SellTenButtonPressed() {
		GameWorld.GameState.AddCoins(sellTenCoinsAmount, true);
		Top.Instance.UpdateCoins(true);
		for (int i = 0; i < 10; ++i) {
			GameWorld.GameState.player.gifts.RemoveGift(giftKey);
		}
		amountOwnedChanged = true;
		UpdateSellUI();
	}

	/// <summary>
	/// Calls ShowItemsPage after a sale and BackToItemsPage otherwise.
	/// </summary>
	public void BackButtonPressed() {
		UIGiftShop shop = GetComponentInParent<UIGiftShop>();
		if (amountOwnedChanged) {
			shop.ShowItemsPage();
		} else {
			shop.BackToItemsPage();
		}
	}
}
