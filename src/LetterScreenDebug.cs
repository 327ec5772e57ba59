/*
 * Shows a sender and a subject character with their display names and love scores. Populate shows
 * the panel and clears both characters; SetupCharacters then stores them and fills the four texts.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class LetterScreenDebug : MonoBehaviour
{
    public Text senderNameText;
    public Text subjectNameText;
    public Text senderMoodText;
    public Text subjectMoodText;

    public bool showRelationshipChange;

    public Character sender;

    public Character subject;

    public RelationshipUpdateScreen.DisplayStatus relationshipUpdateStatus;
    
    public void Populate(LetterBase letter)
	{
        SceneToolbox.SetActive(base.gameObject, true);
        HideAll();
        sender = null;
        subject = null;
        showRelationshipChange = false;
    }

    public void SetupCharacters(Character sender, Character subject)
    {
        this.sender = sender;
        this.subject = subject;
        senderNameText.text = sender.GetDisplayName();
        subjectNameText.text = subject.GetDisplayName();
        // The score is printed as read, e.g. "Mood = 12".
        senderMoodText.text = $"Mood = {sender.Relationships.loveScore}";
        subjectMoodText.text = $"Mood = {subject.Relationships.loveScore}";
    }

    void HideAll()
    {
    }
}
