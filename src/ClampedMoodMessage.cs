/*
 * Creates a private clamped-mood message from a character, recording only the sender and the time.
 * The first GetText call picks a random voiced template and caches the text.
 */
using System;
using System.Text;
using FullSerializer;

public class ClampedMoodMessage : PrivateMessage {

    public ClampedMoodMessage() {}

    public void Create(Character sender, DateTime dateTime) {
        this.senderCharacterID = sender.GetCharacterID();

        this.messageSendDateTime = dateTime;
    }

    public override string GetText() {
        if(cachedText == null) {
            MakeMessageText();
        }

        return cachedText;
    }

    void MakeMessageText() {
        Character sender = GameWorld.GameState.GetCharacterByID(this.senderCharacterID);

        StringBuilder sb = new StringBuilder();
        // Range(0, 8) yields 0 to 7, so the keys run from 01 to 08.
        string key = "#moodClampedMessage0" + (UnityEngine.Random.Range(0, 8) + 1);
        sb.Append(DialogueHelper.GetStringForVoiceType(key, sender.speechVoice));
        ReplaceText(sb, sender);

        cachedText = sb.ToString();
    }

    void ReplaceText(StringBuilder sb, Character sender) {
        sb.Replace("@playerFirstName", GameWorld.GameState.player.firstName);
    }
}
