/*
 * Builds and sorts the scrolling list of gifts of one rarity. Populate loads the gifts table and
 * wires the pooled scroll rect's callbacks once. It then rebuilds the list from every table row,
 * keeping only the chosen rarity while counting owned gifts of every rarity. UpdateSorting picks a
 * compare function and button, sets the direction, sorts and resets the scroll view. The scroll
 * view asks AddScrollViewItem for cells on demand and hands them back through RemoveScrollViewItem
 * to a pool.
 */
using UnityEngine;

public class UIGiftShopItemsPage : MonoBehaviour {
	public enum Sorting {
		None,
		Name,
		Rarity,
		Amount,
		Location
	}

	public UIGiftShop giftShop;
	public FixedItemSizePooledScrollRect scrollRect;
	public UIGiftShopItem itemPrefab;

	private bool doneFirstSetup = false;
	private ItemPool<UIGiftShopItem> giftShopItemPool = new ItemPool<UIGiftShopItem>();

	//sorting
	private Sorting sorting = Sorting.None;
	private bool sortAscending = true;
	private BetterList<GiftItemShopInfo> shopInfoList = new BetterList<GiftItemShopInfo>();

	//gifts data
	private SpreadsheetTable giftsTable;
	private SpreadsheetTableRow spreadsheetRow = new SpreadsheetTableRow();
	/// <summary>
	/// Rarity shown last. It starts at 0, so a first Populate(0) counts as the same rarity, which
	/// still gets Location order because sorting is None.
	/// </summary>
	private int giftRarity;

	//counts that are set from MakeGiftItem()
	public int NumberOfOneStarGiftsOwned { get; private set; }
	public int NumberOfTwoStarGiftsOwned { get; private set; }
	public int NumberOfThreeStarGiftsOwned { get; private set; }

	public void Populate(int giftRarity) {
		//reset some counts
		NumberOfOneStarGiftsOwned = 0;
		NumberOfTwoStarGiftsOwned = 0;
		NumberOfThreeStarGiftsOwned = 0;

		// Asking again for the same rarity keeps the current sort; a different rarity falls back
		// to Location order.
		var isCompletelyNewRarity = (this.giftRarity != giftRarity);
		this.giftRarity = giftRarity;
		giftShopItemPool.Setup(itemPrefab);

		if (giftsTable == null) {
			giftsTable = SpreadsheetDatabase.Instance.GetTable("gifts");
		}

		//set up scroll rect
		if (!doneFirstSetup) {
			scrollRect.OnAddItem = AddScrollViewItem;
			scrollRect.OnRemoveItem = RemoveScrollViewItem;

			doneFirstSetup = true;
		} else {
			// Later calls scroll back to the top.
			scrollRect.verticalNormalizedPosition = 1f;
		}

		PopulateList(!isCompletelyNewRarity);
	}

	public void SortNameButtonPressed() {
		UpdateSorting(Sorting.Name, false, true);
	}

	public void SortRarityButtonPressed() {
		UpdateSorting(Sorting.Rarity, false, true);
	}

	/// <summary>
	/// Amount starts ascending when first chosen, while the other buttons start descending;
	/// pressing the active button again flips its direction.
	/// </summary>
	public void SortAmountButtonPressed() {
		UpdateSorting(Sorting.Amount, true, true);
	}

	public void SortLocationButtonPressed() {
		UpdateSorting(Sorting.Location, false, true);
	}

	void PopulateList(bool updateSorting) {
		shopInfoList.Clear();

		// Starts at 1, so the table's first entry is never turned into a gift.
		for (int i = 1; i < giftsTable.arrayData.Length; ++i) {
			GiftItemShopInfo giftItemInfo = MakeGiftItem(i, giftRarity);
			if (giftItemInfo != null) {
				shopInfoList.Add(giftItemInfo);
			}
		}

		// Location is the default order; with updateSorting true, the current sort and its
		// direction are kept.
		bool keepSorting = updateSorting && sorting != Sorting.None;
		// flipSameSorting is false, so a rebuild never flips direction. Switching to Location from
		// another sort sets the direction to false, but if Location was already active its
		// direction stays.
		UpdateSorting(keepSorting ? sorting : Sorting.Location, false, false);
	}

	//returns null if info is nonexistent or mismatched rarity
	GiftItemShopInfo MakeGiftItem(int rowIndex, int targetRarity) {
		// Column 0 is the key, column 4 the rarity and column 3 the location key. int.Parse throws
		// if the rarity cell is not a number, and rows with rarity -1 are skipped outright.
		if (giftsTable.TryGetRowByIndex(rowIndex, ref spreadsheetRow)) {
			var giftKey = spreadsheetRow.GetValueFromColumnIndex(0);
			var rarity = int.Parse(spreadsheetRow.GetValueFromColumnIndex(4));
			if (rarity != -1) {
				bool locked = false;
				int amount = 0;

				//way we know if it's locked
				if (rarity > 0) {
					// Only gifts above rarity 0 can be locked. Such a gift is locked until its key
					// appears in the owned dictionary, and unlocked once it does, even with a
					// count of 0.
					locked = !GameWorld.GameState.player.gifts.ownedGiftsDict.ContainsKey(giftKey);
					if (!locked) {
						amount = GameWorld.GameState.player.gifts.ownedGiftsDict[giftKey];

                        //populate this count
                        if (amount > 0) {
                            if (rarity == 1) {
                                NumberOfOneStarGiftsOwned += 1;
                            } else if (rarity == 2) {
                                NumberOfTwoStarGiftsOwned += 1;
                            } else if (rarity == 3){
                                NumberOfThreeStarGiftsOwned += 1;
                            }
                        }
					}
				}

				// The counts above are updated before this check, so rows of other rarities still
				// add to them.
				if (rarity == targetRarity) {
					GiftItemShopInfo giftInfo = new GiftItemShopInfo();
					giftInfo.key = giftKey;
					giftInfo.name = GameText.GetString(giftInfo.key);
					giftInfo.name = ToolBox.GetStringWithoutIndefiniteArticle(giftInfo.name);
					giftInfo.locked = locked;
					giftInfo.amount = amount;
					giftInfo.rarity = rarity;
					giftInfo.locationKey = spreadsheetRow.GetValueFromColumnIndex(3);
					return giftInfo;
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Tells the scroll rect the new count and rebuilds the visible cells from the top.
	/// </summary>
	void UpdateListUI() {
		scrollRect.Init(shopInfoList.Count);
		scrollRect.ResetItems();
		scrollRect.verticalNormalizedPosition = 1f;
	}

	//scroll rect
	GameObject AddScrollViewItem(int index) {
		// Builds the cell for list position index from a pooled item, looking up the gift's table
		// row again by key to get its sprite and angle.
		UIGiftShopItem item = giftShopItemPool.GetItemFromPool();
		if (giftsTable.TryGetRowByKey(shopInfoList[index].key, ref spreadsheetRow)) {
			item.Populate(shopInfoList[index], spreadsheetRow);
		}

		return item.gameObject;
	}

	/// <summary>
	/// Always accepts the removal, handing the cell back to the pool for reuse.
	/// </summary>
	bool RemoveScrollViewItem(GameObject go) {
		giftShopItemPool.ReturnItemToPool(go.GetComponent<UIGiftShopItem>());
		return true;
	}

	#region Sorting
	/// <summary>
	/// Sorts shopInfoList in place, then rebuilds the scroll view from the top.
	/// </summary>
	void UpdateSorting(Sorting newSorting, bool defaultSortAscending, bool flipSameSorting = true) {
		UISortButton activeButton = null;
		BetterList<GiftItemShopInfo>.CompareFunc compareFunction = null;

		//set vars as necessary
		switch (newSorting) {
			case Sorting.Name:
				activeButton = giftShop.alphabetSortButton;
				compareFunction = CompareGiftItemShopInfoName;
				break;
			case Sorting.Rarity:
				activeButton = giftShop.raritySortButton;
				compareFunction = CompareGiftItemShopInfoRarity;
				break;
			case Sorting.Amount:
				activeButton = giftShop.amountSortButton;
				compareFunction = CompareGiftItemShopInfoAmount;
				break;
			case Sorting.Location:
				activeButton = giftShop.locationSortButton;
				compareFunction = CompareGiftItemShopInfoLocation;
				break;
		}

		UpdateSortingButtons(activeButton);

		//set sortAscending
		if (newSorting == sorting) {
			if (flipSameSorting) {
				sortAscending = !sortAscending; //same one, so flip
			}
		} else {
			sortAscending = defaultSortAscending;
		}

		//set proper button icon
		if (sortAscending) {
			activeButton.SetSortAscending();
		} else {
			activeButton.SetSortDescending();
		}

		sorting = newSorting;

		shopInfoList.Sort(compareFunction);

		UpdateListUI();
	}

	void UpdateSortingButtons(UISortButton activeButton) {
		//reset the others!
		if (activeButton != giftShop.alphabetSortButton) {
			giftShop.alphabetSortButton.SetInactive();
		}
		if (activeButton != giftShop.raritySortButton) {
			giftShop.raritySortButton.SetInactive();
		}
		if (activeButton != giftShop.amountSortButton) {
			giftShop.amountSortButton.SetInactive();
		}
		if (activeButton != giftShop.locationSortButton) {
			giftShop.locationSortButton.SetInactive();
		}
	}

	/// <summary>
	/// Locked state is decided before the direction is applied, so unlocked gifts stay ahead of
	/// locked ones whichever way the list is sorted.
	/// </summary>
	int CompareGiftItemShopInfoName(GiftItemShopInfo a, GiftItemShopInfo b) {
		//unlocked gifts first
		bool aUnlocked = !a.locked;
		bool bUnlocked = !b.locked;
		if (aUnlocked && !bUnlocked) {
			return -1;
		} else if (bUnlocked && !aUnlocked) {
			return 1;
		}

		int result = a.name.CompareTo(b.name);
		if (sortAscending) {
			result *= -1;
		}
		return result;
	}

	int CompareGiftItemShopInfoRarity(GiftItemShopInfo a, GiftItemShopInfo b) {
		//unlocked gifts first
		bool aUnlocked = !a.locked;
		bool bUnlocked = !b.locked;
		if (aUnlocked && !bUnlocked) {
			return -1;
		} else if (bUnlocked && !aUnlocked) {
			return 1;
		}

		int result = a.rarity.CompareTo(b.rarity);
		if (sortAscending) {
			result *= -1;
		}
		return result;
	}

	int CompareGiftItemShopInfoAmount(GiftItemShopInfo a, GiftItemShopInfo b) {
		//unlocked gifts first
		bool aUnlocked = !a.locked;
		bool bUnlocked = !b.locked;
		if (aUnlocked && !bUnlocked) {
			return -1;
		} else if (bUnlocked && !aUnlocked) {
			return 1;
		}

		// Between a coin gift and a shop gift, an owned shop gift ranks after the coin gift and an
		// unowned one before it, before the direction is applied.
		int result = 0;
		if (a.rarity > 0 && b.rarity > 0) {
			result = a.amount.CompareTo(b.amount);
		} else if (a.rarity > 0 && b.rarity == 0) {
			if (a.amount > 0) {
				result = 1;
			} else {
				result = -1;
			}
		} else if (a.rarity == 0 && b.rarity > 0) {
			if (b.amount > 0) {
				result = -1;
			} else {
				result = 1;
			}
		}

		//tie break with the rarity sorting
		if (result == 0) {
			result = CompareGiftItemShopInfoRarity(a, b);
		}

		if (sortAscending) {
			result *= -1;
		}
		return result;
	}

	int CompareGiftItemShopInfoLocation(GiftItemShopInfo a, GiftItemShopInfo b) {
		//unlocked gifts first
		bool aUnlocked = !a.locked;
		bool bUnlocked = !b.locked;
		if (aUnlocked && !bUnlocked) {
			return -1;
		} else if (bUnlocked && !aUnlocked) {
			return 1;
		}

		//use location
		int result = 0;
		if (a.rarity > 0 && b.rarity > 0) {
			//can compare locations since they're both from the shop
			string locationA = LocationHelper.GetLocationNameFromKey(a.locationKey);
			string locationB = LocationHelper.GetLocationNameFromKey(b.locationKey);
			result = locationA.CompareTo(locationB);

			if (result == 0) {
				//tie break with the rarity sorting
				result = CompareGiftItemShopInfoRarity(a, b);
			}
		} else if (a.rarity > 0 && b.rarity == 0) {
			//I win because he's just 50 coins
			result = -1;
		} else if (a.rarity == 0 && b.rarity > 0) {
			//he wins because he's just 50 coins
			result = 1;
		}

		if (sortAscending) {
			result *= -1;
		}
		return result;
	}

	#endregion
}
