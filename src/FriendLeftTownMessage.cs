/*
 * Builds the private message in which a character tells the player that a friend has left town.
 * Create records the sender, the subject and the time. The text is built once, on the first
 * GetText call.
 */
using System;
using System.Text;
using FullSerializer;
using UnityEngine;

public class FriendLeftTownMessage : PrivateSubjectMessage {
    public int strike;
    public bool isBecomeEnemiesThroughInactionMessage;

    public FriendLeftTownMessage() { }

    public void Create(Character sender, Character subject, DateTime dateTime) {
        this.senderCharacterID = sender.GetCharacterID();
        subjectCharacterID = subject.GetCharacterID();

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
        Character subject = GameWorld.GameState.GetCharacterByID(this.subjectCharacterID);

        StringBuilder sb = new StringBuilder();

        int speechVoice = sender.speechVoice;

        sb.AppendLine(DialogueHelper.GetStringForVoiceType("#friendLeaveTownMessage01", speechVoice));

        // The relationship tokens are filled for a Friend relationship at a fixed level of 1
        // rather than a stored level; pronouns and the town name are filled after that.
        RelationshipMessageHelper.ReplaceText(sb, sender, subject, 1, CharacterRelationshipType.Friend);

        DialogueHelper.ReplaceStringBuilderPronouns(sender, subject, sb, true);

        sb.Replace("@townName", GameWorld.GameState.townName);

        cachedText = sb.ToString();
    }

    
}
