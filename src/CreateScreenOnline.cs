/*
 * Keeps the player's online opt-in flag and usage-data flag equal to a single toggle. Populate
 * copies the toggle's current state so the flags match even if the toggle is never changed,
 * OnToggleChanged updates both flags on each change, and PrivacyPolicy opens the policy address.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreateScreenOnline : MonoBehaviour
{
    public CreateCharacterFlow flow;
    public Toggle toggle;

    public void Populate()
    {
        SceneToolbox.SetActive(gameObject, true);
        SceneToolbox.SetActive(flow.backButton.gameObject, false);
        SceneToolbox.SetActive(flow.nextButton.gameObject, true);

        GameWorld.GameState.player.onlineOptIn = toggle.isOn;
        GameWorld.GameState.player.onlineShareUsageData = toggle.isOn;
    }

    public void OnToggleChanged(bool value)
    {
        GameWorld.GameState.player.onlineOptIn = value;
        GameWorld.GameState.player.onlineShareUsageData = value;
        flow.MakeSelectionSFX();
    }

    public void PrivacyPolicy()
    {
        Application.OpenURL(URL.privacyPolicy);
    }
}
