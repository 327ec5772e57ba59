/*
 * Turns each social media post event into a queued emoticon notification tagged with the poster's
 * current location, then shows the queue one at a time from the head. Update spawns a pooled
 * emoticon above the head's building only when no showing emoticon has the same town key; the
 * emoticon's completion callback takes it off the showing list. While the head is blocked, later
 * notifications wait even if they belong to other buildings.
 */
using UnityEngine;
using System.Collections.Generic;

public class KittyvilleEmoticonManager : MonoBehaviour
{
    public Camera overlayCamera;
    public KittyvilleEmoticon emoticonPrefab;

	public class EmoticonNotification
	{
		public Character character;
		public string townKey;
		public string emoticon;
	}

	private KittyvilleSceneRoot sceneRoot;
	private BetterList<EmoticonNotification> queuedNotifications = new BetterList<EmoticonNotification>();
	private BetterList<KittyvilleEmoticon> showingNotifications = new BetterList<KittyvilleEmoticon>();

	void Awake()
	{
		// Removing before adding keeps this handler from being attached twice.
		GameTools.socialMediaPosting.OnNewPostEvent -= new SocialMediaPosting.NewPostHandler(this.OnNewPostEvent);
		GameTools.socialMediaPosting.OnNewPostEvent += new SocialMediaPosting.NewPostHandler(this.OnNewPostEvent);
	}

	void OnDestroy()
	{
		GameTools.socialMediaPosting.OnNewPostEvent -= new SocialMediaPosting.NewPostHandler(this.OnNewPostEvent);
	}

	private void OnNewPostEvent(Character character, string emoticon)
	{
		KittyvilleEmoticonManager.EmoticonNotification notification = new KittyvilleEmoticonManager.EmoticonNotification();
		notification.character = character;
		notification.emoticon = emoticon;
		// The building is fixed when the post arrives, not when the emoticon is shown.
		notification.townKey = LocationHelper.GetLocationOfCharacter(character).townKey;
		this.queuedNotifications.Add(notification);
	}

	void Update()
	{
		if(sceneRoot == null)
		{
			sceneRoot = Top.Instance.sceneRoot as KittyvilleSceneRoot;
		}

        if (queuedNotifications.size > 0)
        {
			// Only the head is looked at, so at most one emoticon starts per frame.
			KittyvilleEmoticonManager.EmoticonNotification notification = this.queuedNotifications[0];

			if(!this.IsBuildingShowingNotification(notification.townKey))
			{
				// The prefab is expected to carry a ScaleWithCamera, which is pointed at the
				// overlay camera.
				KittyvilleEmoticon emoticon = ObjectPool.Instantiate (emoticonPrefab.gameObject, this.transform).GetComponent<KittyvilleEmoticon>();
				emoticon.GetComponent<ScaleWithCamera>().sceneCamera = overlayCamera;
				
				KittyvilleBuilding kittyvilleBuilding = sceneRoot.kittyvilleBuilder.FindKittyvilleBuildingForBuilding(GameWorld.GameState.GetBuilding(notification.townKey));
				
				Vector3 pos = kittyvilleBuilding.transform.position;
				// A building's uiTransform, when set, is preferred as the anchor over its root
				// position.
				if(kittyvilleBuilding.uiTransform != null)
				{
					pos = kittyvilleBuilding.uiTransform.position;
				}
				emoticon.Populate(notification);
				emoticon.transform.position = pos;
				
				// Set before the tweens can finish, so completion always reaches
				// OnEmoticonComplete.
				emoticon.onAnimationComplete = OnEmoticonComplete;

                this.queuedNotifications.RemoveAt(0);
				
				// Tracking the shown emoticon blocks further notifications for the same building
				// until it completes.
				this.showingNotifications.Add(emoticon);
			}
        }
	}

	private bool IsBuildingShowingNotification(string townKey)
	{
		for(int i = 0; i < this.showingNotifications.size; i++)
		{
			if(ToolBox.StringCompare(this.showingNotifications[i].townKey, townKey))
			{
				return true;
			}
		}
		
		return false;
	}

	private void OnEmoticonComplete(KittyvilleEmoticon emoticon)
	{
		this.showingNotifications.Remove(emoticon);
	}
}
