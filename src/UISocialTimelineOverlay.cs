/*
 * Drives a pop-out side panel with two tabs, a social feed timeline and the directory sidebar,
 * plus the unread badges drawn on those tabs. Populate readies the panel each time it is shown,
 * and only on its first call subscribes to game simulation events, which OnDestroy removes. The
 * tab buttons go through Open, ExitCurrentTab and Close, which keep poppedOut and currentTab in
 * step. They slide layoutRT between on-screen and off-screen anchors, pause the overlay's live
 * feed while open, and raise onOpenStateChanged. Each frame and on each simulation change, unread
 * counts are compared with the previous check to update pips, play pings and start a rate-limited
 * new-message popup.
 */
using DarkTonic.MasterAudio;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UISocialTimelineOverlay : MonoBehaviour
{
    /// <summary>
    /// None means no tab content is shown; ChangePosition forces it whenever the panel is not
    /// popped out.
    /// </summary>
    public enum PopoutTab
    {
        None = 0,
        Kittybook,
        Directory
    }

    /// <summary>
    /// Raised with true from Open and with false from Close.
    /// </summary>
    public System.Action<bool> onOpenStateChanged;

    public UIKittyvilleOverlay overlay;
    public UISocialTimeline timeline;
    public UISidebarDirectory directory;

    public RectTransform layoutRT;
    public RectTransform onscreenRT;
    public RectTransform offscreenRT;
    public RectTransform newPostIndicator;
    public GameObject newPostCount;
    public RectTransform newMessagesIndicator;
    public UIPip newPostsPip;
    public UIPip newMessagesPip;
    public GameObject newMessageCount;
    public UIEventAlert blockingMessagesAlert;

    public TextMeshProUGUI kittybookTabText;
    public TextMeshProUGUI directoryTabText;
    public TextMeshProUGUI townNameText;
    public Image kittybookCloseTabImage;
    public Image directoryCloseTabImage;
    public Image seperatorImage;

    public Button kittybookTabButton;
    public Button directoryTabButton;

    public CanvasGroup popUpGroup;
    /// <summary>
    /// Kept so a newer popup request can stop one still running, leaving at most one popup
    /// coroutine at a time.
    /// </summary>
    private Coroutine popupMessageCoroutine;
    /// <summary>
    /// float.MinValue lets the first popup pass the four-second gate in ShowNewMessagePopup.
    /// </summary>
    private float lastRealTimeMessagePopupShown = float.MinValue;

    private bool poppedOut = false;
    private bool initialised = false;
    private PopoutTab currentTab = PopoutTab.None;

    /// <summary>
    /// Counts from the last check; only a rise above these triggers a sound or popup, so a steady
    /// or falling count stays quiet.
    /// </summary>
    private int previousNewPostCount = 0;
    private int previousNewMessageCount = 0;

    public PopoutTab showingTab
    {
        get { return currentTab; }
    }

    public bool isOpen
    {
        get { return poppedOut; }
    }

    /// <summary>
    /// Polled every frame; the directory check passes true so rises seen here may show the popup.
    /// </summary>
    void Update()
    {
        UpdateKittyfeedTabNotifications();
        UpdateDirectoryTabNotifications(true);
    }

    public void Populate()
    {
        SceneToolbox.SetActive(gameObject, true);
        SceneToolbox.SetActive(newPostIndicator.gameObject, false);
        SceneToolbox.SetActive(newMessagesIndicator.gameObject, false);

        SceneToolbox.SetActive(popUpGroup.gameObject, false);

        // Guarding with initialised stops repeated Populate calls from subscribing the same
        // handlers more than once.
        if (!initialised)
        {
            timeline.Populate();
            timeline.SetUpdateInRealTime(true);
            timeline.SetAutoUpdateEntries(false);
            GameWorld.GameState.gameSimulation.SimulationStateChangedEvent +=
                new GameSimulation.SocialTimelineChangedHandler(OnSimulationStateChanged);
            GameWorld.GameState.gameSimulation.HourChanged += new GameSimulation.HourChangedHandler(OnHourChanged);


            initialised = true;
        }

        // Populate always starts closed, which also moves the panel off-screen and resets
        // currentTab to None.
        poppedOut = false;
        ChangePosition();

        // Passing false records the current unread count without a popup, so messages that arrived
        // while hidden don't pop up on the next Update.
        UpdateDirectoryTabNotifications(false);
        directory.onClosePressed = Close;
        timeline.onClosePressed = Close;

        townNameText.text = GameWorld.GameState.townName;

        // Each tab's graphic is shown only once its feature is unlocked in player progression.
        SceneToolbox.SetActive(kittybookTabButton.targetGraphic.gameObject, GameWorld.GameState.player.progression.kittyFeedUnlocked);
        SceneToolbox.SetActive(directoryTabButton.targetGraphic.gameObject, GameWorld.GameState.player.progression.kittyBoxUnlocked);
    }

    public void Hide()
    {
        // Hides both contents and restores the tab labels without touching poppedOut or
        // currentTab.
        HideAll();

        // reset back to default state
        SceneToolbox.SetActive(kittybookCloseTabImage.gameObject, false);
        SceneToolbox.SetActive(directoryCloseTabImage.gameObject, false);
        SceneToolbox.SetActive(kittybookTabText.gameObject, true);
        SceneToolbox.SetActive(directoryTabText.gameObject, true);

        SceneToolbox.SetActive(gameObject, false);
    }

    private void Open( PopoutTab tab )
    {
        poppedOut = true;
        currentTab = tab;

        overlay.liveFeed.updateFeed = false;	// We don't need to waste our time keeping this update whilst we're on a menu.
        overlay.liveFeed.ClearPosts(true);

        ChangePosition();

        onOpenStateChanged?.Invoke( true );
    }

    public void Close()
    {
        // ExitCurrentTab must run before currentTab is cleared, because it reads the tab to stop
        // feed auto-updates or record the directory's close time.
        ExitCurrentTab();
        poppedOut = false;
        currentTab = PopoutTab.None;

        overlay.liveFeed.updateFeed = true;		// We need to resume updating now, in case the help texts want to add posts.
        ChangePosition();

        MasterAudio.PlaySoundAndForget("ui_popout_tab_close");

        onOpenStateChanged?.Invoke( false );
    }

    /// <summary>
    /// Pressing the active tab closes the panel; pressing it while closed opens on it; pressing it
    /// while the other tab is open swaps content without sliding, since ExitCurrentTab only hides
    /// the old tab.
    /// </summary>
    public void KittybookTabButtonPressed()
    {
        if (currentTab == PopoutTab.Kittybook)
        {
            Close();
        }
        else
        {
            if (!poppedOut)
            {
                Open(PopoutTab.Kittybook);
            }
            else
            {
                ExitCurrentTab();
            }

            currentTab = PopoutTab.Kittybook;

            if (poppedOut)
            {
                // HideAll toggles the timeline's parent, so the parent is what is shown here.
                SceneToolbox.SetActive(timeline.transform.parent.gameObject, true);
                SceneToolbox.SetActive(newPostIndicator.gameObject, false);
                timeline.SetAutoUpdateEntries(true);
                timeline.Refresh();
                // The separator is tinted to match the selected tab's button.
                seperatorImage.color = kittybookTabButton.image.color;
                UpdateTabImages();

                MasterAudio.PlaySoundAndForget("ui_popout_tab_open");
            }
        }
    }

    public void DirectoryTabButtonPressed()
    {
        if (currentTab == PopoutTab.Directory)
        {
            Close();
        }
        else
        {
            if (!poppedOut)
            {
                Open(PopoutTab.Directory);
            }
            else
            {
                ExitCurrentTab();
            }

            currentTab = PopoutTab.Directory;

            if (poppedOut)
            {
                SceneToolbox.SetActive(directory.gameObject, true);
                directory.Populate();
                seperatorImage.color = directoryTabButton.image.color;
                UpdateTabImages();

                MasterAudio.PlaySoundAndForget("ui_popout_tab_open");
            }
        }
    }

    /// <summary>
    /// DirectoryTabButtonPressed is only called when the directory is not already open, since
    /// pressing it while active would close the panel.
    /// </summary>
    public void ShowMessagesInDirectory()
    {
        if (!poppedOut || currentTab != PopoutTab.Directory)
        {
            DirectoryTabButtonPressed();
        }

        directory.directory.ShowMessages();
    }

    /// <summary>
    /// Opening moves the layout on-screen, gives its rect to the map camera as a blocking area and
    /// stops the simulation advancing; closing moves it off-screen and clears the blocking rect.
    /// </summary>
    private void ChangePosition()
    {
        KittyvilleSceneRoot sceneRoot = GetComponentInParent<KittyvilleSceneRoot>();

        if (poppedOut)
        {
            layoutRT.position = onscreenRT.position;
            sceneRoot.kittyvilleController.UpdateMapCameraCenterWithBlockingRT(layoutRT);
            sceneRoot.gameSimulationController.StopAdvancing();
        }
        else
        {
            layoutRT.position = offscreenRT.position;
            sceneRoot.kittyvilleController.UpdateMapCameraCenterWithBlockingRT(null);
            currentTab = PopoutTab.None;
        }

        UpdateTabImages();
    }

    /// <summary>
    /// For each tab, its close image and its label are exclusive: the active tab shows the close
    /// image in place of its text.
    /// </summary>
    private void UpdateTabImages()
    {
        SceneToolbox.SetActive(kittybookCloseTabImage.gameObject, currentTab == PopoutTab.Kittybook);
        SceneToolbox.SetActive(directoryCloseTabImage.gameObject, currentTab == PopoutTab.Directory);
        SceneToolbox.SetActive(kittybookTabText.gameObject, currentTab != PopoutTab.Kittybook);
        SceneToolbox.SetActive(directoryTabText.gameObject, currentTab != PopoutTab.Directory);
    }

    private void ExitCurrentTab()
    {
        // Both contents are hidden first; the tab-specific teardown below then uses the still-set
        // currentTab.
        HideAll();

        if (currentTab == PopoutTab.Kittybook)
        {
            timeline.SetAutoUpdateEntries(false);
        }
        else if (currentTab == PopoutTab.Directory)
        {
            // Store the time it was closed, in case it's re-opened later
            directory.UpdateLastClosedTime();
        }
    }

    // canShowPopup determines whether the pop up should be shown by this call. To avoid the system immediately trying to show popups 
    // when swinging out the book after new messages have come in.
    private void UpdateDirectoryTabNotifications( bool canShowPopup )
    {
        // Hidden up front and re-enabled below only when a blocking message exists and the
        // directory is not open.
        SceneToolbox.SetActive(blockingMessagesAlert.gameObject, false);

        // The message indicator shows unless the directory tab itself is open.
        if (currentTab == PopoutTab.None || currentTab == PopoutTab.Kittybook)
        {
            SceneToolbox.SetActive(newMessagesIndicator.gameObject, true);
        }
        else
        {
            SceneToolbox.SetActive(newMessagesIndicator.gameObject, false);
        }

        int unreadMessages = GameWorld.GameState.privateMessageInbox.CountInboxUnreadMessages();
        // Precedence is blocking message, then unread count, then a message needing action, then
        // nothing; a blocking message hides the count and zeroes the pip.
        if (GameWorld.GameState.privateMessageInbox.DoesInboxContainBlockingMessage())
        {
            SceneToolbox.SetActive(newMessageCount, false);
            SceneToolbox.SetActive(blockingMessagesAlert.gameObject, currentTab != PopoutTab.Directory);

            if (blockingMessagesAlert.gameObject.activeSelf)
            {
                blockingMessagesAlert.Play();
            }
            else
            {
                blockingMessagesAlert.Stop();
            }

            newMessagesPip.SetPipCount(0);
        }
        else if (unreadMessages > 0)
        {
            // Worked example: previous 1, now 3 starts a popup passing 1 and sets the pip to 3; a
            // drop from 3 to 2 only updates the pip.
            if (unreadMessages > previousNewMessageCount)
            {
                if (canShowPopup)
                {
                    if (popupMessageCoroutine != null)
                    {
                        StopCoroutine(popupMessageCoroutine);
                        popupMessageCoroutine = null;
                    }

                    popupMessageCoroutine = StartCoroutine(ShowNewMessagePopup(previousNewMessageCount));
                }
            }

            newMessagesPip.SetPipCount(unreadMessages);
            if (!newMessageCount.activeSelf)
            {
                SceneToolbox.SetActive(newMessageCount, true);
            }
        }
        else if (GameWorld.GameState.privateMessageInbox.DoesInboxContainMessageWhichNeedsAction())
        {
            if (!newMessageCount.activeSelf)
            {
                SceneToolbox.SetActive(newMessageCount, true);
            }

            // With no unread messages but one needing action, the pip shows "!" instead of a
            // number.
            newMessagesPip.SetPipText("!");
        }
        else
        {
            if (newMessageCount.activeSelf)
            {
                SceneToolbox.SetActive(newMessageCount, false);
            }
        }

        // Stored on every branch, including the blocking and empty ones, so the next comparison is
        // against this call.
        previousNewMessageCount = unreadMessages;
    }

    /// <summary>
    /// Shown at most once per four real seconds; otherwise the coroutine just clears its handle. It
    /// waits while the game clock is skipping time, then picks a sound by the earlier unread count
    /// (0, 1, or 2 and above) and fades the popup out.
    /// </summary>
    private IEnumerator ShowNewMessagePopup( int previouslyUnreadCount )
    {
        // Worked example: shown at 10s, a request at 13s gives 3 > 4, false, and is dropped; one
        // at 14.5s passes.
        if (Time.realtimeSinceStartup - lastRealTimeMessagePopupShown > 4.0f)
        {
            KittyvilleSceneRoot sceneRoot = GetComponentInParent<KittyvilleSceneRoot>();

            while (overlay.gameClock.isSkippingTime)
            {
                yield return new WaitForSeconds(0.1f);
            }

            // Show the "new message" pop up for a couple seconds and then hide it
            SceneToolbox.SetActive(popUpGroup.gameObject, true);
            MasterAudio.PlaySoundAndForget("ui_popout_new_message");

            if (previouslyUnreadCount == 0)
            {
                MasterAudio.PlaySoundAndForget("kittyBoxNewMessage1");
            }
            else if (previouslyUnreadCount == 1)
            {
                MasterAudio.PlaySoundAndForget("kittyBoxNewMessage2");
            }
            else if (previouslyUnreadCount >= 2)
            {
                MasterAudio.PlaySoundAndForget("kittyBoxNewMessage3");
            }
            popUpGroup.alpha = 1.0f;

            // Cancelling any fade from an earlier popup stops its completion handler hiding this
            // one mid-display.
            LeanTween.cancel(popUpGroup.gameObject);
            // The popup stays fully visible for 1.5s, fades to zero over 0.5s, then its object is
            // deactivated.
            LTDescr tween = LeanTween.alphaCanvas(popUpGroup, 0.0f, 0.5f)
                                     .setDelay(1.5f);
            tween.setOnComplete(
                () =>
                {
                    SceneToolbox.SetActive(popUpGroup.gameObject, false);
                }
            );

            // The timestamp is taken when the popup appears, after any time-skip wait, not when it
            // was requested.
            lastRealTimeMessagePopupShown = Time.realtimeSinceStartup;
        }

        // Cleared at the end so UpdateDirectoryTabNotifications doesn't try to stop a finished
        // coroutine.
        popupMessageCoroutine = null;
    }

    /// <summary>
    /// The feed ping plays only when the count rises, and the pip updates only on a change.
    /// Dropping to zero resets previousNewPostCount, so the next post counts as a rise.
    /// </summary>
    private void UpdateKittyfeedTabNotifications()
    {
        if (timeline.NewPostCount > 0)
        {
            if (!newPostCount.activeSelf)
            {
                SceneToolbox.SetActive(newPostCount, true);
            }

            if (timeline.NewPostCount != previousNewPostCount)
            {
                if (timeline.NewPostCount > previousNewPostCount)
                {
                    MasterAudio.PlaySoundAndForget("ui_newsfeed_ping");
                }

                previousNewPostCount = timeline.NewPostCount;
                newPostsPip.SetPipCount(timeline.NewPostCount);
            }
        }
        else
        {
            if (newPostCount.activeSelf)
            {
                SceneToolbox.SetActive(newPostCount, false);
            }

            previousNewPostCount = 0;
        }

        // The feed indicator is hidden while the feed tab itself is open.
        if (currentTab == PopoutTab.None || currentTab == PopoutTab.Directory)
        {
            SceneToolbox.SetActive(newPostIndicator.gameObject, true);
        }
        else
        {
            SceneToolbox.SetActive(newPostIndicator.gameObject, false);
        }
    }

    private void HideAll()
    {
        SceneToolbox.SetActive(timeline.transform.parent.gameObject, false);
        SceneToolbox.SetActive(directory.gameObject, false);
    }

    /// <summary>
    /// Simulation changes refresh both badges at once rather than waiting for the next Update.
    /// </summary>
    private void OnSimulationStateChanged()
    {
        UpdateDirectoryTabNotifications(true);
        UpdateKittyfeedTabNotifications();
    }

    /// <summary>
    /// The directory content refreshes hourly, but only while its tab is open.
    /// </summary>
    private void OnHourChanged( int hour )
    {
        if (currentTab == UISocialTimelineOverlay.PopoutTab.Directory)
        {
            directory.UpdateDirectory();
        }
    }

    /// <summary>
    /// The new delegates compare equal to the ones subscribed in Populate because they share target
    /// and method, so the unsubscribe works.
    /// </summary>
    private void OnDestroy()
    {
        timeline.SetUpdateInRealTime(false);
        GameWorld.GameState.gameSimulation.SimulationStateChangedEvent -=
            new GameSimulation.SocialTimelineChangedHandler(OnSimulationStateChanged);
        GameWorld.GameState.gameSimulation.HourChanged -=
            new GameSimulation.HourChangedHandler(OnHourChanged);
    }
}
