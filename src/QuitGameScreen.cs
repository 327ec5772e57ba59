/*
 * A quit confirmation screen that shows a random kitty quote, quits the application, or hands
 * control back to the pause menu through onCloseScreen.
 */
using UnityEngine;

public class QuitGameScreen : MonoBehaviour
{
    public PauseMenu pauseMenu;
    public KittyMessage smallKitty;

    public System.Action onCloseScreen;
    public void Populate()
    {
        string category = "negative01";
        // The integer Range excludes 11, so keys run from #kittyQuit1 to #kittyQuit10; the voice
        // line plays only if VocalTools exists.
        int randomKittyQuote = Random.Range(1, 11);
        string key = "#kittyQuit" + randomKittyQuote;

        string description = GameText.GetString(key);
        smallKitty.ShowSpeechAndTitle(description, null, "negative");

        VocalTools vocalTools = Top.Instance.sceneRoot.VocalTools;
        if (vocalTools != null)
            vocalTools.PlayKittyVoice(category, key);
    }

    public void QuitGame()
    {
        Application.Quit();
	}

    public void BackToPauseMenu()
    {
        if (onCloseScreen != null)
            onCloseScreen();

        pauseMenu.PlayBackSFX();
    }
}
