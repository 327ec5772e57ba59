/*
 * Runs a side overlay with two pop-out tabs: a social timeline ("Kittybook") and a character bio.
 * It also runs a pair of mood/relationship bars. Populate shows the overlay, wires the character
 * changer and bio tab events, and moves the conversation click-to-continue prompt. Hide undoes
 * those steps. Each tab press first calls ExitCurrentTab, then updates poppedOut and currentTab,
 * then calls ChangePosition. ChangePosition parents the layout under the onscreen or offscreen
 * anchor and refreshes the labels, close icons and bars. poppedOut, currentTab, currentCharacter
 * and moodBarOnscreen are shared by all of these methods, so they must be updated before
 * ChangePosition reads them.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIOfficeInformationOverlay : MonoBehaviour
{
    /// <summary>
    /// None means the overlay is collapsed. ChangePosition forces this value whenever poppedOut is
    /// false.
    /// </summary>
    public enum PopoutTab
    {
        None,
        Kittybook,
        Bio
    }

    // Components
    public UIMoodRelationshipBar clientMoodRelationshipBar = null;
    public UISocialTimeline timeline = null;

    public RectTransform bioRT = null;
    public UICharacterVisuals bioCharacterVisuals = null;
    public Transform bioCharacterBodyPivotTransform = null;
    public UIBio characterBio = null;
    public UIBioTabs bioTabs = null;
    public UIMoodRelationshipBar characterMoodRelationshipBar = null;

    public RectTransform uiToHideRT = null;
    public RectTransform layoutRT = null;
    public RectTransform onscreenRT = null;
    public RectTransform offscreenRT = null;

    public TextMeshProUGUI kittybookTabText = null;
    public TextMeshProUGUI bioTabText = null;

    public Image kittybookCloseTabImage = null;
    public Image bioCloseTabImage = null;

    public Image seperatorImage = null;

    public Button kittybookTabButton = null;
    public Button bioTabButton = null;
    public Button closePopupButton = null;

    public UIOverlayCharacterChanger characterChanger = null;

    /// <summary>
    /// True while layoutRT is parented under onscreenRT; ChangePosition reads it to choose the
    /// anchor.
    /// </summary>
    private bool poppedOut = false;
    private PopoutTab currentTab = PopoutTab.None;
    private Character currentCharacter = null;

    public GameObject kittyFeedPopOut = null;
    public GameObject bioPopOut = null;

    public UIClickToContinue conversationClickToContinue = null;
    public float conversationClickToContinueNewAnchoredPosX = 0f;

    /// <summary>
    /// Vector2.zero means "not captured yet". The first Populate records the prefab's position,
    /// later calls reuse it, and Hide restores it.
    /// </summary>
    private Vector2 conversationClickToContinueAnchoredPos = default(Vector2);

    [SerializeField]
    private AnimationPlayer moodBarAnimation = null;

    /// <summary>
    /// Records which end of the slide-in clip the client mood bar last reached, so the clip is
    /// replayed only when the requested state differs.
    /// </summary>
    private bool moodBarOnscreen = false;

    public void Populate(Character character)
    {
        SceneToolbox.SetActive(gameObject, true);
        SceneToolbox.SetActive(characterChanger.gameObject, false);

        // Picking a character in the changer routes through ChangeCharacter, the same path
        // Populate uses.
        characterChanger.CharacterSelectedDelegate = ChangeCharacter;

        // Hide removes this handler, so each Populate must be matched by one Hide or the handler
        // runs twice per tab change.
        bioTabs.TabChangedEvent += OnBioTabChanged;
        // Starts the bio on its first page each time the overlay opens.
        bioTabs.ChangeTab(0, true);

        // ChangeCharacter does nothing if this is the character from the previous opening, so the
        // timeline keeps its earlier contents in that case.
        ChangeCharacter(character);
        
        poppedOut = false;
        // Always opens collapsed; ChangePosition also resets currentTab to None here.
        ChangePosition();

        var rt = conversationClickToContinue.GetComponent<RectTransform>();
        if (conversationClickToContinueAnchoredPos == Vector2.zero) {
            conversationClickToContinueAnchoredPos = rt.anchoredPosition;
        }
        
        // Only the x coordinate is replaced; y keeps the stored original.
        rt.anchoredPosition = new Vector2(conversationClickToContinueNewAnchoredPosX, conversationClickToContinueAnchoredPos.y);
    }

    public void ChangeCharacter(Character character)
    {
        // The timeline, bio and bars are rebuilt only when the character actually changes.
        if (character != currentCharacter) {
            currentCharacter = character;
            timeline.Populate(character);

            // The bio is rebuilt only while visible; otherwise BioTabButtonPressed builds it when
            // the tab is opened.
            if (currentTab == PopoutTab.Bio) {
                SetupBioCharacter();
            }

            UpdateClientRelationshipBar();
        }
    }

    public void Hide()
    {
        // Matches the subscription made in Populate.
        bioTabs.TabChangedEvent -= OnBioTabChanged;

        // Hides both content panels and, if the bio was open, re-initialises the client bar.
        ExitCurrentTab();
        currentTab = PopoutTab.None;

        // ChangePosition is not called here, so the tab labels and close icons are reset by hand
        // to the collapsed look.
        SceneToolbox.SetActive(kittybookCloseTabImage.gameObject, false);
        SceneToolbox.SetActive(bioCloseTabImage.gameObject, false);
        SceneToolbox.SetActive(kittybookTabText.gameObject, true);
        SceneToolbox.SetActive(bioTabText.gameObject, true);

        // Restore the click-to-continue position (if it was stored)
        if (conversationClickToContinueAnchoredPos != Vector2.zero) {
            var rt = conversationClickToContinue.GetComponent<RectTransform>();
            rt.anchoredPosition = conversationClickToContinueAnchoredPos;
        }
        
        SceneToolbox.SetActive(gameObject, false);
    }

    public void KittybookTabButtonPressed()
    {
        ExitCurrentTab();

        // If not poppedout, pop out
        // Else if popped out ...
        //  if on same tab, hide
        //  else nothing
        if (!poppedOut) {
            poppedOut = true;
        } else if (currentTab == PopoutTab.Kittybook) {
            poppedOut = false;
        }
        currentTab = PopoutTab.Kittybook;
        ChangePosition();

        if (poppedOut) {
            // ExitCurrentTab hid the timeline's parent, so it is shown again only when the panel
            // ends up open.
            SceneToolbox.SetActive(timeline.transform.parent.gameObject, true);
            // The separator takes the colour of the active tab's button.
            seperatorImage.color = kittybookTabButton.image.color;
        }
    }

    public void BioTabButtonPressed()
    {
        ExitCurrentTab();

        // Same toggle rules as the Kittybook button.
        if (!poppedOut) {
            poppedOut = true;
        } else if (currentTab == PopoutTab.Bio) {
            poppedOut = false;
        }
        currentTab = PopoutTab.Bio;
        ChangePosition();

        if (poppedOut) {
            SceneToolbox.SetActive(bioRT.gameObject, true);
            seperatorImage.color = bioTabButton.image.color;
            // The bio character is built after the panel is active, using the current character.
            SetupBioCharacter();
        }

        // The client mood bar slides in while the bio is open and slides out when it closes.
        AnimateMoodMeterSlideIn(poppedOut);
    }

    private void AnimateMoodMeterSlideIn(bool slideIn)
    {
        if (slideIn != moodBarOnscreen) {
            // The bar is activated in both directions so the reverse clip is visible as it plays.
            SceneToolbox.SetActive(clientMoodRelationshipBar.gameObject, true);

            AnimationDirection animationDirection = AnimationDirection.Forward;
            if (!slideIn) {
                // Sliding out plays the same clip backwards rather than a separate clip.
                animationDirection = AnimationDirection.Reverse;
            }

            moodBarAnimation.Play("clientMoodBarSlideIn", animationDirection);
            moodBarOnscreen = slideIn;
        }
    }

    private void UpdateClientRelationshipBar()
    {
        // Case 1: a non-client character is shown and a tab is open, so the character bar shows
        // that character and the client bar shows the client. Case 2: the changer is visible, so
        // the character bar shows the client. Case 3: otherwise the character bar is hidden.
        if (currentCharacter != GameWorld.GameState.client 
            && currentTab != PopoutTab.None)
        {
            SceneToolbox.SetActive(characterMoodRelationshipBar.gameObject, true);
            characterMoodRelationshipBar.Init(currentCharacter);

            clientMoodRelationshipBar.Init(GameWorld.GameState.client);

        } else if (characterChanger.gameObject.activeSelf) {
            SceneToolbox.SetActive(characterMoodRelationshipBar.gameObject, true);
            characterMoodRelationshipBar.Init(GameWorld.GameState.client);

        } else {
            SceneToolbox.SetActive(characterMoodRelationshipBar.gameObject, false);

            clientMoodRelationshipBar.Init(GameWorld.GameState.client);
        }
    }

    private void SetupBioCharacter()
    {
        characterBio.Populate(currentCharacter);
        bioCharacterVisuals.character = currentCharacter;
        // The body is generated after the character is assigned, since GenerateCharacter builds
        // from that field.
        bioCharacterVisuals.GenerateCharacter();

        var charAnim = bioCharacterVisuals.GetComponent<CharacterAnimator>();
        // Animation is switched off and the character is turned with LookAtPlayer, giving a still
        // portrait.
        charAnim.SetAnimate(false);
        charAnim.LookAtPlayer();

        // 4:3 and any unlisted ratio keep full scale. 3:2, 16:9, 16:10 and Unknown shrink the body
        // to 90% on x and y.
        switch (Top.Instance.AspectRatio) {
            case (AspectRatio.FourByThree):
            default:
                {
                    bioCharacterBodyPivotTransform.localScale = Vector3.one;
                    break;
                }
            case (AspectRatio.ThreeByTwo):
            case (AspectRatio.SixteenByNine):
            case (AspectRatio.SixteenByTen):
            case (AspectRatio.Unknown):
                {
                    bioCharacterBodyPivotTransform.localScale = new Vector3(0.9f, 0.9f, 1f);
                    break;
                }
        }
    }

    private void ChangePosition()
    {
        if (poppedOut)
        {
            // worldPositionStays is false, so the layout takes its position from the new parent
            // anchor.
            SceneToolbox.SetParent(layoutRT.gameObject, onscreenRT.gameObject, false);
            SceneToolbox.SetActive(uiToHideRT.gameObject, false);

            if (currentTab == PopoutTab.Bio)
            {
                SceneToolbox.SetActive(kittyFeedPopOut, true);
                SceneToolbox.SetActive(bioPopOut, false);
            }
            else
            {
                SceneToolbox.SetActive(kittyFeedPopOut, false);
                SceneToolbox.SetActive(bioPopOut, true);
            }

            SceneToolbox.SetActive(closePopupButton.gameObject, true);
            
        } else {
            SceneToolbox.SetParent(layoutRT.gameObject, offscreenRT.gameObject, false);
            SceneToolbox.SetActive(uiToHideRT.gameObject, true);
            // Clearing the tab on collapse is what lets a second press on the same tab close the
            // overlay rather than reopen it.
            currentTab = PopoutTab.None;

            SceneToolbox.SetActive(kittyFeedPopOut, true);
            SceneToolbox.SetActive(bioPopOut, true);

            SceneToolbox.SetActive(closePopupButton.gameObject, false);
        }

        // Runs after currentTab is final, because the bar choice depends on whether a tab is open.
        UpdateClientRelationshipBar();
        
        // The open tab shows its close icon instead of its label. With None, both labels are shown
        // and both close icons are hidden.
        SceneToolbox.SetActive(kittybookCloseTabImage.gameObject, currentTab == PopoutTab.Kittybook);
        SceneToolbox.SetActive(bioCloseTabImage.gameObject, currentTab == PopoutTab.Bio);
        SceneToolbox.SetActive(kittybookTabText.gameObject, currentTab != PopoutTab.Kittybook);
        SceneToolbox.SetActive(bioTabText.gameObject, currentTab != PopoutTab.Bio);
    }

    public void CloseAllTabs()
    {
        // Closes whichever tab is open and slides the mood bar out. It does not unhook events;
        // Hide does that.
        ExitCurrentTab();
        poppedOut = false;
        ChangePosition();

        AnimateMoodMeterSlideIn(false);
    }

    private void ExitCurrentTab()
    {
        // Leaving the bio resets the client bar to the client, undoing what
        // UpdateClientRelationshipBar may have set while the bio was open.
        if (currentTab == PopoutTab.Bio)
        {
            clientMoodRelationshipBar.Init(GameWorld.GameState.client);
        }

        HideAll();
    }

    private void OnBioTabChanged(UIBioTabs bioTabs, int tabIndex)
    {
        // The bio tab index is passed unchanged as the page to show.
        characterBio.ShowPage(tabIndex);
    }

    private void HideAll()
    {
        // Hides only the two content panels; each caller re-enables the one it needs.
        SceneToolbox.SetActive(timeline.transform.parent.gameObject, false);
        SceneToolbox.SetActive(bioRT.gameObject, false);
    }
}
