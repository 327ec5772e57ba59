/*
 * Wraps a tab control so the selected tab button sits under the foreground transform and the
 * others under the background one. Tab changes are relayed as an event that also carries this
 * component.
 */
using UnityEngine;

public class UIBioTabs : MonoBehaviour
{
    public delegate void TabChangedHandler(UIBioTabs bioTabs, int tabIndex);
    public event TabChangedHandler TabChangedEvent;

    public RectTransform backgroundTabRT;
    public RectTransform foregroundTabRT;
    public UITabControl tabControl;

    private bool sendTabChangedEvent = true;

    private bool initialised;

    // Use this for initialization
    public void Init()
    {
        if (initialised == false)
        {
            // Removing before adding keeps a single subscription even if Init runs again.
            tabControl.TabChangedEvent -= OnTabChanged;
            tabControl.TabChangedEvent += OnTabChanged;

            initialised = true;
        }
    }

    public void ChangeTab(int newTabIndex, bool sendTabChangedEvent = true)
    {
        Init();
        // The flag is restored right afterwards, so it only silences a change event raised while
        // tabControl.ChangeTab runs.
        this.sendTabChangedEvent = sendTabChangedEvent;
        tabControl.ChangeTab(newTabIndex);
        this.sendTabChangedEvent = true;
    }

    public void UpdateSelectedTab(int tabIndex)
    {
        for (int i = 0; i < tabControl.buttons.Length; ++i)
        {
            if (i != tabIndex)
            {
                SceneToolbox.SetParent(tabControl.buttons[i].gameObject, backgroundTabRT.gameObject, false);
            }
        }
        // Unselected buttons are reparented first, then the selected one; tabIndex must be a valid
        // index into buttons.
        SceneToolbox.SetParent(tabControl.buttons[tabIndex].gameObject, foregroundTabRT.gameObject, false);
    }

    private void OnTabChanged(int tabIndex)
    {
        UpdateSelectedTab(tabIndex);
        if (sendTabChangedEvent && TabChangedEvent != null)
        {
            TabChangedEvent(this, tabIndex);
        }
    }

    private void OnDestroy()
    {
        tabControl.TabChangedEvent -= OnTabChanged;
    }
}
