using System.Collections;
using System.Collections.Generic;
using FullSerializer;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Test scene that imports a couple from pasted JSON or from the online import store by username
/// and code, shows both characters side by side, and can delete the downloaded record.
/// </summary>
public class MatchmakerTestingScene : MonoBehaviour
{
	private const string authKey = "YOUR_AUTH_KEY";

	// for simulating generated couples
	public CharacterVisuals visuals1;
	public CharacterVisuals visuals2;
	public UIBio bio1;
	public UIBio bio2;
	public UIBioTabs bioTabs1;
	public UIBioTabs bioTabs2;
	public Button deleteOnlineButton;

	// text import
	public RectTransform importTextRegionRT;
	public TMP_InputField importTextInputField;

	// online import
	public RectTransform importOnlineRegionRT;
	public TMP_InputField importOnlineUsernameInputField;
	public TMP_InputField importOnlineCodeInputField;

	// error text
	public TextMeshProUGUI errorText;

	// options
	public bool revealAllOnImport;

	private WebInterface webInterface;
	private OnlineMatchmakerCoupleInfo onlineCoupleInfo;

	private void Awake()
	{
		SceneToolbox.SetActive(importTextRegionRT.gameObject, false);
		// Added at runtime rather than wired in the inspector, so this scene owns its own web
		// requests.
		webInterface = gameObject.AddComponent<WebInterface>();
	}

	// Use this for initialization
	private void Start()
	{
		bioTabs1.TabChangedEvent += OnBioTabChanged;
		bioTabs2.TabChangedEvent += OnBioTabChanged;

		// start each bio on the first tab
		bioTabs1.ChangeTab(0);
		// Hidden until an online couple has been downloaded, since only that path has an id and
		// revision to delete.
		SceneToolbox.SetActive(deleteOnlineButton.gameObject, false);
	}
	
	public void SetupCharacters(Character c1, Character c2)
	{
		// generate the characters' appearances
		visuals1.character = c1;
		visuals1.GenerateCharacter();
		visuals2.character = c2;
		visuals2.GenerateCharacter();

		// reveal personalities for testing purposes
		if(revealAllOnImport)
		{
			c1.Personality.RevealAll();
			c2.Personality.RevealAll();
		}

		// fill in the bios
		bio1.Populate(c1);
		bio2.Populate(c2);

		// show or hide the delete button accordingly
		SceneToolbox.SetActive(deleteOnlineButton.gameObject, (onlineCoupleInfo != null));
	}
	
	public void ImportTextButtonClicked()
	{
		// show the import text screen
		SceneToolbox.SetActive(importTextRegionRT.gameObject, true);

		// reset the text input
		importTextInputField.text = string.Empty;
	}

	public void ImportOnlineButtonClicked()
	{
		// show the import online screen
		SceneToolbox.SetActive(importOnlineRegionRT.gameObject, true);

		// restore the last name used
		var username = PlayerPrefs.GetString("mm_import_key", string.Empty);
		importOnlineUsernameInputField.text = username;

		// reset the code entry
		importOnlineCodeInputField.text = string.Empty;
	}

	public void ImportTextSubmitButtonClicked()
	{
		// hide the import text screen
		SceneToolbox.SetActive(importTextRegionRT.gameObject, false);

		// attempt to import the couple
		var info = new OnlineMatchmakerCoupleInfo();
		// A failed parse returns false rather than throwing; the shown couple is left unchanged in
		// that case.
		var success = info.CreateFromJSON(importTextInputField.text);
		if(!success)
		{
			ShowError();
			return;
		}

		// show the characters
		SetupCharacters(info.couple.character1, info.couple.character2);
	}

	public void ImportOnlineSubmitButtonClicked()
	{
		// hide the import online screen
		SceneToolbox.SetActive(importOnlineRegionRT.gameObject, false);

		// get the couple
		DownloadCouple(importOnlineUsernameInputField.text, importOnlineCodeInputField.text);
	}

	private void DownloadCouple(string username, string code)
	{
		// save the username used
		PlayerPrefs.SetString("mm_import_key", username);

		// we only want the first 7 characters
		if (username.Length > 7)
		{
			// Only the stored username is shortened; PlayerPrefs keeps the full text, so the field
			// is refilled with what was typed. For example "Alexandra" with code "42" gives the id
			// "Alexand-42".
			username = username.Substring(0, 7);
		}

		// combine for the document id
		var id = string.Format("{0}-{1}", username, code);

		// download the data
		webInterface.Get(URL.matchmakerImportDB + id, WebInterface.Authentication.Matchmaker, OnDownloadCoupleDataComplete);
	}

	void OnDownloadCoupleDataComplete(WebInterface webInterface)
	{
		// check for an error
		if (webInterface.IsError)
		{
			// Cleared, with its delete button, so a stale couple can't be deleted after a failed download.
			onlineCoupleInfo = null;
			SceneToolbox.SetActive(deleteOnlineButton.gameObject, false);
			ShowError();
			Debug.LogError("Error: " + webInterface.Error);
			return;
		}

		// we don't care about the status code, we've already checked for for success response

		var text = webInterface.Text;
		// Assigned before parsing; a failed parse clears it again and hides the delete button, so
		// an unfilled record can't be deleted.
		onlineCoupleInfo = new OnlineMatchmakerCoupleInfo();
		var success = onlineCoupleInfo.CreateFromJSON(text);
		if(!success)
		{
			onlineCoupleInfo = null;
			SceneToolbox.SetActive(deleteOnlineButton.gameObject, false);
			ShowError();
			Debug.LogError("Failed to import data");
			return;
		}

		SetupCharacters(onlineCoupleInfo.couple.character1, onlineCoupleInfo.couple.character2);

		print(onlineCoupleInfo.GetDateVenueName());
	}

	public void DeleteCoupleButtonClicked()
	{
		// only if we have a valid couple
		if (onlineCoupleInfo == null)
			return;

		// create JSON to delete the document
		fsData data = fsData.CreateDictionary();
		// The id and revision must both match the stored document for the server to accept the
		// bulk delete.
		data.AsDictionary.Add("_id", new fsData(onlineCoupleInfo.id));
		data.AsDictionary.Add("_rev", new fsData(onlineCoupleInfo.revision));
		data.AsDictionary.Add("_deleted", new fsData(true));
		// Posted to the database root rather than the document path, as a single document body
		// with the deleted flag.
		var json = fsJsonPrinter.CompressedJson(data);

		webInterface.Post(URL.matchmakerImportDB, json, WebInterface.DataType.Json, WebInterface.Authentication.Matchmaker, OnDeleteCoupleDataComplete);
	}

	void OnDeleteCoupleDataComplete(WebInterface webInterface)
	{
		// check for an error
		if (webInterface.IsError)
		{
			Debug.LogError("Error: " + webInterface.Error);
			return;
		}

		// Relies on onlineCoupleInfo still being the couple that was deleted; a download finishing
		// in between would replace it.
		Debug.Log("Deleted couple with id " + onlineCoupleInfo.id);
		onlineCoupleInfo = null;
		SceneToolbox.SetActive(deleteOnlineButton.gameObject, false);
	}

	/// <summary>
	/// Keeps both bios on the same page. The other tab bar is changed with false, which is assumed
	/// to stop it raising its event again and looping back here.
	/// </summary>
	private void OnBioTabChanged(UIBioTabs bioTabs, int tabIndex)
	{
		// tell the bio to show that page
		bio1.ShowPage(tabIndex);
		bio2.ShowPage(tabIndex);

		// tell the other tabs to change too
		if (bioTabs != bioTabs1)
		{
			bioTabs1.ChangeTab(tabIndex, false);
		}
		else
		{
			bioTabs2.ChangeTab(tabIndex, false);
		}
	}

	private void ShowError()
	{
		// Stops any earlier error timer so a second error restarts the full two seconds instead of
		// being hidden early.
		StopAllCoroutines();
		StartCoroutine(ShowErrorCoroutine());
	}

	private IEnumerator ShowErrorCoroutine()
	{
		SceneToolbox.SetActive(errorText.gameObject, true);
		yield return new WaitForSeconds(2.0f);
		SceneToolbox.SetActive(errorText.gameObject, false);
	}
}
