/*
 * Shows a character's case file as two tab pages, problems and advice, along with the character's
 * name and portrait. Populate subscribes to the tab control, reshows whichever tab was last
 * active, then fills both pages. A tab change toggles the pages and restacks the tab buttons and
 * separator so the selected tab sits in front. Problem selections are forwarded through
 * ProblemSelectedDelegate.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class UICaseFile : MonoBehaviour
{
    public delegate void ProblemSelectedHandler(CharacterOpinion opinion);
    public ProblemSelectedHandler ProblemSelectedDelegate;

    public UICaseFileProblems problemsPage;
    public UICaseFileAdvice advicePage;
    public UITabControl tabControl;
    public Image tabControlSeparator;

    public TextMeshProUGUI characterName;
    public UIProfilePicture characterPortrait;

    // Methods
    /////////////////
    public void Populate(Character character, bool showUndiscoveredProblems, bool showSolvedProblems)
    {
        SceneToolbox.SetActive(gameObject, true);

        // Removing the handler before adding it stops repeated Populate calls from stacking
        // handlers.
        tabControl.TabChangedEvent -= OnCaseFileTabChanged;
        tabControl.TabChangedEvent += OnCaseFileTabChanged;
        tabControl.ChangeTab(tabControl.tabIndex); // shows the problems or advice page, depending on what was last shown
        
        problemsPage.Populate(character, showUndiscoveredProblems, showSolvedProblems);
        advicePage.Populate(character);
        characterName.text = character.GetDisplayName();
        characterPortrait.Populate(character.GetCharacterID());
    }

    private void OnDestroy()
    {
        tabControl.TabChangedEvent -= OnCaseFileTabChanged;
    }
    
    public void ShowProblemsPage()
    {
        tabControl.ChangeTab(0);
    }

    public void ShowAdvicePage()
    {
        tabControl.ChangeTab(1);
    }

    /// <summary>
    /// Does nothing when no delegate is assigned.
    /// </summary>
    public void ProblemSelected(CharacterOpinion opinion)
    {        
        if (ProblemSelectedDelegate != null)
        {
            ProblemSelectedDelegate(opinion);
        }
    }
    
    public void SetTabsEnabled(bool enabled)
    {
        tabControl.enabled = enabled;
    }
    
    private void OnCaseFileTabChanged(int tabIndex)
    {
        // Indices other than 0 and 1 leave both pages as they were.
        switch (tabIndex)
        {
            case 0:
                ShowProblemsPageImpl();
                break;

            case 1:
                ShowAdvicePageImpl();
                break;
        }

        // Restacking waits one frame. The layout group is switched off first because it orders
        // children by sibling index, so reordering would also move the tabs sideways. It is not
        // switched back on here.
        CoroutineUtils.OnNextFrameCoroutine(delegate
        {
            HorizontalLayoutGroup layoutGroup = tabControl.GetComponent<HorizontalLayoutGroup>();
            layoutGroup.enabled = false; // disabled so we can change the order just to apply animation
            // only needed for the tabs that aren't on top
            for (int i = 0; i < tabControl.buttons.Length; i++)
            {
                if (i != tabIndex)
                {
                    tabControl.buttons[i].transform.SetSiblingIndex(i);
                }
            }
            tabControlSeparator.transform.SetAsLastSibling();   // on top of the tabs that aren't on top
            tabControl.buttons[tabIndex].transform.SetAsLastSibling();  // on top of everything
        });

        tabControlSeparator.color = tabControl.buttons[tabIndex].image.color;   // makes it look like it merges with current tab visually
    }

    //-------------------------------------
    private void ShowProblemsPageImpl()
    {
        SceneToolbox.SetActive(advicePage.gameObject, false);
        SceneToolbox.SetActive(problemsPage.gameObject, true);
    }
    
    //-------------------------------------
    private void ShowAdvicePageImpl()
    {
        SceneToolbox.SetActive(advicePage.gameObject, true);
        SceneToolbox.SetActive(problemsPage.gameObject, false);
    }
}
