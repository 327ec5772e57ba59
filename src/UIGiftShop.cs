/*
 * Runs the gift shop panel: Populate opens it on the items page for the current tab, choosing an
 * item opens the details page, and GiftChosen reports the picked gift through onGiftChosen and
 * hides the panel. Tab changes rebuild the items page and move the tab highlight, and the
 * view-only flag given to Populate is passed on to the details page.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIGiftShop : MonoBehaviour
{
    public Action<string> onGiftChosen;
    public UIGiftShopItemsPage itemsPage;
    public UIGiftShopDetailsPage detailsPage;
    public RectTransform mainLayoutRT;
    public Button backButton;
    public UISortButton alphabetSortButton;
    public UISortButton raritySortButton;
    public UISortButton amountSortButton;
    public UISortButton locationSortButton;
    public UITabControl tabControl;
    public UIPip rarity1Pip;
    public UIPip rarity2Pip;
    public UIPip rarity3Pip;
    private UIButtonStateController previousTabButton;
    private bool viewOnly;

    public void Populate(bool viewOnly)
    {
        SceneToolbox.SetActive(base.gameObject, value: true);
        // Removing the handler before adding it keeps a single subscription however often Populate
        // is called.
        tabControl.TabChangedEvent -= OnTabChanged;
        tabControl.TabChangedEvent += OnTabChanged;
        this.viewOnly = viewOnly;
        ShowItemsPage();
    }

    public void ContinueWithoutGiftPressed()
    {
        // Reports through onGiftChosen and closes the panel the same way as a real choice.
        GiftChosen(string.Empty);
    }

    public void GiftChosen(string gift)
    {
        if (onGiftChosen != null)
        {
            onGiftChosen(gift);
        }
        // The callback runs before the panel is hidden.
        SceneToolbox.SetActive(base.gameObject, value: false);
    }

    /// <summary>
    /// Rebuilds the items page for tabControl.tabIndex, highlights that tab's button and remembers
    /// it so the next tab change can unhighlight it; each rarity pip is shown only when at least
    /// one gift of that rarity is owned.
    /// </summary>
    public void ShowItemsPage()
    {
        SceneToolbox.SetActive(detailsPage.gameObject, value: false);
        SceneToolbox.SetActive(itemsPage.gameObject, value: true);
        SceneToolbox.SetActive(mainLayoutRT.gameObject, value: true);
        itemsPage.Populate(tabControl.tabIndex);
        SceneToolbox.SetActive(backButton.gameObject, value: true);
        SetSortButtonsActive(active: true);
        UIButtonStateController tabButton = tabControl.buttons[tabControl.tabIndex].GetComponent<UIButtonStateController>();
        if (tabButton)
        {
            tabButton.Highlight();
            previousTabButton = tabButton;
        }
        SceneToolbox.SetActive(rarity1Pip.gameObject, itemsPage.NumberOfOneStarGiftsOwned > 0);
        rarity1Pip.SetPipCount(itemsPage.NumberOfOneStarGiftsOwned);
        SceneToolbox.SetActive(rarity2Pip.gameObject, itemsPage.NumberOfTwoStarGiftsOwned > 0);
        rarity2Pip.SetPipCount(itemsPage.NumberOfTwoStarGiftsOwned);
        SceneToolbox.SetActive(rarity3Pip.gameObject, itemsPage.NumberOfThreeStarGiftsOwned > 0);
        rarity3Pip.SetPipCount(itemsPage.NumberOfThreeStarGiftsOwned);
    }

    /// <summary>
    /// Unlike ShowItemsPage, this only swaps visibility, so the items page keeps its current
    /// contents.
    /// </summary>
    public void BackToItemsPage()
    {
        SceneToolbox.SetActive(detailsPage.gameObject, value: false);
        SceneToolbox.SetActive(itemsPage.gameObject, value: true);
        SceneToolbox.SetActive(mainLayoutRT.gameObject, value: true);
    }

    public void ShowDetailsPage(GiftItemShopInfo giftInfo)
    {
        SceneToolbox.SetActive(mainLayoutRT.gameObject, value: false);
        SceneToolbox.SetActive(itemsPage.gameObject, value: false);
        SceneToolbox.SetActive(detailsPage.gameObject, value: true);
        detailsPage.Populate(giftInfo, viewOnly);
    }

    /// <summary>
    /// Unhighlights the previous tab before ShowItemsPage highlights the current one.
    /// </summary>
    private void OnTabChanged(int tabIndex)
    {
        if (previousTabButton != null)
        {
            previousTabButton.Unhighlight();
        }
        ShowItemsPage();
    }

    private void SetSortButtonsActive(bool active)
    {
        SceneToolbox.SetActive(alphabetSortButton.gameObject, active);
        SceneToolbox.SetActive(raritySortButton.gameObject, value: false);
        SceneToolbox.SetActive(amountSortButton.gameObject, active);
        SceneToolbox.SetActive(locationSortButton.gameObject, active);
    }
}
