/*
 * Runs the black book panel of the HQ. When the town is at its couple limit, it shows a locked
 * message; otherwise it fills and lists pending couple applications. Picking an application hands
 * the couple to the comparison screen, along with a callback that brings this screen back. The
 * online, matchmaker-import and friend-import panels are switched through HideAll, and
 * BackButtonClicked walks back through them to the lobby. Refreshing clears and regenerates the
 * pending couples for a price.
 */
using System;
using System.Collections;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BlackBookScreen : MonoBehaviour
{
    public CoupleComparisonScreen coupleComparisonScreen;

    public Image backgroundImage;

    public RectTransform laptopRT;
    public RectTransform lockedRT;
    public RectTransform blackBookRT;
    public RectTransform onlineRT;

    public MatchmakerImportScreen matchmakerImportScreen;
    public FriendImportScreen friendImportScreen;

    public TextMeshProUGUI lockedScreenText;

    public Button backButton;
    public Button refreshButton;
    public Button onlineButton;
    public TextMeshProUGUI refreshCostText;

    public NewApplicationsScreen newApplications;

    /// <summary>
    /// Read in Populate only on the unlocked path, so RefreshBlackBook charges the price from the
    /// last time the book was shown.
    /// </summary>
    private uint refreshCost;


    public void Populate()
    {
        SceneToolbox.SetActive(gameObject, true);
        SceneToolbox.SetActive(backButton.gameObject, true);

        // Stops a refresh coroutine that is still waiting; otherwise it could repopulate the list
        // or re-show the refresh button after the screen is rebuilt.
        StopAllCoroutines();
        
        HideAll();

        // if we're at our max couples, show the locked screen
        if (GameWorld.GameState.couples.Count >= GameWorld.GameState.player.progression.maxCouples)
        {
            SetupLockedScreen();
        }
        // else fill the black book with pending couples
        else
        {
            // With a limit of one couple, pending couples are not topped up here, and the list
            // shows whatever is already pending.
            if (GameWorld.GameState.player.progression.maxCouples > 1)
            {
                // AddPendingCouple is called until it returns false, filling the pending list as
                // far as it allows.
                while (GameWorld.GameState.AddPendingCouple()) {}
            }
            // Set before populating so that a pick in the list routes to OnCoupleChosen.
            newApplications.onCoupleChosen = OnCoupleChosen;

            refreshCost = PriceHelper.GetPrice("#refresh_black_book");
            SetupBlackBookScreen();

            Top.Instance.ShowTutorialMessage("#tutBlackBook1");
        }
    }

    private void SetupLockedScreen()
    {
        SceneToolbox.SetActive(lockedRT.gameObject, true);

        StringBuilder str = new StringBuilder();
        str.Append(GameText.Hardcoded("You currently have a residents permit for <style=pink>@residentsPermitSize couples</style>."));
        str.AppendLine();
        str.AppendLine();
        str.Append(GameText.Hardcoded("You have <style=pink>@numCouples couples</style> living in your town."));
        str.AppendLine();
        str.AppendLine();
        str.Append(GameText.Hardcoded("Level up or get couples to move out in order to access the black book and move new couples in!"));


        // Placeholders are filled after the text is built; StringBuilder.Replace swaps every
        // occurrence, so a limit of 3 with 2 couples reads "3 couples" and "2 couples".
        str.Replace("@residentsPermitSize", GameWorld.GameState.player.progression.maxCouples.ToString());
        str.Replace("@numCouples", GameWorld.GameState.couples.Count.ToString());

        lockedScreenText.text = str.ToString();
    }

    private void SetupBlackBookScreen()
    {
        SceneToolbox.SetActive(blackBookRT.gameObject, true);

        newApplications.Populate();

        bool refreshBlackBookUnlocked = GameWorld.GameState.player.progression.IsUnlocked("refreshBlackBook");
        SceneToolbox.SetActive(refreshButton.gameObject, refreshBlackBookUnlocked);
        SceneToolbox.SetActive(onlineButton.gameObject, true);

        if (refreshBlackBookUnlocked)
        {
            refreshCostText.text = refreshCost.ToString();
        }

        SetBackButtonVisibility();
    }

    private void SetBackButtonVisibility()
    {
        if (blackBookRT.gameObject.activeSelf)
        {
            int intStatValue = GameWorld.GameState.stats.GetIntStatValue(StatStrings.totalCouplesMovedIn);
            // The back button is hidden only while the book panel is up, exactly one couple has
            // moved in, the limit is two and tutorials are on. When the book is up and this test
            // fails, the button keeps its current state.
            if (intStatValue == 1 && GameWorld.GameState.player.progression.maxCouples == 2 && GameDebug.enableTutorials)
            {
                SceneToolbox.SetActive(backButton.gameObject, false);
            }
        }
        else
        {
            SceneToolbox.SetActive(backButton.gameObject, true);
        }
    }

    public void RefreshBlackBook()
    {
        if (Top.Instance.TryToMakePurchase(refreshCost) == true)
        {
            // Existing applications are dropped before refilling, so a refresh gives a wholly new
            // set.
            GameWorld.GameState.pendingCouples.Clear();

            while (GameWorld.GameState.AddPendingCouple()) {}

            StartCoroutine(RefreshBlackBookCoroutine());
        }
    }

    IEnumerator RefreshBlackBookCoroutine()
    {
        // The list and refresh button stay hidden for half a second, then the list is rebuilt, and
        // the button returns half a second later, so it cannot be pressed mid-refresh.
        SceneToolbox.SetActive(newApplications.gameObject, false);
        SceneToolbox.SetActive(refreshButton.gameObject, false);

        yield return new WaitForSeconds(0.5f);

        newApplications.Populate();

        yield return new WaitForSeconds(0.5f);

        SceneToolbox.SetActive(refreshButton.gameObject, true);
    }

    public void OnCoupleChosen(CharacterCouple couple)
    {
        // OnDisable clears the comparison callback; if deactivating here runs it, assigning the
        // callback afterwards keeps it in place.
        SceneToolbox.SetActive(gameObject, false);

        GameWorld.GameState.currentCouple = couple;
        coupleComparisonScreen.onCustomBackButtonClicked = ReturnToBlackBookFromComparisonScreen;
        coupleComparisonScreen.PopulateNewCouple(couple);
    }

    /// <summary>
    /// Hides the comparison screen, shows this one again and returns true.
    /// </summary>
    public bool ReturnToBlackBookFromComparisonScreen()
    {
        SceneToolbox.SetActive(coupleComparisonScreen.gameObject, false);
        SceneToolbox.SetActive(gameObject, true);

        return true;
    }

    public void ShowOnlineScreen()
    {
        HideAll();

        SceneToolbox.SetActive(onlineRT.gameObject, true);

        SetBackButtonVisibility();
    }

    public void ShowMatchmakerImportScreen()
    {
        HideAll();

        matchmakerImportScreen.Populate();

        SetBackButtonVisibility();
    }

    public void ShowFriendImportScreen()
    {
        HideAll();

        friendImportScreen.Populate();

        SetBackButtonVisibility();
    }

    public void BackButtonClicked()
    {
        // Back steps one level: import panels go to the online panel, the online panel goes to the
        // book, and the book or locked panel leaves to the lobby through the parent KittyHQScreen.
        if (matchmakerImportScreen.gameObject.activeSelf)
        {
            // A matchmaker import in progress is cancelled before its panel is left.
            matchmakerImportScreen.CancelImport();

            ShowOnlineScreen();
        }
        else if (friendImportScreen.gameObject.activeSelf)
        {
            ShowOnlineScreen();
        }
        else if (onlineRT.gameObject.activeSelf)
        {
            HideAll();

            SceneToolbox.SetActive(blackBookRT.gameObject, true);
        }
        else
        {
            KittyHQScreen kittyHQScreen = GetComponentInParent<KittyHQScreen>();
            kittyHQScreen.ReturnToLobbyFromBlackBook();
        }

        // Runs after every branch so the tutorial rule applies to whichever panel is now shown.
        SetBackButtonVisibility();
    }

    /// <summary>
    /// Shows none of the five sub-panels; callers then activate the one they need.
    /// </summary>
    private void HideAll()
    {
        SceneToolbox.SetActive(lockedRT.gameObject, false);
        SceneToolbox.SetActive(blackBookRT.gameObject, false);
        SceneToolbox.SetActive(onlineRT.gameObject, false);

        SceneToolbox.SetActive(matchmakerImportScreen.gameObject, false);
        SceneToolbox.SetActive(friendImportScreen.gameObject, false);
    }

    private void OnDisable()
    {
        coupleComparisonScreen.onCustomBackButtonClicked = null;
    }
}
