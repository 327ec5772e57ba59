/*
 * Builds an on-screen feed that queues summary clock messages and social timeline entries, then
 * reveals them one at a time. Populate subscribes once to the hour-changed, simulation-reset and
 * timeline-changed events. Each handler builds pooled UI elements, hides them and appends them to
 * postsToShow. Update moves the head of that queue into postsShowing when the gap has elapsed, the
 * region has room and fewer than three are visible, and it retires completed ones. The static
 * timeScale, read by every element's own timer, rises with the backlog. Populate must run before
 * any handler fires, because it creates dbAccess and resolves picturePrefabs.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class UILiveFeed : MonoBehaviour {
	public GameSimulationController gameSimulationController;
	[SerializeField]
	private GameObject clockMessagePrefab;
	[SerializeField]
	private Transform clockMessageRegion;

	[SerializeField]
	private UISocialTimelineEvent timelineEventPrefab;
	[SerializeField]
	private UISocialTimelineCharacterPost timelinePostPrefab;
	[SerializeField]
	private UISocialTimelineComment timelineCommentPrefab;
	[SerializeField]
	private UISocialTimelineJobAdvert timelineJobAdvertPrefab;

	private UISocialTimelinePicturePrefabs picturePrefabs;

	private bool initialised;
	private DBAccess dbAccess;
	/// <summary>
	/// Span of timestamps of the type-1 and type-2 edges in the latest timeline fetch; reset to
	/// MinValue and MaxValue before each scan so the first edge replaces both.
	/// </summary>
	private DateTime latestTimeOnTimeline = DateTime.MinValue;
	private DateTime earliestTimeOnTimeline = DateTime.MaxValue;

	/// <summary>
	/// Start of the window for the next database query. Populate, the reset handler, ClearPosts and
	/// each timeline update set it to the current game time, so later queries fetch only newer
	/// edges.
	/// </summary>
	private DateTime lastTimeUpdated = DateTime.MinValue;

	/// <summary>
	/// Counts down in Update at timeScale and is clamped at zero. While it is positive,
	/// shouldUpdateFeed is false and queued posts are held back.
	/// </summary>
	public float delayBeforeFeedUpdate = 0f;

	private RectTransform rectTransform;
	private RectTransform messageRectTransform;

	/// <summary>
	/// Ids of edges already turned into elements, or consumed by one (tags, comments), so a later
	/// fetch returning the same edge makes no duplicate. Populate clears it.
	/// </summary>
	private BetterList<int> processedEdgeList = new BetterList<int>();
	private BetterList<GameObject> pictureContentList = new BetterList<GameObject>();

	private CanvasGroup group;

	private BetterList<UILiveFeedElement> postsToShow = new BetterList<UILiveFeedElement>();
	private BetterList<UILiveFeedElement> postsShowing = new BetterList<UILiveFeedElement>();
	/// <summary>
	/// Starts at Infinity so the first queued post can appear without waiting timeBetweenPosts.
	/// </summary>
	private float timeSinceLastPost = Mathf.Infinity;
	public float timeBetweenPosts = 0.5f;

	public bool updateFeed = true;
	/// <summary>
	/// A missing Top instance or scene root counts as loaded, so only an existing, still-loading
	/// scene root blocks the feed.
	/// </summary>
	private bool shouldUpdateFeed {
		get
        {
			return updateFeed && (Top.Instance == null || Top.Instance.sceneRoot == null || Top.Instance.sceneRoot.IsLoaded()) && delayBeforeFeedUpdate <= 0f;
        }
    }

	public const float maxTimeScale = 10f;
	public const float minTimeScale = 1f;
    /// <summary>
    /// Shared by every UILiveFeedElement. Update sets it to Lerp(1, 10, activePosts / 10): with 4
    /// active posts, 0.4 gives 1 + 9 × 0.4 = 4.6. It is forced to 10 while the simulation advances.
    /// </summary>
    public static float timeScale = minTimeScale;
	private float targetAlpha = 1f;
	
	public int activePosts { get { return postsShowing.size + postsToShow.size; } }

	/// <summary>
	/// clockMessageRegion must already be assigned, because its RectTransform is cached here.
	/// </summary>
	private void Awake()
	{
		rectTransform = GetComponent<RectTransform>();
		messageRectTransform = clockMessageRegion.GetComponent<RectTransform>();
		group = GetComponent<CanvasGroup>();
	}

	public void Populate()
    {
		Show();

		// Ensure the 'seed' event message is disabled after its initial display (see CharacterCreation2)
		SceneToolbox.SetActive(clockMessagePrefab.gameObject, false);
		// The templates are disabled so they never appear as entries themselves; pooled copies are
		// activated when revealed.
		SceneToolbox.SetActive(timelineEventPrefab.gameObject, false);
		SceneToolbox.SetActive(timelinePostPrefab.gameObject, false);
		SceneToolbox.SetActive(timelineCommentPrefab.gameObject, false);
		SceneToolbox.SetActive(timelineJobAdvertPrefab.gameObject, false);

		// Event listeners
		if (!initialised)
		{
			// Guarded by initialised so repeated Populate calls add no duplicate handlers;
			// OnDestroy removes them.
			GameWorld.GameTime.HourChanged += OnGameTimeHourChanged;
			gameSimulationController.gameSimulation.OnResetSimulationUpdate += OnResetSimulationUpdate;
			GameWorld.GameState.gameSimulation.SocialTimelineChanged += OnTimelineUpdated;

			if (picturePrefabs == null)
			{
				picturePrefabs = GetComponent<UISocialTimelinePicturePrefabs>();
			}

			initialised = true;
		}

		processedEdgeList.Clear();
		if (dbAccess == null)
		{
			// dbAccess may already have been instantiated by CharacterCreation2, in which case we re-use it
			dbAccess = new DBAccess(GameWorld.GameState.database);
		}


		// The first timeline query then covers only edges from this moment on.
		lastTimeUpdated = GameWorld.GameTime.CurrentDateTime;
	}

	private void Update()
	{
		delayBeforeFeedUpdate -= Time.deltaTime * timeScale;
		// Without the clamp the value would go ever more negative while idle.
		delayBeforeFeedUpdate = Mathf.Clamp(delayBeforeFeedUpdate, 0, Mathf.Infinity);

		if (shouldUpdateFeed)
		{
			// Accrues only when shouldUpdateFeed holds, so a hidden, loading or delayed feed keeps
			// posts queued.
			timeSinceLastPost += Time.deltaTime * timeScale;
		}

		// While the simulation advances with nothing visible, this runs every frame, dropping
		// queued non-clock, non-event entries.
		if (gameSimulationController.isAdvancing && postsShowing.size == 0)
		{
			ClearPosts();
		}

		// The head of the queue is activated before the timing and space checks, so it stays
		// enabled while it waits its turn.
		if(!gameSimulationController.isAdvancing && postsToShow.size > 0)
        {
			SceneToolbox.SetActive(postsToShow[0].gameObject, true);

			if (timeSinceLastPost > timeBetweenPosts)
            {
				Rect messageTransform = messageRectTransform.rect;
				float spaceAvailable = rectTransform.rect.height;
				float targetHeight = postsToShow[0].targetHeight;
				// Fits only if the region's current height plus the post's height is within the
				// feed's height. Example: region 300, post 120, feed 400 gives 420 > 400, so it
				// waits.
				if (messageTransform.height + targetHeight <= spaceAvailable && postsShowing.size < 3)
				{					
					postsToShow[0].DoLiveFeedIntroTransition(0f);

					var timeText = postsToShow[0].GetComponent<UISocialTimelineEntry>();
					if(timeText != null)
                    {
						// The shown time is refreshed to the current game time at reveal,
						// replacing the edge timestamp set when the element was built.
						timeText.UpdateTimeText(GameWorld.GameTime.CurrentDateTime);
					}
					
					postsShowing.Add(postsToShow[0]);
					postsToShow.RemoveAt(0);
					timeSinceLastPost = 0f;
				}
			}
		}

		if(postsShowing.size > 0)
        {
			// Only the oldest visible element is marked showing, so only its hold timer runs. Once
			// it completes it is dropped, and the next one starts on the following frame.
			postsShowing[0].showing = true;
			if(postsShowing[0].hasCompleted)
            {
				postsShowing.RemoveAt(0);
            }
        }

		float splineValue = Mathf.Clamp01(activePosts / maxTimeScale);
		timeScale = Mathf.Lerp(minTimeScale, maxTimeScale, splineValue);
		if(gameSimulationController.isAdvancing)
        {
			timeScale = maxTimeScale;
        }

		// Eases alpha toward the Minimize or Maximize target at a rate of 5 per second,
		// framerate-scaled.
		group.alpha = Mathf.Lerp(group.alpha, targetAlpha, Time.deltaTime * 5f);
	}

	#region Callback Functions

	private void OnResetSimulationUpdate()
	{
		// The flag passed here differs from the hourly call. Afterwards lastTimeUpdated moves to
		// now, so edges stamped before the reset are never fetched.
		Dictionary<SimulationEventType, int> events = gameSimulationController.gameSimulation.GetReportedEvents(true);
		ReportEvents(events);
		lastTimeUpdated = GameWorld.GameTime.CurrentDateTime;
	}

	/// <summary>
	/// Runs every in-game hour and turns the counts gathered so far into clock messages.
	/// </summary>
	private void OnGameTimeHourChanged(int hour)
	{
		Dictionary<SimulationEventType, int> events = gameSimulationController.gameSimulation.GetReportedEvents();
		ReportEvents(events);
	}
	#endregion

	#region Public Utility Functions
	/// <summary>
	/// Clearing updateFeed also stops timeSinceLastPost accruing until Show.
	/// </summary>
	public void Hide()
	{
		gameObject.SetActive(false);
		updateFeed = false;
	}

	public void Show()
	{
		gameObject.SetActive(true);
		updateFeed = true;
	}

	public void Minimize()
	{
		// Only sets the target; Update fades toward it over the following frames.
		targetAlpha = 0.25f;
	}

	public void Maximize()
    {
		targetAlpha = 1f;
	}

	/// <summary>
	/// Clock messages survive both loops, and event entries survive unless clearEvents is set. The
	/// event pool is reset only in that case, and the clock message pool never is. Lists are walked
	/// backwards so RemoveAt does not skip entries. Resetting timeSinceLastPost makes the next post
	/// wait a full timeBetweenPosts.
	/// </summary>
	public void ClearPosts(bool clearEvents = false)
	{
		lastTimeUpdated = GameWorld.GameTime.CurrentDateTime;

		// Reset live feeds
		ObjectPool.ResetPool(timelinePostPrefab.gameObject);
		if(clearEvents)
			ObjectPool.ResetPool(timelineEventPrefab.gameObject);
		ObjectPool.ResetPool(timelineCommentPrefab.gameObject);
		ObjectPool.ResetPool(picturePrefabs.pictureContentPrefab);
		ObjectPool.ResetPool(timelineJobAdvertPrefab.gameObject);
		for (int postIndex = postsToShow.size - 1; postIndex >= 0; postIndex--)
        {
			if(postsToShow[postIndex].GetComponent<UIClockMessage>() == null)
            {
				if(postsToShow[postIndex].GetComponent<UISocialTimelineEvent>() == null || clearEvents)
                {
					postsToShow.RemoveAt(postIndex);
				}
            }
        }
		for (int postIndex = postsShowing.size - 1; postIndex >= 0; postIndex--)
        {
			if(postsShowing[postIndex].GetComponent<UIClockMessage>() == null)
            {
				// Every non-clock entry leaves postsShowing, but only events (or all entries, with
				// clearEvents) are returned to the pool here.
				if (postsShowing[postIndex].GetComponent<UISocialTimelineEvent>() != null || clearEvents)
				{
					ObjectPool.Destroy(postsShowing[postIndex].gameObject);
				}
				postsShowing.RemoveAt(postIndex);
			}
        }

		timeSinceLastPost = 0f;
	}

	#endregion

	#region Reported Events

	/// <summary>
	/// Creates one clock message per event type. Each is placed first in the region, hidden and
	/// queued with appearTimer 2; delay stays 0 for every message.
	/// </summary>
	private void ReportEvents(Dictionary<SimulationEventType, int> events)
	{
		// Insert at the back of the feed to give chance for SocialMedia 2.0 posts to be in feed before this
		Dictionary<SimulationEventType, int>.Enumerator enumerator = events.GetEnumerator();
		float delay = 0f;
		while (enumerator.MoveNext())
		{
			string text = GetNotificationText(enumerator.Current.Key, enumerator.Current.Value);
			GameObject go = ObjectPool.Instantiate(clockMessagePrefab, clockMessageRegion);
			go.transform.SetAsFirstSibling();
			UIClockMessage clockMessage = go.GetComponent<UIClockMessage>();
			clockMessage.Init(text, enumerator.Current.Key, delay);
			clockMessage.feedElement.appearTimer = 2f;
			postsToShow.Add(clockMessage.feedElement);
			SceneToolbox.SetActive(clockMessage.gameObject, false);
		}
	}

	#endregion

	#region Live Feed

	/// <summary>
	/// Fetches one page of up to 50 edges from lastTimeUpdated to one second past now. Only edge
	/// types 1 and 2 are considered. The origin node's ObjectType picks the builder: 0 and 2 are
	/// skipped, 1 and 3 become posts, 4 a job advert, and any other type an event.
	/// </summary>
	private void OnTimelineUpdated()
	{
		DateTime startTime = DateTime.MinValue;
		DateTime maxEndTime = GameWorld.GameTime.CurrentDateTime + TimeSpan.FromSeconds(1);
		DateTime mostRecentTime = DateTime.MinValue;
		startTime = this.lastTimeUpdated;
		// Offset is limit × page = 0, so only the first 50 edges in the window are read.
		int limit = 50;
		int page = 0;
		dbAccess.DoTimelineUpdate(startTime, maxEndTime, limit, limit * page, true);

		latestTimeOnTimeline = DateTime.MinValue;
		earliestTimeOnTimeline = DateTime.MaxValue;

		int timelineIndex = 0;

		for (int i = 0; i < dbAccess.edges.Count; i++)
		{
			if (dbAccess.edges[i].EdgeType == 1 || dbAccess.edges[i].EdgeType == 2)
			{
				// While the GameObject is inactive, edges are neither built nor marked processed.
				// The window then moves past them, so they are not fetched again.
				if (gameObject.activeInHierarchy && !processedEdgeList.Contains(dbAccess.edges[i].Id))
				{
					// Find destination node
					DBNode postDestinationNode = GetNodeFromList(dbAccess.edges[i].Origin, dbAccess.nodes);

					if (postDestinationNode.ObjectType != 0 && postDestinationNode.ObjectType != 2)
					{
						UILiveFeedElement liveFeedPost = null;
						if (postDestinationNode.ObjectType == 1 || postDestinationNode.ObjectType == 3)
						{
							liveFeedPost = AddTimelinePost(postDestinationNode, dbAccess.edges[i], dbAccess, timelineIndex, processedEdgeList);
						}
						else if (postDestinationNode.ObjectType == 4)
						{
							liveFeedPost = AddTimelineJobAdvert(postDestinationNode, dbAccess.edges[i], dbAccess, timelineIndex, processedEdgeList);
						}
						else
						{
							liveFeedPost = AddTimelineEvent(postDestinationNode, dbAccess.edges[i], dbAccess, timelineIndex, processedEdgeList);
						}

						// A null result leaves the edge unmarked, but timelineIndex still
						// advances.
						if(liveFeedPost != null)
                        {
							postsToShow.Add(liveFeedPost);
							SceneToolbox.SetActive(liveFeedPost.gameObject, false);
							processedEdgeList.Add(dbAccess.edges[i].Id);
						}
						timelineIndex++;
					}
				}

				if (dbAccess.edges[i].Timestamp > latestTimeOnTimeline)
				{
					latestTimeOnTimeline = dbAccess.edges[i].Timestamp;
				}

				if (dbAccess.edges[i].Timestamp < earliestTimeOnTimeline)
				{
					earliestTimeOnTimeline = dbAccess.edges[i].Timestamp;
				}

				DateTime processedTime = dbAccess.edges[i].Timestamp + TimeSpan.FromSeconds(1);

				if (processedTime > lastTimeUpdated)
					lastTimeUpdated = processedTime;
			}
		}
		
		// Whatever the loop set, the next query starts from the current game time.
		lastTimeUpdated = GameWorld.GameTime.CurrentDateTime;
	}

	/// <summary>
	/// Takes a pooled event element and places it first in the region. The edge's destination gives
	/// the first tagged character. Every other type-2 edge from the same event node adds a further
	/// tag and is marked processed, so it never becomes its own entry. appearTimer is 2.5 seconds.
	/// </summary>
	private UILiveFeedElement AddTimelineEvent(DBNode eventNode, DBEdge edge, DBAccess dbAccess, int timelineIndex, BetterList<int> processedEdgeList)
	{
		// Add label
		UISocialTimelineEvent timelineEvent = ObjectPool.Instantiate(timelineEventPrefab.gameObject).GetComponent<UISocialTimelineEvent>();
		SceneToolbox.SetParent(timelineEvent.gameObject, clockMessageRegion.gameObject, false);
		timelineEvent.transform.SetAsFirstSibling();

		// Find tagged characters
		timelineEvent.ResetTaggedCharacters();
		DBNode taggedCharacterNode = GetNodeFromList(edge.Destination, dbAccess.nodes);
		// One DBUserData instance is reused: FromJsonOverwrite replaces only the fields present in
		// each nested node's JSON.
		DBUserData dbUserData = JsonUtility.FromJson<DBUserData>(taggedCharacterNode.Data);
		timelineEvent.taggedCharacters.Add(GameWorld.GameState.GetCharacterByID(dbUserData.gameID));

		for (int j = 0; j < dbAccess.edges.Count; j++)
		{
			// The reference comparison skips the edge this element is being built from.
			if (dbAccess.edges[j].Origin == eventNode.Id && (object)dbAccess.edges[j] != (object)edge &&
				dbAccess.edges[j].EdgeType == 2)
			{
				DBNode nestedNode = GetNodeFromList(dbAccess.edges[j].Destination, dbAccess.nodes);
				JsonUtility.FromJsonOverwrite(nestedNode.Data, dbUserData);
				timelineEvent.taggedCharacters.Add(GameWorld.GameState.GetCharacterByID(dbUserData.gameID));
				processedEdgeList.Add(dbAccess.edges[j].Id);
			}
		}

		// Update event
		timelineEvent.Populate(edge.Timestamp, eventNode);

		timelineEvent.UpdateTimeText(edge.Timestamp);

		// Slide + fade
		timelineEvent.FadeIn();
		UILiveFeedElement element = timelineEvent.GetComponent<UILiveFeedElement>();
		element.Init();
		element.appearTimer = 2.5f;

		return element;
	}

	/// <summary>
	/// Returns null when enableLiveFeedPosts is off, before taking a pooled instance. An empty
	/// spreadsheetKey means the source is a character, using its display name; otherwise a location
	/// name is looked up from the key.
	/// </summary>
	private UILiveFeedElement AddTimelineJobAdvert(DBNode postNode, DBEdge edge, DBAccess dbAccess, int timelineIndex, BetterList<int> processedEdgeList)
	{
		DBJobAdvertData jobAdvertData = JsonUtility.FromJson<DBJobAdvertData>(postNode.Data);

		// Find source node - note that the field will be 'validated' as either a valid character ID or not
		DBNode sourceNode = GetNodeFromList(edge.Destination, dbAccess.nodes);
		DBLocationData locationData = JsonUtility.FromJson<DBLocationData>(sourceNode.Data);
		//Check for valid spreadsheet key parameter. Assume character
		if(GameDebug.enableLiveFeedPosts == false)
        { 
			return null;
        }
		int gameId = -1;
		string displayName = string.Empty;
		if (string.IsNullOrEmpty(locationData.spreadsheetKey))
		{
			DBUserData dbUserData = JsonUtility.FromJson<DBUserData>(sourceNode.Data);
			gameId = dbUserData.gameID;
			displayName = GameWorld.GameState.GetCharacterByID(dbUserData.gameID).GetDisplayName();
		}
		else
		{
			gameId = locationData.gameID;
			displayName = LocationHelper.GetLocationNameFromKey(locationData.spreadsheetKey);
		}

		Job parentJob = GameWorld.GameState.GetJobByID(jobAdvertData.jobId);

		// Instantiate and populate post prefab
		UISocialTimelineJobAdvert timelineJobAdvert = ObjectPool.Instantiate(timelineJobAdvertPrefab.gameObject).GetComponent<UISocialTimelineJobAdvert>();
		SceneToolbox.SetParent(timelineJobAdvert.gameObject, clockMessageRegion.gameObject, false);
		timelineJobAdvert.transform.SetAsFirstSibling();
		
		// Uppercases only the first letter: "harbour cafe" becomes "Harbour cafe".
		if(char.IsLower(displayName[0]))
        {
			char[] titleArray = displayName.ToCharArray();
			titleArray[0] = char.ToUpper(titleArray[0]);
			displayName = new string(titleArray);
		}
		
		timelineJobAdvert.Populate(null, gameId, displayName, edge.Timestamp, jobAdvertData.text, parentJob, jobAdvertData.shift, jobAdvertData.occupationKey, jobAdvertData.locationTownKey);
		timelineJobAdvert.UpdateTimeText(edge.Timestamp);

		// Slide + fade
		timelineJobAdvert.FadeIn();
		UILiveFeedElement element = timelineJobAdvert.GetComponent<UILiveFeedElement>();
		element.appearTimer = 2f;
		element.Init();
		return element;
	}

	/// <summary>
	/// Returns null for place-of-interest characters. It also returns null when enableLiveFeedPosts
	/// is off, though only after any tag edge has been marked processed.
	/// </summary>
	private UILiveFeedElement AddTimelinePost(DBNode postNode, DBEdge edge, DBAccess dbAccess, int timelineIndex, BetterList<int> processedEdgeList)
	{
		DBPostData postData = JsonUtility.FromJson<DBPostData>(postNode.Data);

		// Find source node - note that the field will be 'validated' as either a valid character ID or not
		DBNode sourceNode = GetNodeFromList(edge.Destination, dbAccess.nodes);
		DBUserData dbUserData = JsonUtility.FromJson<DBUserData>(sourceNode.Data);
		Character localCharacter = GameWorld.GameState.GetCharacterByID(dbUserData.gameID);
		if (GameWorld.GameState.IsPlaceOfInterestCharacter(dbUserData.gameID))
		{
			return null;
		}

		// Look for tagged edge
		// It is presumed that there will be only one tagged character but the loop structure remains in place nonetheless for possible later expansion into multiple tags
		string postMessage = postData.text;
		DBUserData dbTagUserData = null;
		int tagIndex = 0;
		for (int j = 0; j < dbAccess.edges.Count; j++)
		{
			// Only the first type-2 edge from the post is used because of the break, so tagKey is
			// always "tag1".
			if (dbAccess.edges[j].Origin == postNode.Id && dbAccess.edges[j].EdgeType == 2)
			{
				if (dbTagUserData == null)
				{
					dbTagUserData = new DBUserData();
				}

				// Tag user
				DBNode nestedNode = GetNodeFromList(dbAccess.edges[j].Destination, dbAccess.nodes);
				JsonUtility.FromJsonOverwrite(nestedNode.Data, dbTagUserData);

				// Character.GetDisplayName() returns <First Name> <Old Nickname> (<old nickname>)
				// Instead we want something like either <First Name> or <First Name> (<nickname>) depending on relationship levels
				string tagText = string.Empty;
				string tagKey = string.Format("tag{0}", tagIndex + 1);
				Character targetCharacter = GameWorld.GameState.GetCharacterByID(dbTagUserData.gameID);
				CharacterRelationship rel = localCharacter.Relationships.GetRelationshipWithCharacter(dbTagUserData.gameID);
				// Partners, and friends with non-zero level, are tagged by first name; anyone else
				// by full display name.
				if (rel.relationshipType == CharacterRelationshipType.Partner ||
					(rel.relationshipType == CharacterRelationshipType.Friend && rel.level != 0))
				{
					tagText = targetCharacter.firstName;
				}
				else
				{
					tagText = targetCharacter.GetDisplayName();
				}
				// Example: "Lunch with @tag1" becomes "Lunch with
				// <b><color=red><link=tag1>Sam</link></color></b>".
				postMessage = postMessage.Replace(string.Format("@{0}", tagKey), string.Format("<b><color=red><link={0}>{1}</link></color></b>", tagKey, tagText));
				tagIndex++;
				processedEdgeList.Add(dbAccess.edges[j].Id);
				break;
			}
		}

		// Instantiate and populate post prefab
		if (GameDebug.enableLiveFeedPosts == false)
		{
			return null;
		}

		UISocialTimelineCharacterPost timelinePost = ObjectPool.Instantiate(timelinePostPrefab.gameObject).GetComponent<UISocialTimelineCharacterPost>();
		SceneToolbox.SetParent(timelinePost.gameObject, clockMessageRegion.gameObject, false);
		timelinePost.transform.SetAsFirstSibling();
		timelinePost.Populate(null, dbUserData.gameID, localCharacter.GetDisplayName(), edge.Timestamp, postMessage);

		timelinePost.UpdateTimeText(edge.Timestamp);
		if (dbTagUserData != null)
		{
			timelinePost.SetTaggedCharacter(dbTagUserData.gameID);
		}

		// Slide + fade
		timelinePost.FadeIn();
		UILiveFeedElement element = timelinePost.GetComponent<UILiveFeedElement>();
		element.appearTimer = 2f;
		// Invoked by the element after its fade-out and before it returns to the pool, so attached
		// picture content goes back to the pool with it.
		element.onCompleted = feedElement =>
		{
			foreach (UITimelinePictureContent content in feedElement.GetComponentsInChildren<UITimelinePictureContent>())
			{
				ObjectPool.Destroy(content.gameObject);
			}
		};
		// Init leaves appearTimer untouched, so the values set around it stand;
		// DoLiveFeedIntroTransition reads the total later.
		element.Init();

		float animTimeScale = 20f;
		// Text taller than 25 units adds (height - 25) / 20 seconds: height 85 gives 3, so
		// appearTimer becomes 5.
		float lengthOfTextScale = Mathf.Clamp((timelinePost.mainText.rectTransform.rect.height - 25f)/ animTimeScale, 0f, Mathf.Infinity);
		element.appearTimer += lengthOfTextScale * 1f;

		// Get any comment
		for (int j = dbAccess.edges.Count - 1; j >= 0; j--)
		{
			// Each type-4 edge from the post adds one second of hold time, even if
			// AddCommentToPost ends up adding nothing.
			if (dbAccess.edges[j].Origin == postNode.Id && dbAccess.edges[j].EdgeType == 4)
			{
				AddCommentToPost(postNode, dbAccess.edges[j], dbAccess, timelinePost);
				processedEdgeList.Add(dbAccess.edges[j].Id);
				element.appearTimer += 1f;
			}
		}

		return element;
	}

	/// <summary>
	/// The sender is the first type-1 edge leaving the comment node. With no sender, or no
	/// commentControl on the post, no comment element is created. A coin is shown only for a
	/// positive reward.
	/// </summary>
	private void AddCommentToPost(DBNode postNode, DBEdge commentEdge, DBAccess dbAccess, UISocialTimelineEntry post)
	{
		DBNode commentNode = GetNodeFromList(commentEdge.Destination, dbAccess.nodes);
		DBRewardCommentData comment = JsonUtility.FromJson<DBRewardCommentData>(commentNode.Data);

		DBNode commentSenderNode = null;
		for (int j = 0; j < dbAccess.edges.Count; j++)
		{
			if (dbAccess.edges[j].EdgeType == 1 && dbAccess.edges[j].Origin == commentNode.Id)
			{
				commentSenderNode = GetNodeFromList(dbAccess.edges[j].Destination, dbAccess.nodes);
				break;
			}
		}

		if (commentSenderNode != null)
		{
			DBUserData commentUserData = JsonUtility.FromJson<DBUserData>(commentSenderNode.Data);

			if (post.commentControl == null)
			{
				return;
			}

			// Add comment to existing post
			UISocialTimelineComment timelineComment = ObjectPool.Instantiate(timelineCommentPrefab.gameObject).GetComponent<UISocialTimelineComment>();
			post.commentControl.AddComment(timelineComment);
			timelineComment.Populate(commentUserData.gameID, commentEdge.Timestamp, comment.text, commentNode.Id);
			timelineComment.UpdateTimeText(commentEdge.Timestamp);

			if (comment.rewardCoins > 0)
			{
				timelineComment.ShowCoin(comment.rewardCoins);
			}
		}
	}

	/// <summary>
	/// Linear search by Id; returns the first match, or null when none matches.
	/// </summary>
	private DBNode GetNodeFromList(int nodeID, List<DBNode> nodes)
	{
		for (int i = 0; i < nodes.Count; i++)
		{
			if (nodes[i].Id == nodeID)
			{
				return nodes[i];
			}
		}

		return null;
	}

	private string GetNotificationText(SimulationEventType eventType, int numEvents)
	{
		string feedback = string.Empty;
		string stem = string.Empty;
		switch (eventType)
		{
			case SimulationEventType.KittyfeedUpdate:
				stem = "#simui_KittyfeedUpdate";
				break;
			case SimulationEventType.PrivateMessage:
				stem = "#simui_PrivateMessage";
				break;
			case SimulationEventType.CharacterMoodChange:
				stem = "#simui_MoodChange";
				break;
			case SimulationEventType.LocationEvent:
				stem = "#simui_LocationEvent";
				break;
			case SimulationEventType.NewApplicationLetter:
				stem = "#simui_NewApplicationLetter";
				break;
			case SimulationEventType.NewAcquaintances:
				stem = "#simui_NewAcquaintance";
				break;
			case SimulationEventType.RentCollected:
				stem = "#simui_RentCollected";
				break;
		}

		if(eventType != SimulationEventType.RentCollected)
        {
			if (numEvents != 1)
			{
				stem += "s";
			}
		}

		feedback = GameText.GetString(stem).Replace("@numEvents", string.Format("{0}", numEvents));

		return feedback;
	}

	#endregion

	private void OnDestroy()
    {
		// Mirrors Populate's subscriptions; the controller is null-checked because it may already
		// be gone during teardown.
		GameWorld.GameTime.HourChanged -= OnGameTimeHourChanged;
        
		if (gameSimulationController != null)
		{
			gameSimulationController.gameSimulation.OnResetSimulationUpdate -= OnResetSimulationUpdate;
		}
		GameWorld.GameState.gameSimulation.SocialTimelineChanged -= OnTimelineUpdated;
	}
}
