/*
 * Lists pending couple applications in four slots under contentRT, taking mail items and empty
 * placeholders from an object pool and returning them before each rebuild. UpdateMailbox is the
 * single rebuild path; Populate, tab changes and debug couple generation all call it, and it
 * notifies onPageChanged afterwards.
 */
using UnityEngine;
using System;

public class NewApplicationsScreen : MonoBehaviour
{
	public Action<CharacterCouple> onCoupleChosen;

	public GameObject mailItemPrefab;
	public GameObject emptySlotPrefab;

	public RectTransform contentRT;

	/// <summary>
	/// Counts the non-null couples among the first four pending entries as of the last
	/// UpdateMailbox.
	/// </summary>
	public int NoOfApplicationsThatCanBeRefreshed { get; private set; }

	/// <summary>
	/// Every pooled object currently shown, so ResetItems can return them all before a rebuild.
	/// </summary>
	BetterList<GameObject> gameObjectItemList = new BetterList<GameObject>();
	
	public Action onPageChanged;

	public enum CurrentPage { Applications, Friends, Imported };

	CurrentPage page;
	int currentLetterIndex = 0;

	public void Populate()
	{
		SceneToolbox.SetActive(gameObject, true);

		SceneToolbox.SetActive(mailItemPrefab.gameObject, false);
		SceneToolbox.SetActive(emptySlotPrefab.gameObject, false);

		page = CurrentPage.Applications;

		UpdateMailbox();
	}

	public void ExitPressed()
	{
	}

	public void UpdateMailbox()
	{
		ResetItems();
		NoOfApplicationsThatCanBeRefreshed = 0;

		if (page == CurrentPage.Applications)
		{
			// Four slots are always filled: pending couples first, then empty placeholders; with
			// two pending couples the list shows two items and two empty slots. Pages other than
			// Applications show no items.
			for (int i = 0; i < 4; i++)
			{
				if (i < GameWorld.GameState.pendingCouples.Count)
				{
					CharacterCouple pendingCouple = GameWorld.GameState.pendingCouples[i];

					UIApplicationsItem item = GetItemFromPool();
					SceneToolbox.SetActive(item.gameObject, true);

					// The item is parented without keeping its world position and its scale is
					// reset, so it lays out like the placeholders created directly under
					// contentRT.
					SceneToolbox.SetParent(item.gameObject, contentRT.gameObject, false);
					item.Populate(pendingCouple);
					item.transform.localScale = Vector3.one;

        			if (pendingCouple != null)
					{
                        NoOfApplicationsThatCanBeRefreshed++;
					}
					
					item.gameObject.transform.SetAsLastSibling();
				}
				else if (i < 4)
				{
					GameObject empty = ObjectPool.Instantiate(emptySlotPrefab, contentRT);
					gameObjectItemList.Add(empty);
					empty.transform.SetAsLastSibling();
				}
			}
		}

		// Fires on every rebuild, including pages that show nothing.
		if (onPageChanged != null)
		{
			onPageChanged();
		}
	}

	public void OnCoupleButtonClicked(CharacterCouple couple)
	{
		if (onCoupleChosen != null)
		{
			onCoupleChosen(couple);
		}
	}

	public void RefreshApplicationsOnCurrentPage()
	{
		GameWorld.GameState.pendingCouples.Clear();

		// Keeps adding couples until AddPendingCouple returns false; the mailbox is not rebuilt
		// here.
		do {} while (GameWorld.GameState.AddPendingCouple());
	}

	public void DebugGenerateCouple()
	{
		GameWorld.GameState.AddPendingCouple();
		UpdateMailbox();
	}
	
	public void ChangeTabPage(CurrentPage page)
	{
		this.page = page;
		UpdateMailbox();
	}

	UIApplicationsItem GetItemFromPool()
	{
		GameObject go = ObjectPool.Instantiate(mailItemPrefab);
		UIApplicationsItem item = go.GetComponent<UIApplicationsItem>();
		gameObjectItemList.Add(go);
		return item;
	}

	/// <summary>
	/// Returns the first pending couple that has the ID as either member, or null if none does.
	/// </summary>
	CharacterCouple GetPendingCoupleFromCharacterID(int characterID)
	{
		for (int i = 0; i < GameWorld.GameState.pendingCouples.size; ++i)
		{
			if (GameWorld.GameState.pendingCouples[i].character1.GetCharacterID() == characterID ||
			    GameWorld.GameState.pendingCouples[i].character2.GetCharacterID() == characterID)
			{
				return GameWorld.GameState.pendingCouples[i];
			}
		}
		return null;
	}

	void ResetItems()
	{
		for (int i = 0; i < gameObjectItemList.size; ++i)
		{
			ObjectPool.Destroy(gameObjectItemList[i]);
		}
		gameObjectItemList.Clear();
	}
}
