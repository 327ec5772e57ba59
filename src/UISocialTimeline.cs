/*
 * Shows a paged social feed of posts, events, job adverts and location posts read from the game
 * database through DBAccess, rebuilding pooled UI items inside a scroll view whenever
 * UpdateTimeline runs. Populate must run first: it sets up the item pools, the DBAccess instance
 * and the update filter, then loads the newest page. Filter changes, the paging and refresh
 * buttons and character minimizing all lead into UpdateTimeline with an update type that picks the
 * time window and the page offset. While real-time updating is on, the simulation's
 * SocialTimelineChanged event triggers Latest updates. These only count new posts once the user
 * has scrolled or paged away from the top, and Update refreshes the relative post times every few
 * game minutes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

public class UISocialTimeline : MonoBehaviour 
{
    /// <summary>
    /// Page size for a normal timeline update. The page offset passed to the database is this value
    /// times pagesAwayFromLatest, so page 2 skips 100 entries. The job advert filter uses 10
    /// instead.
    /// </summary>
    const int MAX_ENTRIES_ON_DISPLAY = 50;
    /// <summary>
    /// Game-time minutes that must pass, measured against lastTimePostTimeUpdated, before Update
    /// rewrites the "x hours ago" text on visible items.
    /// </summary>
    const int minutesBeforeRealtimePostTimeUpdate = 5;

    public GameObject timelinePostPrefab;
    public GameObject timelineEventPrefab;
    public UISocialTimelineComment commentPrefab;
    public GameObject timelineJobAdvertPrefab;
    public GameObject timelineLocationPostPrefab;
    public RectTransform scrollViewContentRT;
    public ScrollRect scrollRect;
    public Button refreshButton;
    public Button loadNewerPostsButton;
    public Button loadOlderPostsButton;
    public UIPip newPostCountPip;

    private UISocialTimelinePicturePrefabs picturePrefabs = null;

    /// <summary>
    /// Set only through SetUpdateInRealTime, which also subscribes or unsubscribes
    /// OnTimelineUpdated, so the flag and the event subscription stay in step.
    /// </summary>
    private bool updateInRealTime = false;

    /// <summary>
    /// Tracked each frame by Update from the content's scroll offset. UpdateTimeline uses it to
    /// decide whether a Latest update may rebuild the list or should only count new posts.
    /// </summary>
    private bool scrolledAwayFromTop = false;
    /// <summary>
    /// Number of updates newer than lastTimeUpdated that are not yet shown. While it is above zero,
    /// Newer and Current updates cap their end time at latestTimeBeforeNewPostCount.
    /// </summary>
    private int newPostCount = 0;

    /// <summary>
    /// Once set by a Latest update, it stays set so later Latest updates only count posts. Only
    /// RefreshButtonPressed clears it.
    /// </summary>
    private bool updateNewPostCountOnly = false;

    /// <summary>
    /// One pool per item type. ResetPool returns every pooled item before each rebuild, and the Add
    /// methods take items back out in display order.
    /// </summary>
    private ItemPool<UISocialTimelineCharacterPost> socialPostPool = new ItemPool<UISocialTimelineCharacterPost>();
    private ItemPool<UISocialTimelineEvent> socialEventPool = new ItemPool<UISocialTimelineEvent>();
    private ItemPool<UISocialTimelineComment> socialCommentPool = new ItemPool<UISocialTimelineComment>();
    private ItemPool<UISocialTimelineJobAdvert> socialJobAdPool = new ItemPool<UISocialTimelineJobAdvert>();
    private ItemPool<UISocialTimelineLocationPost> socialLocationPostPool = new ItemPool<UISocialTimelineLocationPost>();

    /// <summary>
    /// Zero is the newest page. The Older button increments it, Newer decrements it down to a floor
    /// of zero, and a Current update steps it back while the page it points at is empty.
    /// </summary>
    private int pagesAwayFromLatest = 0;

    /// <summary>
    /// Database IDs whose edges the timeline shows. When updateAllCharacters is true,
    /// UpdateTimeline rebuilds it from couples, old couples, buildings and places of interest.
    /// Otherwise the caller fills it through Populate, AddIncludedCharacter and
    /// SetCharacterMinimized.
    /// </summary>
    private BetterList<int> includedCharacterList = new BetterList<int>();
    /// <summary>
    /// IDs the user has collapsed. SetCharacterMinimized keeps an ID out of includedCharacterList
    /// while it is here, and the all-characters rebuild skips minimized members of current couples.
    /// </summary>
    private BetterList<int> minimizedCharacterList = new BetterList<int>();

    private bool updateAllCharacters = false;

    /// <summary>
    /// Query options handed to DBAccess.DoTimelineUpdate. Populate sets the edge options,
    /// UpdateFiltering sets the node options, and UpdateTimeline switches useEdgeType on for a
    /// timeline that lists more than one specific character.
    /// </summary>
    private DBTimelineUpdateFilter timelineUpdateFilter = new DBTimelineUpdateFilter();
    private BetterList<string> nodeDataSearchList = new BetterList<string>();
    private BetterList<int> nodeTypeFilterList = new BetterList<int>();

    private DBAccess dbAccess;
    

    public Action onClosePressed = null;

    /// <summary>
    /// Game time plus one second, recorded at the end of each full Latest rebuild. It is the start
    /// of the window for new-post counting and the threshold above which items fade in.
    /// </summary>
    private DateTime lastTimeUpdated = DateTime.MinValue;
    /// <summary>
    /// Newest edge timestamp from the last full Latest rebuild. It starts at MaxValue, so no
    /// end-time cap applies before the first rebuild.
    /// </summary>
    private DateTime latestTimeBeforeNewPostCount = DateTime.MaxValue;
    private DateTime lastTimePostTimeUpdated = DateTime.MinValue;

    /// <summary>
    /// Bounds of the AuthoredBy and Tagged edge timestamps on the current page. They are reset to
    /// opposite extremes before each rebuild so that the first edge sets both, and the earliest one
    /// decides whether older posts exist.
    /// </summary>
    private DateTime latestTimeOnTimeline = DateTime.MinValue;
    private DateTime earliestTimeOnTimeline = DateTime.MaxValue;

    /// <summary>
    /// When false, Latest updates only count new posts instead of rebuilding. RefreshButtonPressed
    /// sets it back to true.
    /// </summary>
    private bool autoUpdateTimelineEntries = true;
    public UIFilterChanger filterChanger;
    private TimelineFilterType filterType;

    public int NewPostCount
    {
        get { return newPostCount; }
    }
    
    public GameObject seperator;
    public GameObject seperatorPlaceHolder;
    public GameObject filtersObject;
    public GameObject jobAdvertFilter;
    public GameObject[] moodFilters;
    private BetterList<GameObject> pictureContentList = new BetterList<GameObject>();

    /// <summary>
    /// Passing null sets the timeline up for all characters rather than for one.
    /// </summary>
    public void Populate()
    {
        Populate(null);
    }

    void OnEnable()
    {
        // The filter changer is optional, so it is only repopulated when assigned.
        if (filterChanger != null)
        {
            filterChanger.Populate();
        }

        Refresh();
    }

    void OnDisable()
    {
        // The separator is hidden here because Refresh shows it only while this object is active
        // in the hierarchy.
        SceneToolbox.SetActive(seperator, false);
    }

    /// <summary>
    /// Resets the paging, scroll position and character selection, then loads the newest page. A
    /// non-null character starts a single-character timeline with only that ID included; null
    /// switches to the all-characters mode that UpdateTimeline rebuilds each time.
    /// </summary>
    public void Populate(Character firstCharacter)
    {
        socialPostPool.Setup(timelinePostPrefab);
        socialEventPool.Setup(timelineEventPrefab);
        socialCommentPool.Setup(commentPrefab);

        // Job advert and location post prefabs are optional. Without them those pools are never
        // set up, and the code that uses them checks the prefab or pool before adding items.
        if (timelineJobAdvertPrefab != null)
        {
            socialJobAdPool.Setup(timelineJobAdvertPrefab);
        }

        if (timelineLocationPostPrefab != null)
        {
            socialLocationPostPool.Setup(timelineLocationPostPrefab);
        }
 
        // Both paging buttons start hidden; UpdateTimeline shows them once it knows whether newer
        // or older pages exist.
        SceneToolbox.SetActive(loadNewerPostsButton.gameObject, false);
        SceneToolbox.SetActive(loadOlderPostsButton.gameObject, false);

        if(refreshButton != null)
        {
            SceneToolbox.SetActive(refreshButton.gameObject, false);
        }

        minimizedCharacterList.Clear();

        // DBAccess is created once and reused, because its edges and nodes lists hold the result
        // of the latest query that the Add methods read.
        if(dbAccess == null)
        {
            dbAccess = new DBAccess(GameWorld.GameState.database);
        }

        scrolledAwayFromTop = false;
 
        // Turns real-time updating off and drops the event subscription if it was on. A caller
        // that wants live updates must call SetUpdateInRealTime(true) after Populate.
        SetUpdateInRealTime(false);

        // With MinValue, a count-only Latest update counts every entry up to now until the first
        // full rebuild sets this value.
        lastTimeUpdated = DateTime.MinValue;

        // Normalized position (0, 1) is the top of the scroll view, where the newest entries sit.
        scrollRect.normalizedPosition = new Vector2(0.0f, 1.0f);

        pagesAwayFromLatest = 0;

        if (firstCharacter != null)
        {
            includedCharacterList.Clear();
            includedCharacterList.Add(firstCharacter.GetDatabaseID());

            minimizedCharacterList.Clear();

            updateAllCharacters = false;
        }
        else
        {
            updateAllCharacters = true;
        }
        
        // Setup timeline update filter.
        timelineUpdateFilter.useEdgeOrigin = true;
        // The filter is given includedCharacterList, the same field that the all-characters
        // rebuild and the minimize calls change, so later queries follow the current selection.
        timelineUpdateFilter.edgeOriginList = includedCharacterList;
        timelineUpdateFilter.useEdgeType = false;
        timelineUpdateFilter.edgeTypeList = new BetterList<int>();
        // The Interaction edge type only takes effect when useEdgeType is switched on for a
        // multi-character timeline in UpdateTimeline.
        timelineUpdateFilter.edgeTypeList.Add((int)DBEdgeType.Interaction);


        if (picturePrefabs == null)
        {
            picturePrefabs = GetComponent<UISocialTimelinePicturePrefabs>();

        }

        // Picture prefabs must be fetched before this call, because the rebuild calls ResetPool,
        // which calls picturePrefabs.Reset.
        UpdateTimeline(TimelineUpdateType.Latest);

        Refresh();

        if(filterChanger != null)
        {
            // Hooked up after the first load, so changes made through the filter changer always
            // rebuild a timeline that is already populated.
            filterChanger.filterChangedDelegate = FilterChangedDelegate;
        }
    }

    /// <summary>
    /// Shows the filter bar when job or mood filters are unlocked or the debug unlock is on;
    /// otherwise it hides the bar, its separator and the placeholder. For example, with only mood
    /// filters unlocked the job filter is hidden, the mood filters show and filtersAvailable
    /// becomes true.
    /// </summary>
    public void Refresh()
    {
        Progression playerProgression = GameWorld.GameState.player.progression;
        bool filtersAvailable = false;

        if (jobAdvertFilter != null)
        {
            SceneToolbox.SetActive(jobAdvertFilter, playerProgression.hasUnlockedJobFilters || GameDebug.unlockEverything);
            filtersAvailable |= playerProgression.hasUnlockedJobFilters;
        }

        if (moodFilters != null)
        {
            for (int i = 0; i < moodFilters.Length; i++)
            {
                SceneToolbox.SetActive(moodFilters[i], playerProgression.hasUnlockedMoodFilters || GameDebug.unlockEverything);
            }
            filtersAvailable |= playerProgression.hasUnlockedMoodFilters;
        }

        // The debug unlock also forces the bar itself to show, even when neither filter group is
        // unlocked.
        filtersAvailable |= GameDebug.unlockEverything;

        SceneToolbox.SetActive(filtersObject, filtersAvailable);
        SceneToolbox.SetActive(seperator, filtersAvailable && gameObject.activeInHierarchy);
        SceneToolbox.SetActive(seperatorPlaceHolder, filtersAvailable);
    }

    /// <summary>
    /// After the filter state is rebuilt, the timeline goes back to the top and page zero and does
    /// a full Latest reload with the new filter.
    /// </summary>
    void FilterChangedDelegate(TimelineFilterType filterType)
    {
        this.filterType = filterType;
        UpdateFiltering();
        RefreshButtonPressed();
    }

    public void BackButtonPressed()
    {
        if (onClosePressed != null)
        {
            onClosePressed();
        }
    }

    /// <summary>
    /// Turning auto-update back on reloads the newest entries straight away. That load is still
    /// count-only if updateNewPostCountOnly was set earlier.
    /// </summary>
    public void SetAutoUpdateEntries(bool autoUpdate)
    {
        autoUpdateTimelineEntries = autoUpdate;

        if (autoUpdate)
        {
            UpdateTimeline(TimelineUpdateType.Latest);
        }
    }

    /// <summary>
    /// A duplicate ID is ignored and causes no reload. A new one reloads the current page, and the
    /// Current update type steps back to an earlier page if this one comes back empty.
    /// </summary>
    public void AddIncludedCharacter(Character character)
    {
        if (includedCharacterList.Contains(character.GetDatabaseID()) == false)
        {
            includedCharacterList.Add(character.GetDatabaseID());

            UpdateTimeline(TimelineUpdateType.Current);
        }
    }

    /// <summary>
    /// Returns true when nothing is included yet or the timeline covers all characters. Otherwise
    /// it returns true only for characters not already included; for example, with included IDs {4,
    /// 7} and all-characters off, ID 7 gives false and ID 9 gives true.
    /// </summary>
    public bool IsSelectableCharacter(int characterID)
    {
        if (includedCharacterList.size > 0)
        {
            if (updateAllCharacters || includedCharacterList.Contains(characterID) == false)
            {
                return true;
            }

            return false;
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Keeps the two lists complementary for this ID. Minimizing adds it to minimizedCharacterList
    /// and removes it from includedCharacterList, and restoring does the reverse. Either way the
    /// current page is reloaded.
    /// </summary>
    public void SetCharacterMinimized(int characterID, bool minimized)
    {
        bool characterMinimized = minimizedCharacterList.Contains(characterID);

        if (minimized && characterMinimized == false)
        {
            minimizedCharacterList.Add(characterID);
        }
        else if(minimized == false && characterMinimized)
        {
            minimizedCharacterList.Remove(characterID);
        }

        bool characterIncluded = includedCharacterList.Contains(characterID);

        if (minimized && characterIncluded != false)
        {
            includedCharacterList.Remove(characterID);
        }
        else if (minimized == false && characterIncluded == false)
        {
            includedCharacterList.Add(characterID);
        }

        UpdateTimeline(TimelineUpdateType.Current);
    }

    /// <summary>
    /// Coroutine that restores the vertical scroll position after one frame, so a layout rebuilt
    /// during that frame does not move the user's view.
    /// </summary>
    private IEnumerator KeepPositionInTimelineAfterResize()
    {
        // Need to do this if characters are minimized to keept the current timeline position
        float normPos = scrollRect.verticalNormalizedPosition;

        yield return new WaitForEndOfFrame(); // you can also use WaitForFixedUpdate here

        scrollRect.verticalNormalizedPosition = normPos;
    }

    public bool IsCharacterMinimized(int characterID)
    {
        return minimizedCharacterList.Contains(characterID);
    }

    /// <summary>
    /// Only a real change of state does anything. On enabling, the handler is removed before it is
    /// added, so repeated enables cannot subscribe it twice, and the newest entries are loaded at
    /// once.
    /// </summary>
    public void SetUpdateInRealTime(bool update)
    {
        if(updateInRealTime != update)
        {
            updateInRealTime = update;

            if (updateInRealTime)
            {
                GameWorld.GameState.gameSimulation.SocialTimelineChanged -= OnTimelineUpdated;
                GameWorld.GameState.gameSimulation.SocialTimelineChanged += OnTimelineUpdated;
                UpdateTimeline(TimelineUpdateType.Latest);
            }
            else
            {
                GameWorld.GameState.gameSimulation.SocialTimelineChanged -= OnTimelineUpdated;
            }

            
        }
    }

    /// <summary>
    /// Gets the user back to live viewing: page zero, top of the list, new-post count cleared,
    /// count-only and auto-update overrides reset. The Latest update that follows therefore
    /// rebuilds the list instead of only counting.
    /// </summary>
    public void RefreshButtonPressed()
    {
        pagesAwayFromLatest = 0;
        newPostCount = 0;

        scrollRect.normalizedPosition = new Vector2(0.0f, 1.0f);
        scrolledAwayFromTop = false;
        updateNewPostCountOnly = false;

        autoUpdateTimelineEntries = true;

        UpdateTimeline(TimelineUpdateType.Latest);
    }

    public void NewerPostsButtonPressed()
    {
        // Clamped at zero, so pressing Newer on the newest page still reloads page zero.
        pagesAwayFromLatest = Mathf.Max(0, pagesAwayFromLatest - 1);

        // The scroll view is moved to the top and the flag cleared before the update, so the new
        // page is shown from its first entry.
        scrollRect.normalizedPosition = new Vector2(0.0f, 1.0f);

        scrolledAwayFromTop = false;

        UpdateTimeline(TimelineUpdateType.Newer);
    }

    public void OlderPostsButtonPressed()
    {
        // Each press moves one page further back. UpdateTimeline turns this into an offset of
        // entriesOnDisplay times the page count.
        pagesAwayFromLatest++;

        scrollRect.normalizedPosition = new Vector2(0.0f, 1.0f);

        scrolledAwayFromTop = false;

        UpdateTimeline(TimelineUpdateType.Older);
    }

    /// <summary>
    /// Each frame this keeps scrolledAwayFromTop in line with the real scroll offset. While live
    /// and auto-updating, it also refreshes post time text once at least five game minutes have
    /// passed since the last refresh.
    /// </summary>
    void Update()
    {
        if(scrolledAwayFromTop == false && IsLookingAtTopOfTimeline() == false)
        {
            scrolledAwayFromTop = true;
        }
        else if(scrolledAwayFromTop && IsLookingAtTopOfTimeline())
        {
            scrolledAwayFromTop = false;
        }

        if(updateInRealTime)
        {
            if(autoUpdateTimelineEntries)
            {
                DateTime currentDateTime = GameWorld.GameTime.CurrentDateTime;

                TimeSpan timePastFromLastPostTimeUpdated = currentDateTime - lastTimePostTimeUpdated;

                double minutesPassed = timePastFromLastPostTimeUpdated.TotalMinutes;

                if (minutesPassed >= minutesBeforeRealtimePostTimeUpdate)
                {
                    UpdatePostTimes(currentDateTime);
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds or counts timeline entries for the given update type. Latest either rebuilds page
    /// zero or, when the user is away from the top, only counts new updates for the refresh button
    /// and pip. Newer and Current rebuild the page given by pagesAwayFromLatest, with Current
    /// stepping back past empty pages. Every path ends by refreshing post times.
    /// </summary>
    void UpdateTimeline(TimelineUpdateType updateType)
    {
        // In all-characters mode the included list is rebuilt from game state on each update, so
        // characters that appear after Populate are picked up.
        if (updateAllCharacters)
        {
            includedCharacterList.Clear();

            for (int i = 0; i < GameWorld.GameState.couples.size; i++)
            {
                int character1 = GameWorld.GameState.couples[i].character1.GetDatabaseID();
                int character2 = GameWorld.GameState.couples[i].character2.GetDatabaseID();

                if (includedCharacterList.Contains(character1) == false && minimizedCharacterList.Contains(character1) == false)
                {
                    includedCharacterList.Add(character1);
                }

                if (includedCharacterList.Contains(character2) == false && minimizedCharacterList.Contains(character2) == false)
                {
                    includedCharacterList.Add(character2);
                }
            }

            // Old couple members are added whether or not they are in minimizedCharacterList.
            for (int i = 0; i < GameWorld.GameState.oldCouples.size; i++)
            {
                int character1 = GameWorld.GameState.oldCouples[i].character1.GetDatabaseID();
                int character2 = GameWorld.GameState.oldCouples[i].character2.GetDatabaseID();

                if (includedCharacterList.Contains(character1) == false)
                {
                    includedCharacterList.Add(character1);
                }

                if (includedCharacterList.Contains(character2) == false)
                {
                    includedCharacterList.Add(character2);
                }
            }

            // Buildings and place-of-interest characters are included so that their posts, such as
            // location posts, can match the edge-origin filter.
            for (int i = 0; i < GameWorld.GameState.map.buildings.size; i++)
            {
                includedCharacterList.Add(GameWorld.GameState.map.buildings[i].GetDatabaseID());
            }

            foreach (KeyValuePair<string, Character> p in GameWorld.GameState.placeOfInterestCharacters)
            {
                includedCharacterList.Add(p.Value.GetDatabaseID());
            }
        }

        // MinValue as the start means no lower bound: a rebuild takes the page purely from the
        // offset and count.
        DateTime fromTime = DateTime.MinValue;
        DateTime toTime = GameWorld.GameTime.CurrentDateTime + TimeSpan.FromSeconds(1.0); // Add a second to cover events added in the same second.

        int entriesOnDisplay = MAX_ENTRIES_ON_DISPLAY;
        bool countNewPostsOnly = false;

        if(updateType == TimelineUpdateType.Latest)
        {
            // Being scrolled down or on an older page makes this and every later Latest update
            // count-only until RefreshButtonPressed, so the page the user is reading is not
            // replaced.
            if (IsLookingAtTopOfTimeline() == false || pagesAwayFromLatest != 0)
            {
                updateNewPostCountOnly = true;
            }

            // Counting also applies when auto-update is off, or when the user is scrolled down and
            // new posts are already pending.
            if (autoUpdateTimelineEntries == false || updateNewPostCountOnly  || (scrolledAwayFromTop && newPostCount > 0))
            {
                fromTime = lastTimeUpdated;
                countNewPostsOnly = true;
            }
            
        }
        else if (updateType == TimelineUpdateType.Newer || updateType == TimelineUpdateType.Current)
        {
            // Example: the last full Latest rebuild showed entries up to 10:00 and three new posts
            // arrived at 10:05. A Newer page query then ends at 10:00, so those three posts stay
            // out of the pages until Refresh is pressed.
            if (newPostCount > 0)
            {
                // If we are updating the older timeline entries pool while the current timeline has a new post count > 0 then
                // make sure we dont update ahead of the latest entry time before pressing refresh (We want to keep the new post changes for the user).
                toTime = latestTimeBeforeNewPostCount;
            }
        }

        // If we are looking at the latest entries and theres new entries found clear the current timeline and refresh to the latest timeline udpate.
        if(countNewPostsOnly)
        {
            // Count new updates.
            newPostCount = dbAccess.CountTimelineUpdates(fromTime, toTime);
            
            // The refresh button and pip are only shown here. They are hidden again only by the
            // next full Latest rebuild.
            if(newPostCount > 0)
            {
                if(refreshButton != null)
                {
                    SceneToolbox.SetActive(refreshButton.gameObject, true);
                }

                if(newPostCountPip != null)
                {
                    newPostCountPip.SetPipCount(newPostCount);
                }
            }
        }
        else
        {
            // Edge-type filtering applies to a multi-character timeline that is not in
            // all-characters mode. The Add methods then also require every character on an item to
            // be included.
            if (updateAllCharacters == false && includedCharacterList.size > 1)
            {
                timelineUpdateFilter.useEdgeType = true;
            }
            else
            {
                timelineUpdateFilter.useEdgeType = false;
            }

            if (filterType == TimelineFilterType.JobAdverts)
            {
                entriesOnDisplay = 10;
            }

            // The offset skips whole pages, for example page 1 of job adverts skips 10 entries and
            // page 1 of a normal feed skips 50. The query result is read back through
            // dbAccess.edges and dbAccess.nodes.
            dbAccess.DoTimelineUpdate(fromTime, toTime, entriesOnDisplay, entriesOnDisplay * pagesAwayFromLatest, true, timelineUpdateFilter);

            if (updateType == TimelineUpdateType.Current)
            {
                // Example: on page 3, minimizing a character can leave that page empty, so the
                // query is repeated for pages 2, 1 and 0 until one returns edges or page zero is
                // reached.
                while (pagesAwayFromLatest > 0 && dbAccess.edges.Count == 0)
                {
                    pagesAwayFromLatest--;
                    dbAccess.DoTimelineUpdate(fromTime, toTime, entriesOnDisplay, entriesOnDisplay * pagesAwayFromLatest, true, timelineUpdateFilter);
                }
            }

            // All pooled items and picture content are released before the new page is built, so
            // nothing from the previous page stays visible.
            ResetPool();

            latestTimeOnTimeline = DateTime.MinValue;
            earliestTimeOnTimeline = DateTime.MaxValue;

            // IDs of edges already used by an item: tag and comment edges consumed by the Add
            // methods, plus each top-level edge. A Tagged edge that was already used as a post's
            // tag is not turned into a second item.
            BetterList<int> processedEdgeList = new BetterList<int>();
            // Sibling position for the next item, in the order the query returned the edges. It
            // counts each node handed to an Add method, including ones that method then declines
            // to show.
            int timelineIndex = 0;

            for (int i = 0; i < dbAccess.edges.Count; i++)
            {
                // Only authorship and tag edges start an item; comment edges are taken in by the
                // Add methods of their post or event.
                if (dbAccess.edges[i].EdgeType == (int)DBEdgeType.AuthoredBy || dbAccess.edges[i].EdgeType == (int)DBEdgeType.Tagged)
                {
                    if (processedEdgeList.Contains(dbAccess.edges[i].Id) == false)
                    {
                        DBNode node = GetNodeFromList(dbAccess.edges[i].Origin, dbAccess.nodes);

                        // Comment nodes appear only under their post, and Unknown nodes are
                        // skipped.
                        if (node.ObjectType != (int)DBObjectType.Unknown && node.ObjectType != (int)DBObjectType.Comment)
                        {
                            if(node.ObjectType == (int)DBObjectType.Post || node.ObjectType == (int)DBObjectType.SharedActivityPost)
                            {
                                AddTimelinePost(node, dbAccess.edges[i], dbAccess, timelineIndex, processedEdgeList);
                            }
                            else if(node.ObjectType == (int)DBObjectType.JobAdvert)
                            {
                                AddTimelineJobAdvert(node, dbAccess.edges[i], dbAccess, timelineIndex, processedEdgeList);
                            }
                            else
                            {
                                AddTimelineEvent(node, dbAccess.edges[i], dbAccess, timelineIndex, processedEdgeList);
                            }

                            processedEdgeList.Add(dbAccess.edges[i].Id);
                            timelineIndex++;
                        }
                    }

                    // Time bounds come from every AuthoredBy or Tagged edge on the page, including
                    // ones skipped above because they were already processed.
                    if(dbAccess.edges[i].Timestamp > latestTimeOnTimeline)
                    {
                        latestTimeOnTimeline = dbAccess.edges[i].Timestamp;
                    }

                    if (dbAccess.edges[i].Timestamp < earliestTimeOnTimeline)
                    {
                        earliestTimeOnTimeline = dbAccess.edges[i].Timestamp;
                    }
                }
            }

            // Update latest time at the end of the refresh.
            if(updateType == TimelineUpdateType.Latest)
            {
                // A full Latest rebuild shows everything up to now, so the pending count is
                // cleared and the newest shown time becomes the cap for later Newer and Current
                // queries.
                newPostCount = 0;
                latestTimeBeforeNewPostCount = latestTimeOnTimeline;

                if (refreshButton != null)
                {
                    SceneToolbox.SetActive(refreshButton.gameObject, false);
                }
            }

            // Check if we need to show the Load Older Posts Button.
            int posts = dbAccess.CountTimelineUpdates(DateTime.MinValue, earliestTimeOnTimeline - TimeSpan.FromSeconds(1.0));
            // The older button needs updates from before the earliest shown entry, one second
            // earlier so that entry does not count itself, and a full page of edges. A short page
            // means the end of the feed has been reached.
            bool showLoadOlderPosts = posts > 0 && dbAccess.edges.Count >= entriesOnDisplay;
            bool showLoadNewerPosts = pagesAwayFromLatest > 0;

            if (showLoadOlderPosts)
            {
                SceneToolbox.SetActive(loadOlderPostsButton.gameObject, true);
                // The older button moves to the end of the content and the newer button to the
                // start, so they frame the list of items.
                loadOlderPostsButton.GetComponent<RectTransform>().SetAsLastSibling();
            }
            else
            {
                SceneToolbox.SetActive(loadOlderPostsButton.gameObject, false);
            }

            if (showLoadNewerPosts)
            {
                SceneToolbox.SetActive(loadNewerPostsButton.gameObject, true);
                loadNewerPostsButton.GetComponent<RectTransform>().SetAsFirstSibling();
            }
            else
            {
                SceneToolbox.SetActive(loadNewerPostsButton.gameObject, false);
            }

            if(updateType == TimelineUpdateType.Latest)
            {
                // Taken after the rebuild so the next count-only query and the fade-in check start
                // just after this rebuild.
                lastTimeUpdated = GameWorld.GameTime.CurrentDateTime + TimeSpan.FromSeconds(1.0); // Add a second to cover events added in the same second.
            }
        }

        // Refreshes the time text on all active items and records this time, so Update waits
        // another five minutes before the next refresh.
        UpdatePostTimes(GameWorld.GameTime.CurrentDateTime + TimeSpan.FromSeconds(1.0));
    }

    /// <summary>
    /// Turns filterType into the node options on timelineUpdateFilter. The lists are cleared first
    /// so items from a previous filter do not build up.
    /// </summary>
    private void UpdateFiltering()
    {
        nodeDataSearchList.Clear();
        nodeTypeFilterList.Clear();

        if (filterType == TimelineFilterType.None)
        {
            timelineUpdateFilter.useNodeDataSearch = false;
            timelineUpdateFilter.useNodeFiltering = false;
        }
        else if (filterType == TimelineFilterType.JobAdverts)
        {
            timelineUpdateFilter.useNodeDataSearch = false;
            timelineUpdateFilter.useNodeFiltering = true;
            timelineUpdateFilter.useNotInNodeFiltering = false;
            timelineUpdateFilter.nodeFilterList = nodeTypeFilterList;
            // Filled after being handed to the filter, so the filter sees this entry through the
            // same list object.
            nodeTypeFilterList.Add((int)DBObjectType.JobAdvert);
        }
        else
        {   

            // Mood filters match a post's data against emoticon patterns. Good and Bad keep posts
            // that contain the strongest or the mild emoticon for their side. Neutral sets
            // useNotLikeNodeSearch to exclude all four of them.
            timelineUpdateFilter.useNodeDataSearch = true;
            timelineUpdateFilter.useNotLikeNodeSearch = false;
            timelineUpdateFilter.nodeDataSearchList = nodeDataSearchList;

            if (filterType == TimelineFilterType.GoodPosts)
            {
                // Each pattern puts % around the emoticon and after the "text" key, for example
                // "%text%" then the emoticon for a score of 1.0 then "%".
                nodeDataSearchList.Add(string.Format("%text%{0}%", EmoticonHelper.GetEmoticonForWeightedPostScore(1.0f)));
                nodeDataSearchList.Add(string.Format("%text%{0}%", EmoticonHelper.GetEmoticonForWeightedPostScore(0.5f)));
            }
            else if (filterType == TimelineFilterType.BadPosts)
            {
                nodeDataSearchList.Add(string.Format("%text%{0}%", EmoticonHelper.GetEmoticonForWeightedPostScore(-1.0f)));
                nodeDataSearchList.Add(string.Format("%text%{0}%", EmoticonHelper.GetEmoticonForWeightedPostScore(-0.5f)));
            }
            else if (filterType == TimelineFilterType.NeutralPosts)
            {
                timelineUpdateFilter.useNotLikeNodeSearch = true;

                nodeDataSearchList.Add(string.Format("%text%{0}%", EmoticonHelper.GetEmoticonForWeightedPostScore(1.0f)));
                nodeDataSearchList.Add(string.Format("%text%{0}%", EmoticonHelper.GetEmoticonForWeightedPostScore(0.5f)));
                nodeDataSearchList.Add(string.Format("%text%{0}%", EmoticonHelper.GetEmoticonForWeightedPostScore(-1.0f)));
                nodeDataSearchList.Add(string.Format("%text%{0}%", EmoticonHelper.GetEmoticonForWeightedPostScore(-0.5f)));

            }

            timelineUpdateFilter.useNodeFiltering = true;
            timelineUpdateFilter.useNotInNodeFiltering = false;
            timelineUpdateFilter.nodeFilterList = nodeTypeFilterList;
            nodeTypeFilterList.Add((int)DBObjectType.Post);
            nodeTypeFilterList.Add((int)DBObjectType.SharedActivityPost);

            if (filterType == TimelineFilterType.GoodPosts || filterType == TimelineFilterType.BadPosts)
            {
                nodeTypeFilterList.Add((int)DBObjectType.Comment);  //with PostNeedComment you can't tell if really good or only Yes or Really
            }
        }
    }

    /// <summary>
    /// Linear search by ID that returns null when no node matches. Callers read .Data from the
    /// result straight away.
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

    /// <summary>
    /// Only active pool items are updated, because inactive ones are not on the timeline.
    /// </summary>
    private void UpdatePostTimes (DateTime currentDateTime)
    {
        for (int i = 0; i < socialPostPool.itemPool.size; i++)
        {
            if (socialPostPool.itemPool[i].gameObject.activeSelf)
            {
                socialPostPool.itemPool[i].UpdateTimeText(currentDateTime);
            }
        }

        for (int i = 0; i < socialEventPool.itemPool.size; i++)
        {
            if (socialEventPool.itemPool[i].gameObject.activeSelf)
            {
                socialEventPool.itemPool[i].UpdateTimeText(currentDateTime);
            }
        }

        for (int i = 0; i < socialJobAdPool.itemPool.size; i++)
        {
            if (socialJobAdPool.itemPool[i].gameObject.activeSelf)
            {
                socialJobAdPool.itemPool[i].UpdateTimeText(currentDateTime);
            }
        }

        for (int i = 0; i < socialLocationPostPool.itemPool.size; i++)
        {
            if (socialLocationPostPool.itemPool[i].gameObject.activeSelf)
            {
                socialLocationPostPool.itemPool[i].UpdateTimeText(currentDateTime);
            }
        }

        lastTimePostTimeUpdated = currentDateTime;
    }

    /// <summary>
    /// Shown only with no filter or the job advert filter. The destination node may be a location
    /// or a character: if its data has no spreadsheet key it is read as user data and the
    /// character's display name is used, otherwise the location name from the key.
    /// </summary>
    private void AddTimelineJobAdvert(DBNode postNode, DBEdge edge, DBAccess dbAccess, int timelineIndex, BetterList<int> processedEdgeList)
    {
        if (filterType == TimelineFilterType.None || filterType == TimelineFilterType.JobAdverts)
        {
            DBJobAdvertData postNodeData = JsonUtility.FromJson<DBJobAdvertData>(postNode.Data);

            DBNode userNode = GetNodeFromList(edge.Destination, dbAccess.nodes);
            DBLocationData locationData = JsonUtility.FromJson<DBLocationData>(userNode.Data);

            int gameId = -1;
            string townName = string.Empty;

            // The same JSON is parsed twice, first as location data and then, if it has no
            // spreadsheet key, as user data.
            if(string.IsNullOrEmpty(locationData.spreadsheetKey))
            {
                DBUserData userData = JsonUtility.FromJson<DBUserData>(userNode.Data);

                gameId = userData.gameID;
                townName = GameWorld.GameState.GetCharacterByID(userData.gameID).GetDisplayName();
            }
            else
            {
                gameId = locationData.gameID;
                townName = LocationHelper.GetLocationNameFromKey(locationData.spreadsheetKey);
            }

            Job job = GameWorld.GameState.GetJobByID(postNodeData.jobId);

            UISocialTimelineJobAdvert jobAdvertItem = socialJobAdPool.GetItemFromPool();
            AddToTimeline(jobAdvertItem.gameObject, timelineIndex);

            //Capitalise the first letter of the town name
            if (char.IsLower(townName[0]))
            {
                char[] cs = townName.ToCharArray();
                cs[0] = char.ToUpper(cs[0]);
                townName = new string(cs);
            }

            jobAdvertItem.Populate(this, gameId, townName, edge.Timestamp, postNodeData.text, job, postNodeData.shift, postNodeData.occupationKey, postNodeData.locationTownKey);

            // Items fade in only in real-time mode and only for edges newer than the previous full
            // Latest rebuild, so entries that just arrived stand out.
            if (updateInRealTime)
            {
                if (edge.Timestamp > lastTimeUpdated)
                {
                    jobAdvertItem.FadeIn();
                }
            }
        }
    }

    /// <summary>
    /// Builds one character post or place-of-interest post with its tag link and comments. On a
    /// multi-character timeline the post is dropped when the poster or the tagged character is not
    /// included.
    /// </summary>
    private void AddTimelinePost (DBNode postNode, DBEdge edge, DBAccess dbAccess, int timelineIndex, BetterList<int> processedEdgeList)
    {
        DBPostData postNodeData = JsonUtility.FromJson<DBPostData>(postNode.Data);

        DBNode userNode = GetNodeFromList(edge.Destination, dbAccess.nodes);
        DBUserData userData = JsonUtility.FromJson<DBUserData>(userNode.Data);
        Character poster = GameWorld.GameState.GetCharacterByID(userData.gameID);

        bool addPostToTimeline = true;
        bool atLeastOneCharacterNotIncludedInFilter = false;

        string postText = postNodeData.text;
        DBUserData taggedUserData = null;

        // Tag numbering starts at zero, so the first Tagged edge replaces "@tag1".
        int tagIndex = 0;
        for (int i = 0; i < dbAccess.edges.Count; i++)
        {
            // Only the first Tagged edge from this post is handled, because the loop breaks after
            // it.
            if(dbAccess.edges[i].Origin == postNode.Id && dbAccess.edges[i].EdgeType == (int)DBEdgeType.Tagged)
            {
                if(taggedUserData == null)
                {
                    taggedUserData = new DBUserData();
                }

                DBNode taggedUserNode = GetNodeFromList(dbAccess.edges[i].Destination, dbAccess.nodes);
                // One DBUserData object is reused and overwritten from each tagged user's JSON.
                JsonUtility.FromJsonOverwrite(taggedUserNode.Data, taggedUserData);

                string tagName = string.Empty;

                string tagNameToReplace = string.Format("tag{0}", tagIndex + 1);

                Character taggedCharacter = GameWorld.GameState.GetCharacterByID(taggedUserData.gameID);
                CharacterRelationship relationship = null;

                if (poster.Relationships != null && GameWorld.GameState.DoesCharacterLiveInTown(taggedUserData.gameID))
                {
                    relationship = poster.Relationships.GetRelationshipWithCharacter(taggedUserData.gameID);
                }

                if (relationship != null)
                {
                    // Partners and friends whose level is not Average are shown by first name;
                    // everyone else, including characters with no relationship, by display name.
                    if (relationship.relationshipType == CharacterRelationshipType.Partner || (relationship.relationshipType == CharacterRelationshipType.Friend && relationship.level != FriendshipLevel.Average))
                    {
                        tagName = taggedCharacter.firstName;
                    }
                    else
                    {
                        tagName = taggedCharacter.GetDisplayName();
                    }
                }
                else
                {
                    tagName = taggedCharacter.GetDisplayName();
                }

                // For example "@tag1" becomes bold red text linked to "tag1" that shows the chosen
                // name. Every occurrence of "@tag1" is replaced.
                postText = postText.Replace(string.Format("@{0}", tagNameToReplace), string.Format("<b><color=red><link={0}>{1}</link></color></b>", tagNameToReplace, tagName));
                tagIndex++;

                // Marking the tag edge as processed stops the main loop from building a separate
                // item for it.
                processedEdgeList.Add(dbAccess.edges[i].Id);

                if(timelineUpdateFilter.useEdgeType)
                {
                    if(includedCharacterList.Contains(poster.GetDatabaseID()) == false || includedCharacterList.Contains(taggedCharacter.GetDatabaseID()) == false)
                    {
                        addPostToTimeline = false;
                        atLeastOneCharacterNotIncludedInFilter = true;
                    }
                }
                    
                break;
            }
        }

        BetterList<UISocialTimelineComment> commentsToAdd = new BetterList<UISocialTimelineComment>();

        if(atLeastOneCharacterNotIncludedInFilter == false)
        {
            // Comment edges are walked from the last to the first, so comments are collected in
            // reverse of the edge order. Each one is marked processed even when no comment object
            // is returned.
            for (int i = dbAccess.edges.Count - 1; i >= 0; i--)
            {
                if (dbAccess.edges[i].Origin == postNode.Id && dbAccess.edges[i].EdgeType == (int)DBEdgeType.Comment)
                {
                    UISocialTimelineComment comment = GetCommentForPost(postNode, dbAccess.edges[i], dbAccess, !addPostToTimeline);

                    if (comment != null)
                    {
                        commentsToAdd.Add(comment);
                    }

                    processedEdgeList.Add(dbAccess.edges[i].Id);
                }
            }
        }

        // Double check we want to add the post to the timeline if its destination is a place of interest.

        if (addPostToTimeline || (commentsToAdd.Count > 0 && atLeastOneCharacterNotIncludedInFilter == false))
        {
            UISocialTimelinePost postAdded = null;

            // Posts by place-of-interest characters become location posts, but only if a location
            // prefab is set; otherwise postAdded stays null and nothing is shown.
            if (GameWorld.GameState.IsPlaceOfInterestCharacter(userData.gameID)) // If you add characters to the POIs mean sure to do it here too
            {
                if(timelineLocationPostPrefab != null)
                {
                    UISocialTimelineLocationPost locationPost = socialLocationPostPool.GetItemFromPool();
                    postAdded = locationPost;

                    string placeOfInterest = string.Empty;

                    // Finds the place-of-interest key for this character; if more than one key
                    // matches, the last one wins.
                    foreach (var p in GameWorld.GameState.placeOfInterestCharacters)
                    {
                        if (p.Value.GetCharacterID() == userData.gameID)
                        {
                            placeOfInterest = p.Key;
                        }
                    }

                    locationPost.Populate(this, LocationHelper.GetSpriteNameForLocation(placeOfInterest), GameText.Hardcoded("the " + GameText.GetString(placeOfInterest)), edge.Timestamp, postText);
                }
            }
            else
            {
                UISocialTimelineCharacterPost characterPost = socialPostPool.GetItemFromPool();
                postAdded = characterPost;

                 characterPost.Populate(this, userData.gameID, poster.GetDisplayName(), edge.Timestamp, postText);

                if(taggedUserData != null)
                {
                    characterPost.SetTaggedCharacter(taggedUserData.gameID);
                }
            }

            if (postAdded != null)
            {
                AddToTimeline(postAdded.gameObject, timelineIndex);

                if (updateInRealTime)
                {
                    if (edge.Timestamp > lastTimeUpdated)
                    {
                        postAdded.FadeIn();
                    }
                }

                // A content ID of zero means the post has no picture.
                if(postNodeData.contentID != 0)
                {
                    SetupTimelinePostContent(postAdded, postNodeData.contentID);
                }

                // Comments are attached after the post is placed; a post type without a comment
                // control shows none of them.
                if(postAdded.commentControl != null)
                {
                    for (int i = 0; i < commentsToAdd.Count; i++)
                    {
                        postAdded.commentControl.AddComment(commentsToAdd[i]);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Events are shown only with no filter. The authoring character comes first in
    /// taggedCharacters, then any other tagged characters. Their tag edges are marked processed so
    /// they do not become separate items.
    /// </summary>
    private void AddTimelineEvent (DBNode eventNode, DBEdge edge, DBAccess dbAccess, int timelineIndex, BetterList<int> processedEdgeList)
    {
        if(filterType == TimelineFilterType.None)
        {
            UISocialTimelineEvent eventItem = socialEventPool.GetItemFromPool();
            eventItem.ResetTaggedCharacters();

            DBNode userNode = GetNodeFromList(edge.Destination, dbAccess.nodes);
            DBUserData userData = JsonUtility.FromJson<DBUserData>(userNode.Data);

            eventItem.taggedCharacters.Add(GameWorld.GameState.GetCharacterByID(userData.gameID));

            for (int i = 0; i < dbAccess.edges.Count; i++)
            {
                if (dbAccess.edges[i].Origin == eventNode.Id && dbAccess.edges[i] != edge && dbAccess.edges[i].EdgeType == (int)DBEdgeType.Tagged)
                {
                    userNode = GetNodeFromList(dbAccess.edges[i].Destination, dbAccess.nodes);
                    JsonUtility.FromJsonOverwrite(userNode.Data, userData);

                    eventItem.taggedCharacters.Add(GameWorld.GameState.GetCharacterByID(userData.gameID));

                    processedEdgeList.Add(dbAccess.edges[i].Id);
                }
            }

            bool addEventToTimeline = true;
            // On a multi-character timeline an event needs at least two characters, and both of
            // the first two must be included; for example, an event tagging IDs 4 and 9 while only
            // 4 and 7 are included is dropped.
            if (timelineUpdateFilter.useEdgeType)
            {
                if (eventItem.taggedCharacters.size < 2)
                {
                    addEventToTimeline = false;
                }
                else
                {
                    if (includedCharacterList.Contains(eventItem.taggedCharacters[0].GetDatabaseID()) == false || includedCharacterList.Contains(eventItem.taggedCharacters[1].GetDatabaseID()) == false)
                    {
                        addEventToTimeline = false;
                    }
                }
            }

            if (addEventToTimeline)
            {
                AddToTimeline(eventItem.gameObject, timelineIndex);

                // Populated after it is placed on the timeline under the content object.
                eventItem.Populate(edge.Timestamp, eventNode);

                if (updateInRealTime)
                {
                    if (edge.Timestamp > lastTimeUpdated)
                    {
                        eventItem.FadeIn();
                    }
                }

                for (int i = dbAccess.edges.Count - 1; i >= 0; i--)
                {
                    if (dbAccess.edges[i].Origin == eventNode.Id && dbAccess.edges[i].EdgeType == (int)DBEdgeType.Comment)
                    {
                        // eventItem is turned into a bool through the UnityEngine.Object implicit
                        // conversion, true while the object exists, so the filter check runs for
                        // event comments.
                        UISocialTimelineComment comment = GetCommentForPost(eventNode, dbAccess.edges[i], dbAccess, eventItem);
                        eventItem.commentControl.AddComment(comment);

                        processedEdgeList.Add(dbAccess.edges[i].Id);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds a comment UI item from a reward comment edge, or returns null. It returns null when
    /// the filter rejects the comment or when no AuthoredBy edge names its author in the current
    /// query result.
    /// </summary>
    private UISocialTimelineComment GetCommentForPost (DBNode postNode, DBEdge commentEdge, DBAccess dbAccess, bool checkFilter)
    {
        DBNode rewardNode = GetNodeFromList(commentEdge.Destination, dbAccess.nodes);
        DBRewardCommentData rewardNodeData = JsonUtility.FromJson<DBRewardCommentData>(rewardNode.Data);

        string rewardCommentText = rewardNodeData.text;

        bool addCommentToTimeline = true;

        if (checkFilter)
        {
            // Good and Bad keep a comment only if it holds one of their two emoticons; Neutral and
            // JobAdverts drop every comment. With no filter every comment is kept.
            if (filterType == TimelineFilterType.GoodPosts)
            {
                if (rewardCommentText.Contains(EmoticonHelper.HappyEmoticon()) == false &&
                    rewardCommentText.Contains(EmoticonHelper.VeryHappyEmoticon()) == false)
                {
                    addCommentToTimeline = false;
                }
            }
            else if (filterType == TimelineFilterType.NeutralPosts)
            {
                addCommentToTimeline = false;
            }
            else if (filterType == TimelineFilterType.BadPosts)
            {
                if (rewardCommentText.Contains(EmoticonHelper.UnhappyEmoticon()) == false &&
                    rewardCommentText.Contains(EmoticonHelper.VeryUnhappyEmoticon()) == false)
                {
                    addCommentToTimeline = false;
                }
            }
            else if (filterType == TimelineFilterType.JobAdverts)
            {
                addCommentToTimeline = false;
            }
        }

        if (addCommentToTimeline)
        {
            DBNode userNode = null;

            for (int i = 0; i < dbAccess.edges.Count; i++)
            {
                // The author is the destination of the first AuthoredBy edge from the reward node;
                // later matches are ignored.
                if (dbAccess.edges[i].EdgeType == (int)DBEdgeType.AuthoredBy && dbAccess.edges[i].Origin == rewardNode.Id)
                {
                    userNode = GetNodeFromList(dbAccess.edges[i].Destination, dbAccess.nodes);
                    break;
                }
            }

            if (userNode != null)
            {
                DBUserData userData = JsonUtility.FromJson<DBUserData>(userNode.Data);

                UISocialTimelineComment comment = socialCommentPool.GetItemFromPool();

                comment.socialTimeline = this;
                comment.Populate(userData.gameID, commentEdge.Timestamp, rewardCommentText, rewardNode.Id);

                // A coin badge is shown only for a positive reward.
                if(rewardNodeData.rewardCoins > 0)
                {
                    comment.ShowCoin(rewardNodeData.rewardCoins);
                }

                return comment;
            }
        }

        return null;
    }

    /// <summary>
    /// Adds a pooled picture under the parent of the post's main text. It is tracked in
    /// pictureContentList so that ResetPool destroys it on the next rebuild.
    /// </summary>
    private void SetupTimelinePostContent(UISocialTimelinePost postItem, int contentID)
    {
        if (contentID != 0)
        {
            TimelinePicture pictureContent = GameWorld.GameState.GetDatabasePictureContent(contentID);

            if (pictureContent != null)
            {
                GameObject pictureContentGameObject = ObjectPool.Instantiate(picturePrefabs.pictureContentPrefab);

                SceneToolbox.SetParent(pictureContentGameObject, postItem.mainText.transform.parent.gameObject, false);

                UITimelinePictureContent timelinePictureContent = pictureContentGameObject.GetComponent<UITimelinePictureContent>();

                timelinePictureContent.Populate(pictureContent, true);

                pictureContentList.Add(pictureContentGameObject);
            }
        }
    }

    /// <summary>
    /// Places a pooled item under the scroll content at the given sibling index. The local position
    /// is kept rather than the world position, and the scale is reset to one.
    /// </summary>
    private void AddToTimeline(GameObject go, int timelineIndex)
    {
        SceneToolbox.SetActive(go, true);
        SceneToolbox.SetParent(go, scrollViewContentRT.gameObject, false);
        go.GetComponent<RectTransform>().SetSiblingIndex(timelineIndex);
        go.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Clears comments from post, event and location items, destroys picture content, then returns
    /// every item to its pool. It must run before a page is rebuilt so that items can be taken from
    /// the pools again.
    /// </summary>
    private void ResetPool ()
    {
        // Reset pool.
        for(int i = 0; i < socialPostPool.itemPool.size; i++)
        {
            socialPostPool.itemPool[i].RemoveAllComments();
        }

        for (int i = 0; i < socialEventPool.itemPool.size; i++)
        {
            socialEventPool.itemPool[i].RemoveAllComments();
        }

        for (int i = 0; i < socialLocationPostPool.itemPool.size; i++)
        {
            socialLocationPostPool.itemPool[i].RemoveAllComments();
        }

        for(int i = 0; i < pictureContentList.size; i++)
        {
            ObjectPool.Destroy(pictureContentList[i]);
        }

        pictureContentList.Clear();

        socialPostPool.ResetPool();
        socialEventPool.ResetPool();
        socialJobAdPool.ResetPool();
        socialLocationPostPool.ResetPool();

        picturePrefabs.Reset();
    }

    /// <summary>
    /// Counts as at the top while the content's anchored y offset lies strictly between -10 and 10;
    /// for example, y = 4 is the top and y = 25 is scrolled away.
    /// </summary>
    private bool IsLookingAtTopOfTimeline()
    {
        float approxBreakPoint = 10.0f;

        return scrollViewContentRT.anchoredPosition.y > -approxBreakPoint && scrollViewContentRT.anchoredPosition.y < approxBreakPoint;
    }

    /// <summary>
    /// Removes the handler so the simulation event does not call into a destroyed component.
    /// </summary>
    void OnDestroy()
    {
        GameWorld.GameState.gameSimulation.SocialTimelineChanged -= OnTimelineUpdated;
    }

    private void OnTimelineUpdated()
    {
        UpdateTimeline(TimelineUpdateType.Latest);
    }

    /// <summary>
    /// Turns the gap between two game times into text. A 30-minute gap gives "in the last hour",
    /// 1.7 hours truncates to 1 and gives "1 hour ago", and 5.2 hours gives "5 hours ago". From one
    /// day on it gives the month text for key "#months" plus the month number with day and time, or
    /// with day and year when the years differ.
    /// </summary>
    public static string GetTimeString(DateTime currentGameTime, DateTime statusDateTime)
    {
        TimeSpan postDifferenceInTime = currentGameTime - statusDateTime;

        if (postDifferenceInTime.TotalHours < 1.0)
        {
            return "in the last hour";
        }
        else if ((int)postDifferenceInTime.TotalHours == 1)
        {
            return "1 hour ago";
        }
        else if (postDifferenceInTime.TotalDays < 1.0)
        {
            return string.Format("{0} hours ago", (int)postDifferenceInTime.TotalHours);
        }
        else
        {
            if (statusDateTime.Year == currentGameTime.Year)
            {
                return string.Format("{0} {1} at {2:00}:{3:00}", GameText.GetString("#months" + statusDateTime.Month), statusDateTime.Day, statusDateTime.Hour, statusDateTime.Minute);
            }
            else
            {
                return string.Format("{0} {1}, {2}", GameText.GetString("#months" + statusDateTime.Month), statusDateTime.Day, statusDateTime.Year);
            }
        }
    }
}
