/*
 * Drives a status-update preview between two random characters, a posting one and a tagged one. A
 * StatusUpdateBuilder is given default subjects, the UI subject items are bound to its scoring
 * objects, and every change of character or option flag rebuilds the status text. Start runs Init
 * and SetCharacters before assigning subjects and calling UpdateStatus. UpdateStatus shows either
 * the built text with its template key or a warning when the builder returns nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatusTestingScene : MonoBehaviour
{
	private const string defaultActivity = "#activityName05";
	private const string defaultOtherActivity = "#activityName51";
	private const string defaultLocation = "#location001";
	private const string defaultJudgementCategory = "Clothes";

	public Text postingCharacterNameText;
	public Text taggedCharacterNameText;
	public Text statusHeaderText;
	public Text statusWarningText;
	public Text statusContentText;

	public StatusTestingSubjectItem activityItem;
	public StatusTestingSubjectItem otherActivityItem;
	public StatusTestingSubjectItem locationItem;
	public StatusTestingSubjectItem judgementItem;

	private Character postingCharacter;
	private Character taggedCharacter;
	private StatusUpdateBuilder statusUpdateBuilder = new StatusUpdateBuilder();

	private void Start ()
	{
		postingCharacter = Character.Create();
		// Passing false skips UpdateStatus, because the builder has not been initialised at this
		// point.
		NewPostingCharacter(false);

		taggedCharacter = Character.Create();
		NewTaggedCharacter(false);

		statusUpdateBuilder.Init();
		statusUpdateBuilder.SetCharacters(postingCharacter, taggedCharacter);

		statusUpdateBuilder.activityScoring.subject = defaultActivity;
		statusUpdateBuilder.otherActivityScoring.subject = defaultOtherActivity;
		statusUpdateBuilder.locationScoring.subject = defaultLocation;
		statusUpdateBuilder.judgementScoring.subject = defaultJudgementCategory;

		statusUpdateBuilder.writeEmoticons = false;

		activityItem.Populate(statusUpdateBuilder.activityScoring);
		otherActivityItem.Populate(statusUpdateBuilder.otherActivityScoring);
		locationItem.Populate(statusUpdateBuilder.locationScoring);
		judgementItem.Populate(statusUpdateBuilder.judgementScoring);

		UpdateStatus();
	}

	public void UpdateStatus ()
	{
		// Set again on every rebuild so the builder works with the current state of both
		// characters.
		statusUpdateBuilder.SetCharacters(postingCharacter, taggedCharacter);
		string newStatus = statusUpdateBuilder.MakeStatus();

		if (!string.IsNullOrEmpty(newStatus))
		{
			if (!statusUpdateBuilder.showSymbols)
			{
				// With symbols hidden, the @tag1 placeholder is replaced by the tagged character's
				// display name; with symbols shown, the placeholder stays in the text.
				newStatus = newStatus.Replace("@tag1", taggedCharacter.GetDisplayName());
			}

			SceneToolbox.SetActive(statusWarningText.gameObject, false);
			SceneToolbox.SetActive(statusContentText.gameObject, true);

			statusContentText.text = newStatus;
			statusHeaderText.text = "Status Text - " + statusUpdateBuilder.templateKeyUsed;
		}
		else
		{
			// A null or empty status shows the warning, clears the content and drops the template
			// key from the header.
			SceneToolbox.SetActive(statusWarningText.gameObject, true);
			SceneToolbox.SetActive(statusContentText.gameObject, false);

			statusContentText.text = string.Empty;
			statusHeaderText.text = "Status Text";
		}
	}

	public void NewPostingCharacter (bool updateStatus)
	{
		// Regenerates the existing Character object in place, so the references held by the scene
		// and the builder stay the same.
		postingCharacter.NewRandomCharacter(false);
		postingCharacterNameText.text = postingCharacter.GetDisplayName();

		if (updateStatus)
		{
			UpdateStatus();
		}
	}

	public void NewTaggedCharacter (bool updateStatus)
	{
		taggedCharacter.NewRandomCharacter(false);
		taggedCharacterNameText.text = taggedCharacter.GetDisplayName();

		if (updateStatus)
		{
			UpdateStatus();
		}
	}

	public void ShowSymbolsToggled (bool enabled)
	{
		statusUpdateBuilder.showSymbols = enabled;
		UpdateStatus();
	}

	public void SharedActivityToggle (bool enabled)
	{
		statusUpdateBuilder.isActivityShared = enabled;
		// The other character's activity item is disabled while the activity is shared.
		otherActivityItem.SetEnabled(!enabled);
		UpdateStatus();
	}

	public void MakePartnersToggle (bool enabled)
	{
		statusUpdateBuilder.areCharactersPartners = enabled;
		UpdateStatus();
	}

	public void ReplannedActivityToggle (bool enabled)
	{
		statusUpdateBuilder.isReplannedActivity = enabled;
		UpdateStatus();
	}
}
