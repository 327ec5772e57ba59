/*
 * Switches a sidebar panel between a character directory list and a private-message view for one
 * selected character. showingPrivateMessages records which view is up, and every path that changes
 * the view goes through ShowDirectory or ShowPrivateMessages. Populate keeps the message view only
 * when three things hold: it was already showing, the messages component allows it, and the
 * timeout since UpdateLastClosedTime has not expired. Otherwise it falls back to the list. The
 * back button either returns to the list or, when the list is already showing, hands off to
 * whatever was assigned to onClosePressed.
 */
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;

public class UISidebarDirectory : MonoBehaviour
{
    // If the player hasn't opened the box within this amount of time, reset to the directory page.
    private const float secondsBeforeResettingToListView = 3.0f;

    public UIDirectory directory;
    public UIPrivateMessages privateMessages;
    public Button backButton;
    public Image backButtonImage;
    public SpriteCollection uiSpriteCollection;

    private bool showingPrivateMessages;
    /// <summary>
    /// Starting at float.MinValue makes the timeout count as expired before any close is recorded,
    /// so the first Populate always opens the list.
    /// </summary>
    private float lastClosedTime = float.MinValue;

    public System.Action onClosePressed;

    public void Populate()
    {
        bool showPM = showingPrivateMessages && privateMessages.CanShowPrivateMessages() &&
                      !CheckReturnToListViewTimeout();
        if (showPM)
        {
            privateMessages.UpdateMessages();
        }
        else
        {
            ShowDirectory();
        }

        // Selecting a character in the directory is routed here, which is the only way the message
        // view gets opened.
        directory.DirectoryCharacterSelected = DirectoryCharacterSelected;
    }

    public void BackButtonPressed()
    {
        if (showingPrivateMessages)
        {
            ShowDirectory();
        }
        else
        {
            onClosePressed?.Invoke();
        }
    }

    public void UpdateLastClosedTime()
    {
        // Called when the tab is closed by the user
        lastClosedTime = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// Unlike Populate, this refreshes whichever view is current without applying the close
    /// timeout.
    /// </summary>
    public void UpdateDirectory()
    {
        if (showingPrivateMessages)
        {
            privateMessages.UpdateMessages();
        }
        else
        {
            ShowDirectory();
        }
    }

    private void ShowDirectory()
    {
        SceneToolbox.SetActive(directory.gameObject, true);
        SceneToolbox.SetActive(privateMessages.gameObject, false);
        directory.Populate();
        privateMessages.Close();

        showingPrivateMessages = false;
        SceneToolbox.SetActive(backButton.gameObject, false);
    }

    private void ShowPrivateMessages(int characterID)
    {
        SceneToolbox.SetActive(directory.gameObject, false);
        SceneToolbox.SetActive(privateMessages.gameObject, true);
        showingPrivateMessages = true;
        privateMessages.Populate(characterID);

        SceneToolbox.SetActive(backButton.gameObject, true);
        backButtonImage.sprite = uiSpriteCollection.GetSpriteByName("back");
    }

    private void DirectoryCharacterSelected(int characterID)
    {
        ShowPrivateMessages(characterID);
    }

    /// <summary>
    /// Worked example: closed at 10.0s, reopened at 12.5s gives 2.5 &lt; 3, so false and the
    /// messages stay; reopened at 13.0s gives 3.0 &gt;= 3, so true and the list returns.
    /// </summary>
    private bool CheckReturnToListViewTimeout()
    {
        float time = Time.realtimeSinceStartup;
        if (time - lastClosedTime >= secondsBeforeResettingToListView)
        {
            return true;
        }

        return false;
    }
}
