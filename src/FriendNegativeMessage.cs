/*
 * Builds the private message a character sends about a friendship that has received a strike or
 * has turned into enmity. Two public entry points set which kind of message this is, and both end
 * in the private Create, which records the characters and the time. The first GetText call chooses
 * and builds the text and then caches it.
 */
using System;
using System.Text;
using FullSerializer;
using UnityEngine;

public class FriendNegativeMessage : PrivateSubjectMessage {
    public int strike;
    public bool isBecomeEnemiesThroughInactionMessage;

    public FriendNegativeMessage() { }

    public void CreateStrike(Character sender, Character subject, int strike, DateTime dateTime) {
        // Clamps to the three strike templates that exist: 0 becomes 1 and 5 becomes 3.
        this.strike = Mathf.Clamp(strike, 1, 3);
        isBecomeEnemiesThroughInactionMessage = false;
        Create(sender, subject, dateTime);
    }

    public void CreateEnemiesThroughInaction(Character sender, Character subject, DateTime dateTime) {
        // strike keeps whatever value it already had; MakeMessageText checks the enemies flag
        // first, so that flag wins regardless of strike.
        isBecomeEnemiesThroughInactionMessage = true;
        Create(sender, subject, dateTime);
    }

    void Create(Character sender, Character subject, DateTime dateTime) {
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

        if(isBecomeEnemiesThroughInactionMessage) {
            sb.AppendLine(DialogueHelper.GetStringForVoiceType("#friendBecomeEnemiesInactionMessage01", speechVoice));
        } else if(strike == 1) {
            sb.AppendLine(DialogueHelper.GetStringForVoiceType("#friendNoActivityMessage01", speechVoice));
        } else if(strike == 2) {
            sb.AppendLine(DialogueHelper.GetStringForVoiceType("#friendNoActivityMessage02", speechVoice));
        } else if(strike == 3) {
            sb.AppendLine(DialogueHelper.GetStringForVoiceType("#friendNoActivityMessage03", speechVoice));
        }

        // The relationship tokens use a fixed Friend relationship at level 1.
        RelationshipMessageHelper.ReplaceText(sb, sender, subject, 1, CharacterRelationshipType.Friend);

        DialogueHelper.ReplaceStringBuilderPronouns(sender, subject, sb, true);

        cachedText = sb.ToString();
    }
}
