/*
 * A debug panel for a relationship threshold message between a sender and a subject character. It
 * labels two buttons, marks the related messages finished, and on a button press applies the
 * outcome and switches to the update screen. A score above 50 means the buttons decide a level-up
 * attempt, otherwise a level-down attempt. Populate must run first, because the button handlers
 * and ShowFeedbackScreen read the stored message.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class RelationshipLevelDebugScreen : MonoBehaviour
{
    public RelationshipUpdateScreen relationshipUpdateScreen;
    public Text successButtonText;
    public Text failureButtonText;

    /// <summary>
    /// Held as the base message type, and checked for the threshold type before its subject is
    /// read.
    /// </summary>
    private PrivateSubjectActionMessage message;
    
    public void Populate(RelationshipThresholdMessage message)
    {
        SceneToolbox.SetActive(this.gameObject, true);

        this.message = message;

        // Scores above 50 offer an upgrade; 50 or below offers a save or a downgrade. The handlers
        // repeat the same test, so the labels match the action taken.
        if(message.relationshipScore > 50)
        {
            successButtonText.text = "Upgrade relationship";
            failureButtonText.text = "Fail relationship upgrade";
        }
        else
        {
            successButtonText.text = "Save relationship";
            failureButtonText.text = "Downgrade Relationship";
        }

        UpdateMessagesInInbox(message);
    }

    public void PositiveButtonPressed()
    {
        RelationshipUpdateScreen.DisplayStatus status = RelationshipUpdateScreen.DisplayStatus.LevelUp;

        Character sender = GameWorld.GameState.GetCharacterByID(message.senderCharacterID);

        if (message is RelationshipThresholdMessage)
        {
            RelationshipThresholdMessage relMessage = message as RelationshipThresholdMessage;
            Character subject = GameWorld.GameState.GetCharacterByID(relMessage.subjectCharacterID);

            CharacterRelationshipUpdater updater = new CharacterRelationshipUpdater();

            // The level-up attempt is passed true and reported as LevelUp. A score of 50 or less
            // calls the level-down attempt with false, which this screen reports as Saved.
            if (relMessage.relationshipScore > 50)
            {
                updater.HandlePartnerLevelUpAttempt(sender, subject, true, GameWorld.GameTime.CurrentDateTime);
                status = RelationshipUpdateScreen.DisplayStatus.LevelUp;
            }
            else
            {
                updater.HandlePartnerLevelDownAttempt(sender, subject, false, GameWorld.GameTime.CurrentDateTime); 
                status = RelationshipUpdateScreen.DisplayStatus.Saved;
            }

            ShowFeedbackScreen(status);
        }
    }

    public void NegativeButtonPressed()
    {
        RelationshipUpdateScreen.DisplayStatus status = RelationshipUpdateScreen.DisplayStatus.LevelUp;
        Character sender = GameWorld.GameState.GetCharacterByID(message.senderCharacterID);

        if (message is RelationshipThresholdMessage)
        {
            RelationshipThresholdMessage relMessage = message as RelationshipThresholdMessage;
            Character subject = GameWorld.GameState.GetCharacterByID(relMessage.subjectCharacterID);

            CharacterRelationshipUpdater updater = new CharacterRelationshipUpdater();

            // Mirrors the positive case: false on a level-up attempt is reported as Failed, and
            // true on a level-down attempt as LevelDown.
            if (relMessage.relationshipScore > 50)
            {
                updater.HandlePartnerLevelUpAttempt(sender, subject, false, GameWorld.GameTime.CurrentDateTime);
                status = RelationshipUpdateScreen.DisplayStatus.Failed;
            }
            else
            {
                updater.HandlePartnerLevelDownAttempt(sender, subject, true, GameWorld.GameTime.CurrentDateTime);
                status = RelationshipUpdateScreen.DisplayStatus.LevelDown;
            }

            ShowFeedbackScreen(status);
        }
    }

    public void ShowFeedbackScreen(RelationshipUpdateScreen.DisplayStatus status)
    {
        // This panel hides itself before the update screen is filled. Any overlay component found
        // in a parent is then made non-interactable and hidden.
        SceneToolbox.SetActive(this.gameObject, false);

        Character sender = GameWorld.GameState.GetCharacterByID(message.senderCharacterID);

        if (message is RelationshipThresholdMessage)
        {
            RelationshipThresholdMessage relMessage = message as RelationshipThresholdMessage;
            Character subject = GameWorld.GameState.GetCharacterByID(relMessage.subjectCharacterID);

            relationshipUpdateScreen.Populate(status, sender, subject);

            UIKittyvilleOverlay overlay = GetComponentInParent<UIKittyvilleOverlay>();

            if (overlay != null)
            {
                overlay.SetActiveAndInteractable(false);
                overlay.Hide();
            }
        }
    }

    /// <summary>
    /// Closes both directions of the pair: threshold messages about the subject in the sender's
    /// thread, and threshold messages about the sender in the subject's thread, are all set to
    /// Finished. This runs in Populate, before any button is pressed.
    /// </summary>
    private void UpdateMessagesInInbox(RelationshipThresholdMessage message)
    {
        // Change message category from inprogress (ie active) to finished
        PrivateMessageThread thread = GameWorld.GameState.privateMessageInbox.GetThreadForCharacter(message.senderCharacterID);

        for (int i = 0; i < thread.messages.size; i++)
        {
            if (thread.messages[i] is RelationshipThresholdMessage)
            {
                RelationshipThresholdMessage m = thread.messages[i] as RelationshipThresholdMessage;

                if (m.subjectCharacterID == message.subjectCharacterID)
                {
                    m.actionState = ActionMessageState.Finished;
                }
            }
        }

        PrivateMessageThread subjectThread = GameWorld.GameState.privateMessageInbox.GetThreadForCharacter(message.subjectCharacterID);

        for (int i = 0; i < subjectThread.messages.size; i++)
        {
            if (subjectThread.messages[i] is RelationshipThresholdMessage)
            {
                RelationshipThresholdMessage m = subjectThread.messages[i] as RelationshipThresholdMessage;

                if (m.subjectCharacterID == message.senderCharacterID)
                {
                    m.actionState = ActionMessageState.Finished;
                }
            }
        }
    }
}
