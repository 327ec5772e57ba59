using UnityEngine;
using TMPro;
using FullSerializer;
using DarkTonic.MasterAudio;

/// <summary>
/// Screen with three subpages: details entry, importing (downloading or failed), and the imported
/// couple preview. Only one subpage is shown at a time.
/// </summary>
public class MatchmakerImportScreen : MonoBehaviour
{
    public RectTransform detailsParentRT;
    public RectTransform importingParentRT;
    public RectTransform importedParentRT;

    public TextWithLinks instructionsText;

    // Details subpage:
    public TMP_InputField usernameInputField;
    public TMP_InputField codeInputField;

    // Importing subpage:
    public RectTransform importDownloadingRT;
    public RectTransform importFailedRT;
    public TextMeshProUGUI errorMessageText; // "Check that your username and code are correct and try again"

    // "Congrats! You found a couple to import"
    public TextMeshProUGUI namesText;
    public TextMeshProUGUI importInfoText;

    public UICharacterVisuals visuals1;
    public UICharacterVisuals visuals2;

    WebInterface webInterface;
    OnlineMatchmakerCoupleInfo onlineCoupleInfo;

    /// <summary>
    /// Always opens on the details subpage. Only the username is restored from prefs, so the code
    /// field keeps whatever it held before.
    /// </summary>
    public void Populate()
    {
        SceneToolbox.SetActive(gameObject, true);

        ReturnToDetailsSubpage();

        // Restore previous username
        string lastUsername = PlayerPrefs.GetString("mm_import_key", string.Empty);
        usernameInputField.text = lastUsername;

        // Populate instructional text and set link handler
        instructionsText.LinkSelectedDelegate = OnInstructionsLinkSelected;
    }

    public void ImportButtonClicked()
    {
        // The full typed username is saved below, before it is cut to seven characters for the
        // key.
        string theUsername = usernameInputField.text;
        
        // Save username for when they next open the panel
        PlayerPrefs.SetString("mm_import_key", theUsername);

        // Legacy code: used to have a max number of characters:
        if (theUsername.Length > 7) { theUsername = theUsername.Substring(0, 7); }

        // The code that they typed in
        string code = codeInputField.text;

        // Username and code combined, used as the database key
        string key = string.Format("{0}-{1}", theUsername, code);

        // We're going to check the server that this key is valid....

        // ...but first, show the "downloading data" subpage on the import screen.
        SceneToolbox.SetActive(detailsParentRT.gameObject, false);
        SceneToolbox.SetActive(importingParentRT.gameObject, true);
        SceneToolbox.SetActive(importedParentRT.gameObject, false);

        SceneToolbox.SetActive(importDownloadingRT.gameObject, true);
        SceneToolbox.SetActive(importFailedRT.gameObject, false);

        // Add a webinterface script if one hasn't been added...
        if (webInterface == null)
        {
            webInterface = gameObject.AddComponent<WebInterface>();
        }

        // The key is appended to the URL without escaping, so characters such as '/' or '?' in the
        // username or code become part of the URL path or query.
        string downloadURL = URL.matchmakerImportDB + key;

        // If we don't find a matchmaker database with this key, the webinterface will throw an error, and the code inside the
        // -OnDownloadCoupleDataComplete- function will be run

        webInterface.Get(downloadURL, WebInterface.Authentication.Matchmaker, OnDownloadCoupleDataComplete);
    }

    // e.g. couple may not be found, or we might be offline
    public void FailedOKButtonClicked()
    {
        // Show the details subpage of the panel
        ReturnToDetailsSubpage();
    }

    public void CancelImportButtonClicked()
    {
        ReturnToDetailsSubpage();
    }

    /// <summary>
    /// Relies on a successful download having set onlineCoupleInfo, and on a BlackBookScreen above
    /// this object in the hierarchy.
    /// </summary>
    public void ChooseImportButtonClicked()
    {
        Top.Instance.matchmakerCoupleInfo = onlineCoupleInfo;
        
        BlackBookScreen bb = GetComponentInParent<BlackBookScreen>();

        bb.OnCoupleChosen(onlineCoupleInfo.couple);
    }

    /// <summary>
    /// Cancelling the request and clearing the shared couple info mean a late or abandoned import
    /// is not adopted.
    /// </summary>
    public void CancelImport()
    {
        if (webInterface != null)
        {
            webInterface.Cancel();
        }

        Top.Instance.matchmakerCoupleInfo = null;
    }

    // Go back to the first subpage of the import panel
    void ReturnToDetailsSubpage()
    {
        SceneToolbox.SetActive(detailsParentRT.gameObject, true);
        SceneToolbox.SetActive(importingParentRT.gameObject, false);
        SceneToolbox.SetActive(importedParentRT.gameObject, false);
    }

    // Link e.g. faq
    void OnInstructionsLinkSelected(string linkID)
    {
        if (ToolBox.StringCompare(linkID, "faq"))
        {
            Application.OpenURL("http://www.valtelin.com/love-life-faq");
        }
    }

    /// <summary>
    /// Downloaded couple data. Reads the downloaded JSON
    /// </summary>
    /// <param name="webInterface">The webInterface object that was doing the downloading</param>
    void OnDownloadCoupleDataComplete(WebInterface webInterface)
    {
        // errorMessage starts out filled in, so the failure branch at the end runs on an error or
        // on corrupt data. The success path must set it to null or empty for the imported subpage
        // to stay up.
        string errorMessage = GameText.Hardcoded("Failed to download couple data. Check the username and code before trying again.");

        if (webInterface.IsError)
        {
            // We didn't find a couple with this key (username + code) in the MatchmakerDB
            try
            {
                // Parse the "error" text, which is in JSON format:
                fsData data = fsJsonParser.Parse(webInterface.Error);

                // Deleted means it was already imported by another user
                if (data.AsDictionary.ContainsKey("reason"))
                {
                    // {"message":"Key not found","reason":"not_found"}
                    string reason = data.AsDictionary["reason"].AsString;

                    // Only "deleted" gets its own message. Any other reason, such as "not_found",
                    // keeps the generic username-and-code message.
                    if (ToolBox.StringCompare(reason, "deleted"))
                    {
                        errorMessage = GameText.Hardcoded("Failed to download couple data. This couple has either expired or already been used.");
                    }
                }
            }
            catch { }

            Debug.LogError("Error: " + webInterface.Error);

            errorMessageText.text = errorMessage;
        }
        else
        {
            string data = webInterface.Text;

            // This replaces any earlier result, so ChooseImportButtonClicked always adopts the
            // latest download, even one that failed to parse.
            onlineCoupleInfo = new OnlineMatchmakerCoupleInfo();

            if (onlineCoupleInfo.CreateFromJSON(data))
            {
                SceneToolbox.SetActive(detailsParentRT.gameObject, false);
                SceneToolbox.SetActive(importingParentRT.gameObject, false);
                SceneToolbox.SetActive(importedParentRT.gameObject, true);

                visuals1.character = onlineCoupleInfo.couple.character1;
                visuals1.GenerateCharacter();
				
                visuals2.character = onlineCoupleInfo.couple.character2;
                visuals2.GenerateCharacter();


                CharacterAnimator ca1 = visuals1.GetComponent<CharacterAnimator>();
                ca1.LookAtPlayer();

                CharacterAnimator ca2 = visuals2.GetComponent<CharacterAnimator>();
                ca2.LookAtPlayer();

                namesText.text = string.Format("{0} & {1}", 
                    onlineCoupleInfo.couple.character1.GetDisplayName(),
                    onlineCoupleInfo.couple.character2.GetDisplayName());

                // GameText.Hardcoded receives the already-formatted string, so the username and
                // venue name are part of the text it gets.
                importInfoText.text = GameText.Hardcoded(string.Format("Matched by<br><b><size=130%>{0}</size></b><br>at<br><b><size=130%>{1}</size></b>",
                    onlineCoupleInfo.username,
                    onlineCoupleInfo.GetDateVenueName()));

                errorMessage = null;
            }
            else
            {
                errorMessage = GameText.Hardcoded("Could not import couple data because it is corrupted");
            }
        }

        // On success, errorMessage has been cleared, so this block only hides the downloading
        // view and shows the failed view when the import failed.
        if (!string.IsNullOrEmpty(errorMessage))
        {
            // import failed ... 

            // Couple not found
            SceneToolbox.SetActive(importDownloadingRT.gameObject, false);
            SceneToolbox.SetActive(importFailedRT.gameObject, true);

            errorMessageText.text = errorMessage;
        }
    }
}
