/*
 * Shows online friends as pooled list items under a scroll view and passes clicks back to the
 * enclosing FriendImportScreen. Populate fills its own player list once from the online service,
 * optionally after a "None" entry, then rebuilds the items. DisableItem greys out an entry by id.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIFriendImportList : MonoBehaviour
{
	public UIFriendImportListItem itemPrefab;
	public ScrollRect scrollRect;
	
	public bool includeNoneOption;
	
	private ItemPool<UIFriendImportListItem> itemPool = new ItemPool<UIFriendImportListItem>();
	
	private BetterList<OnlinePlayer> playerList = new BetterList<OnlinePlayer>();
	
	public void Populate()
	{
		itemPool.Setup(itemPrefab);
		itemPool.ResetPool();
		
		// The list is filled only while empty, so later Populate calls reuse the first snapshot
		// and add no second "None" entry.
		if(playerList.Count == 0)
		{
			if(includeNoneOption)
			{
				OnlinePlayer player = new OnlinePlayer();
				player.onlineName = "None";
				player.pictureTexture = Top.Instance.Online.noOnlinePictureTexture;
				playerList.Add(player);
			}

			playerList.AddRange(Top.Instance.Online.GetCurrentPlayerList());
		}

		SetupItems();
	}


	/// <summary>
	/// Finds the player by id and forwards it to FriendImportScreen.FriendSelected.
	/// </summary>
	public void FriendSelected(string id)
	{
		for(int i = 0; i < playerList.Count; i++)
		{
			if(ToolBox.StringCompare(id, playerList[i].id))
			{
				FriendImportScreen friendImportScreen = GetComponentInParent<FriendImportScreen>();
				friendImportScreen.FriendSelected(playerList[i]);
				break;
			}
		}
	}
	
	public void DisableItem(string id, string reason)
	{
		for(int i = 0; i < itemPool.itemPool.Count; i++)
		{
			if(itemPool.itemPool[i].gameObject.activeSelf)
			{
				// Only active items are checked, and the first item that accepts the disable ends
				// the search.
				if(itemPool.itemPool[i].DisableIfIdMatches(id, reason))
					break;
			}
		}
	}
	
	private void SetupItems()
	{
		for(int i = 0; i < playerList.Count; i++)
		{
			UIFriendImportListItem listItem = itemPool.GetItemFromPool();
			playerList[i].LoadPicture();

			Texture2D playerPicture = playerList[i].pictureTexture;

			if(playerPicture == null)
			{
				playerPicture = Top.Instance.Online.noOnlinePictureTexture;
			}

			listItem.Populate(playerList[i].id, playerList[i].onlineName, string.Empty, true, playerPicture);
			
			SceneToolbox.SetActive(listItem.gameObject, true);
			SceneToolbox.SetParent(listItem.gameObject, scrollRect.content.gameObject, false);
		}
	}
}
