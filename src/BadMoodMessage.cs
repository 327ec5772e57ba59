/*
 * Creates a private low-mood message from a character. Create records only the sender and the
 * time. The first GetText call picks one of six voiced templates at random and caches the result,
 * so later calls repeat the same choice.
 */
using System;
using System.Text;
using FullSerializer;

using UnityEngine;

public class BadMoodMessage : PrivateMessage {

    public BadMoodMessage() {}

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
        // Range(0, 6) yields 0 to 5, so the keys run from 01 to 06.
        string key = "#moodLowMessage0" + (UnityEngine.Random.Range(0, 6) + 1);
        sb.Append(DialogueHelper.GetStringForVoiceType(key, sender.speechVoice));

        ReplaceText(sb, sender);

        cachedText = sb.ToString();
    }

    void ReplaceText(StringBuilder sb, Character sender) {
        sb.Replace("@playerFirstName", GameWorld.GameState.player.firstName);
    }
}
