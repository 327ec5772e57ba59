using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class NewCouplesScreen : KittyvilleScreenBase
{
    public NewApplicationsScreen newApplicationsScreen;

    public UITabControl tabControl;
    public Image tabControlSeparator;

    public Button refreshPageButton;
    public TextMeshProUGUI refreshCostText;

    private int refreshCost;


    private void Awake()
    {
        tabControl.TabChangedEvent += TabControlOnTabChangedEvent;

        newApplicationsScreen.onPageChanged = OnPageChanged;
    }

    private void TabControlOnTabChangedEvent(int tabIndex)
    {
        switch (tabIndex)
        {
            case 0:
                PopulateNewApplications();
                break;
            case 1:
                PopulateFriendsScreen();
                break;
            case 2:
                PopulateImportScreen();
                break;
        }

        // Move the selected one to the top
        CoroutineUtils.OnNextFrameCoroutine(() =>
        {
            for (int i = 0; i < tabControl.buttons.Length; i++)
            {
                if (i != tabIndex)
                {
                    tabControl.buttons[i].transform.SetSiblingIndex(i);
                }
            }

            tabControlSeparator.transform.SetAsLastSibling();
            tabControl.buttons[tabIndex].transform.SetAsLastSibling();
        });

        tabControlSeparator.color = tabControl.buttons[tabIndex].image.color;
    }

    public void Populate()
    {
        HideAll();
        Show();

        this.newApplicationsScreen.Populate();

        tabControl.ChangeTab(0);
    }

    public void PopulateNewApplications()
    {
        Show();

        this.newApplicationsScreen.ChangeTabPage(NewApplicationsScreen.CurrentPage.Applications);

        UpdateRefreshButton();
    }

    public void PopulateFriendsScreen()
    {
        Show();
        this.newApplicationsScreen.ChangeTabPage(NewApplicationsScreen.CurrentPage.Friends);
    }

    public void PopulateImportScreen()
    {
        Show();
        this.newApplicationsScreen.ChangeTabPage(NewApplicationsScreen.CurrentPage.Imported);
    }

    public void ApplicationsButtonPressed()
    {
        GameWorld.GameState.currentBuilding = null;
    }

    public void BackButtonPressed()
    {
        if (newApplicationsScreen.gameObject.activeSelf == true)
        {
            newApplicationsScreen.ExitPressed();
        }

        this.SceneRoot.MoveFlowBack();
    }

    public void RefreshPagePressed()
    {
        if(Top.Instance.TryToMakePurchase((uint)refreshCost) == true)
        {
            newApplicationsScreen.RefreshApplicationsOnCurrentPage();
            Top.Instance.characterPictureMaker.MakeCharacterUIPortraits();
            newApplicationsScreen.UpdateMailbox();
        }
    }

    private void UpdateRefreshButton()
    {
        int totalCouplesMovedIn = GameWorld.GameState.stats.GetIntStatValue(StatStrings.totalCouplesMovedIn, null);
        if(newApplicationsScreen.NoOfApplicationsThatCanBeRefreshed > 0 && totalCouplesMovedIn > 0)
        {
            SceneToolbox.SetActive(refreshPageButton.gameObject, true);

            refreshCost = 25 * newApplicationsScreen.NoOfApplicationsThatCanBeRefreshed;
            refreshCostText.text = refreshCost.ToString();
        }
        else
        {
            SceneToolbox.SetActive(refreshPageButton.gameObject, false);
        }
    }

    private void OnPageChanged()
    {
        UpdateRefreshButton();
    }

    private void HideAll()
    {
        SceneToolbox.SetActive(newApplicationsScreen.gameObject, false);
        SceneToolbox.SetActive(refreshPageButton.gameObject, false);
    }
}
