/*
 * Creates the private message a character sends when a bad mood ends. It uses the fixed template
 * 07 from the low-mood set in the sender's voice and fills in the player's first name and the town
 * name. The text is built once, on the first GetText call, and then cached.
 */
using System;
using System.Text;
using FullSerializer;
using UnityEngine;

public class BadMoodOverMessage : PrivateMessage {

    public BadMoodOverMessage() {}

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
        sb.Append(DialogueHelper.GetStringForVoiceType("#moodLowMessage07", sender.speechVoice));

        ReplaceText(sb, sender);

        cachedText = sb.ToString();
    }

    void ReplaceText(StringBuilder sb, Character sender) {
        sb.Replace("@playerFirstName", GameWorld.GameState.player.firstName);
        sb.Replace("@townName", GameWorld.GameState.townName);
    }
}
