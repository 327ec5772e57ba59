/*
 * Turns an array of buttons into a tab strip that raises TabChangedEvent with the index of the
 * chosen tab. Start adds one click listener per button; a click changes the tab only while this
 * component is enabled and only if it names a different tab or no tab has been chosen yet. ShowTab
 * hides or shows a tab and puts the buttons back in array order before turning on the layout
 * group.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;

public class UITabControl : MonoBehaviour
{
    public Button[] buttons;

    public int tabIndex = 0;

    /// <summary>
    /// False until the first ChangeTab; until then a click on the current tab index still raises
    /// the event.
    /// </summary>
    public bool hasControl = false;

    #region Handler
    public delegate void TabChangedHandler(int tabIndex);
    
    // Our Event Handler!
    public event TabChangedHandler TabChangedEvent;
    #endregion

    public void ChangeTab(int newTabIndex)
    {
        // Out-of-range indices are ignored: no state changes and no event is raised.
        if (newTabIndex >= 0 && newTabIndex < buttons.Length)
        {
            tabIndex = newTabIndex;
            hasControl = true;
            if (TabChangedEvent != null)
            {
                TabChangedEvent(tabIndex);
            }
        }
    }

    public void EnableTab(int tabIndex, bool enable)
    {
        buttons[tabIndex].interactable = enable;
    }

    public void ShowTab(int tabIndex, bool show)
    {
        SceneToolbox.SetActive(buttons[tabIndex].gameObject, show);
        // Sibling order is reset to match the array, so the layout keeps the tabs in array order
        // when some of them are hidden.
        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i].transform.SetSiblingIndex(i);
        }
        HorizontalLayoutGroup layoutGroup = GetComponent<HorizontalLayoutGroup>();
        layoutGroup.enabled = true;
    }

    private void Start()
    {
        for (int i = 0; i < buttons.Length; i++)
        {
            // A copy of i for each pass; without it every lambda would capture the same loop
            // variable and pass its final value.
            int index = i;
            System.Action buttonAction = () =>
            {
                OnTabButtonSelected(index);
            };

            buttons[i].onClick.AddListener(new UnityAction(buttonAction));
        }
    }

    private void OnTabButtonSelected (int index)
    {
        if (enabled)
        {
            if (index != tabIndex || !hasControl)
            {
                ChangeTab(index);
            }
        }
    }
}
