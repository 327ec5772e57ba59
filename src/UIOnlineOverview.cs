/*
 * Shows the player's online status and lets them opt in to or out of avatar upload. It shows one
 * of four panels at a time: overview, loading, result or confirm-disable. HideAll clears all four
 * before the next is shown. Populate shows loading, then chains asynchronous callbacks:
 * connectivity, avatar data for the online ID, then player stats if the account is linked. Every
 * branch of that chain ends in ShowOverview. Enable and delete requests report on the result
 * panel, whose continue button reruns Populate or returns to the overview according to
 * actionAfterResultScreen. Back writes changed online flags into the "GameA" save.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIOnlineOverview : MonoBehaviour
{
    /// <summary>
    /// Chooses what the result panel's continue button does: refresh everything, or just redisplay
    /// the existing overview.
    /// </summary>
    public enum ActionAfterResult {
        ShowOverview,
        Populate,
    }

    public RectTransform overviewParentRT = null;
    public RectTransform loadingParentRT = null;
    public RectTransform resultParentRT = null;
    public RectTransform confirmDisableOnlineParentRT = null;

    public TextMeshProUGUI onlineStatusText = null;

    public TextMeshProUGUI onlineIDText = null;

    public TextMeshProUGUI avatarDataText = null;
    public UIImage avatarDataImage = null;

    public TextMeshProUGUI friendsDataText = null;
    public UIImage friendsDataImage = null;

    public RectTransform enableDisableParentRT = null;
    public Button enableOnlineButton = null;
    public Button disableOnlineButton = null;
    public TextMeshProUGUI enableDisableInfoText = null;

    public Toggle shareUsageDataToggle = null;

    public GameObject downloadingTweenObject = null;
    /// <summary>
    /// The looping spinner tween for the loading panel; OnEnable creates it and OnDisable cancels
    /// it.
    /// </summary>
    private LTDescr downloadingTween = null;

    public TextMeshProUGUI resultText = null;
    public UIImage resultImage = null;

    public Button backButton = null;

    private ActionAfterResult actionAfterResultScreen = ActionAfterResult.Populate;

    /// <summary>
    /// Set by a successful upload or delete, and also by usage toggle changes detected on Back. It
    /// triggers a save when the screen is left.
    /// </summary>
    private bool dataChanged = false;

    public void Populate()
    {
        SceneToolbox.SetActive(this.gameObject, true);
        
        HideAll();

        // The toggle is re-read from the player each time, discarding any unsaved toggle change
        // from a previous visit.
        shareUsageDataToggle.isOn = GameWorld.GameState.player.onlineShareUsageData;

        SceneToolbox.SetActive(loadingParentRT.gameObject, true);

        // Everything in this callback runs later. The loading panel stays up until a branch calls
        // ShowOverview directly or through an error or offline setup.
        Top.Instance.Online.CheckIsOnline(delegate(bool online) {
            if (online) {
                onlineStatusText.text = GameText.Hardcoded("Online Status: <color=green>Online</color>");

                // Without opt-in, no server lookup is made and the screen offers the Enable
                // button.
                if (GameWorld.GameState.player.onlineOptIn)
                {
                    Top.Instance.Online.DoesAvatarDataExistForID(GameWorld.GameState.player.onlineID, delegate(bool avatarDataExists) {
                        if (avatarDataExists) {
                            avatarDataImage.ChangeSprite("accept");
                            avatarDataText.text = GameText.Hardcoded("Online");

                            SceneToolbox.SetActive(enableOnlineButton.gameObject, false);
                            SceneToolbox.SetActive(disableOnlineButton.gameObject, true);
                            // A confirmed avatar switches the panel to offer Disable, with its
                            // warning text.
                            enableDisableInfoText.text = "This will delete all your information from the server.";

                            // Friends data is checked only for linked accounts; otherwise the link
                            // prompt is shown.
                            if (GameWorld.GameState.player.onlineLinkAccount) {
                                Top.Instance.Online.DoesPlayerStatsDataExistForID(GameWorld.GameState.player.onlineID, delegate(bool playerStatsExists) {
                                    if (playerStatsExists) {
                                        friendsDataImage.ChangeSprite("accept");
                                        friendsDataText.text = GameText.Hardcoded("Online");

                                        ShowOverview();
                                    }
                                    else {
                                        SetupLinkAccountFriendsErrorMessage();
                                        ShowOverview();
                                    }
                                });
                            }
                            else {
                                SetupLinkAccountFriendsErrorMessage();
                                ShowOverview();
                            }
                        }
                        else {
                            // Opt-in is set but the server has no avatar for this ID, so Enable is
                            // offered again.
                            SetupAvatarInfoErrorMessage(GameText.Hardcoded("There is an error with your online ID."));
                        }
                    });
                }
                else
                {
                    SetupAvatarInfoErrorMessage(GameText.Hardcoded("Click the 'Enable Online' button to upload your avatar."));
                }
            } else {
                onlineStatusText.text = GameText.Hardcoded("Online Status: <color=red>Offline</color>");
                PrepareForOffline();
            }
        });
    }

    public void BackButtonClicked()
    {
        // Compared before assignment, so a toggle flip followed by a flip back counts as no
        // change.
        bool usageChanged = (GameWorld.GameState.player.onlineShareUsageData != shareUsageDataToggle.isOn);
        GameWorld.GameState.player.onlineShareUsageData = shareUsageDataToggle.isOn;

        if (dataChanged || usageChanged) {
            SaveGameAfterOnlineChange();
        }
        // Reset so the next visit starts without a pending save.
        dataChanged = false;

        // Expects a UIAvatarInfo on this object or a parent; control returns there.
        var compInfo = GetComponentInParent<UIAvatarInfo>();
        compInfo.ReturnToInfo();
    }

    public void EnableOnlineButtonPressed()
    {
        HideAll();
        SceneToolbox.SetActive(loadingParentRT.gameObject, true);

        // Both flags are set before the upload's result is known.
        GameWorld.GameState.player.onlineOptIn = true;
        GameWorld.GameState.player.onlineShareUsageData = true;
        Top.Instance.Online.UploadPlayerAvatar(GameWorld.GameState.player, delegate(bool success) {
            HideAll();
            SceneToolbox.SetActive(resultParentRT.gameObject, true);

            // On success, continue reruns Populate so every status reflects the server. On
            // failure, it shows the overview as it was.
            if (success) {
                dataChanged = true;
                resultImage.ChangeSprite("accept");
                resultText.text = GameText.Hardcoded("Uploaded player avatar information!");
                actionAfterResultScreen = ActionAfterResult.Populate;
            }
            else {
                resultImage.ChangeSprite("cancel");
                resultText.text = GameText.Hardcoded("Failed to upload player avatar information! Please try again!");
                actionAfterResultScreen = ActionAfterResult.ShowOverview;
            }
        });
    }

    public void DisableOnlineButtonPressed()
    {   
        HideAll();
        // Deletion waits for the confirm panel; ConfirmDeleteOnline or CancelDisableOnline leaves
        // it.
        SceneToolbox.SetActive(confirmDisableOnlineParentRT.gameObject, true);
    }

    public void CancelDisableOnline()
    {
        HideAll();
        SceneToolbox.SetActive(overviewParentRT.gameObject, true);
    }

    public void ConfirmDeleteOnline()
    {
        // Opt-in is cleared immediately. With an empty or null ID no request is sent, and the
        // confirm panel stays up.
        GameWorld.GameState.player.onlineOptIn = false;
        if (!String.IsNullOrEmpty(GameWorld.GameState.player.onlineID))
        {
            Top.Instance.Online.DeleteOnlineDataForId(GameWorld.GameState.player.onlineID, delegate(bool success) {
                HideAll();
                SceneToolbox.SetActive(resultParentRT.gameObject, true);

                if (success) {
                    dataChanged = true;
                    resultImage.ChangeSprite("accept");
                    resultText.text = GameText.Hardcoded("Deleted all player information from the server!");
                    actionAfterResultScreen = ActionAfterResult.Populate;
                }
                else {
                    resultImage.ChangeSprite("cancel");
                    resultText.text = GameText.Hardcoded("Failed to delete player information from the server! Please try again!");
                    actionAfterResultScreen = ActionAfterResult.ShowOverview;
                }
            });
        }
    }

    public void ResultContinueButtonClicked() {
        // Uses the action stored by the last upload or delete callback.
        if (actionAfterResultScreen == ActionAfterResult.Populate) {
            Populate();
        } else if (actionAfterResultScreen == ActionAfterResult.ShowOverview) {
            ShowOverview();
        }
    }

    private void SetupAvatarInfoErrorMessage(string message)
    {
        avatarDataImage.ChangeSprite("cancel");
        avatarDataText.text = message;

        // Friends data depends on avatar data, so it is marked as blocked whenever the avatar
        // check fails.
        friendsDataImage.ChangeSprite("cancel");
        friendsDataText.text = GameText.Hardcoded("Please resolve the 'Avatar Data' first.");

        SceneToolbox.SetActive(enableOnlineButton.gameObject, true);
        SceneToolbox.SetActive(disableOnlineButton.gameObject, false);
        enableDisableInfoText.text = "This will upload your avatar to the server.";

        // Error setups finish by showing the overview, which ends the loading state.
        ShowOverview();
    }

    private void SetupLinkAccountFriendsErrorMessage()
    {
        friendsDataImage.ChangeSprite("cancel");

        string accountType = String.Empty;
        var loginType = SocialManager.FriendLoginType;
        // Only the Facebook login type supplies a name; for any other value, accountType stays
        // empty in the message.
        if (loginType == SocialManager.FriendFeaturesCondition.UseFacebook) {
            accountType = "Facebook";
        }
        friendsDataText.text = GameText.Hardcoded(string.Format("Link your {0} account to use friends data.", accountType));

        ShowOverview();
    }

    private void UpdateOnlineIDText()
    {
        // The ID line appears only when the player is opted in and has a non-empty ID.
        if (GameWorld.GameState.player.onlineOptIn && !String.IsNullOrEmpty(GameWorld.GameState.player.onlineID))
        {
            SceneToolbox.SetActive(onlineIDText.gameObject, true);
            onlineIDText.text = GameText.Hardcoded("Your online ID is " + GameWorld.GameState.player.onlineID);
        }
        else {
            SceneToolbox.SetActive(onlineIDText.gameObject, false);
        }
    }

    private void PrepareForOffline()
    {
        // ShowOverview re-enables the enable/disable group, so it is called first and the group is
        // hidden afterwards.
        ShowOverview();
        SceneToolbox.SetActive(enableDisableParentRT.gameObject, false);

        // Both statuses show the "Question" sprite because neither can be checked offline.
        avatarDataImage.ChangeSprite("Question");
        avatarDataText.text = GameText.Hardcoded("Please enable the internet on your device.");

        friendsDataImage.ChangeSprite("Question");
        friendsDataText.text = GameText.Hardcoded("Please enable the internet on your device.");
    }

    private void ShowOverview()
    {
        HideAll();

        SceneToolbox.SetActive(overviewParentRT.gameObject, true);
        SceneToolbox.SetActive(enableDisableParentRT.gameObject, true);
        SceneToolbox.SetActive(backButton.gameObject, true);

        // Runs on every overview display, so the ID line follows opt-in changes.
        UpdateOnlineIDText();
    }

    private void HideAll()
    {
        SceneToolbox.SetActive(overviewParentRT.gameObject, false);
        SceneToolbox.SetActive(loadingParentRT.gameObject, false);
        SceneToolbox.SetActive(resultParentRT.gameObject, false);
        SceneToolbox.SetActive(confirmDisableOnlineParentRT.gameObject, false);

        // The back button is hidden with the panels, so the screen cannot be left while loading,
        // confirming or viewing a result; only ShowOverview restores it.
        SceneToolbox.SetActive(backButton.gameObject, false);
    }

    private void SaveGameAfterOnlineChange()
    {
        SaveData saveData = new SaveData();
        // Only the three online fields are copied into the stored save, so the rest of "GameA" is
        // left as stored. If the load fails, nothing is written.
        if (SaveHelper.LoadGame("GameA", out saveData)) {

            saveData.gameState.player.onlineOptIn = GameWorld.GameState.player.onlineOptIn;
            saveData.gameState.player.onlineID = GameWorld.GameState.player.onlineID;
            saveData.gameState.player.onlineShareUsageData = GameWorld.GameState.player.onlineShareUsageData;

            SaveHelper.SaveGame("GameA", saveData, true);
        }
    }

    private void OnEnable()
    {
        if (downloadingTween == null) {
            // One full -360° turn around z every 2 seconds, looped. The null check stops a second
            // tween stacking on a repeat enable.
            downloadingTween = LeanTween.rotateAround(downloadingTweenObject, Vector3.forward, -360f, 2f);
            downloadingTween.setLoopClamp();
        }
    }

    private void OnDisable()
    {
        if (downloadingTween != null) {
            // Cancelled by id and cleared, so the next OnEnable starts a fresh spinner.
            LeanTween.cancel(downloadingTween.uniqueId);
            downloadingTween = null;
        }
    }
}
