/*
 * Produces the application letter a client couple sends. Create stores both character IDs and the
 * send time, and it sets an expiry only once at least one couple has moved in. Otherwise the
 * LetterBase default of DateTime.MaxValue stays in place. GetText builds the text on first use
 * from the pending-character records and caches it.
 */
using System;
using System.Text;
using FullSerializer;

public class ApplicationLetter : CharacterLetter {
    public int partnerCharacterID;

    private string cachedText;

    public ApplicationLetter() {}

    public void Create(Character sender, Character partner, int daysUntilExpiry) {
        senderCharacterID = sender.GetCharacterID();
        partnerCharacterID = partner.GetCharacterID();

        letterSendDateTime = GameWorld.GameTime.CurrentDateTime;

        // Only set expiry if at least 1 couple has already moved in
        int couplesMovedIn = GameWorld.GameState.stats.GetIntStatValue(StatStrings.totalCouplesMovedIn, null);
        // For example, a letter sent at 15:00 with daysUntilExpiry 3 expires at midnight three
        // days after the send date, because Date drops the time of day before the days are added.
        if(couplesMovedIn > 0) {
            letterExpiryDate = letterSendDateTime.Date.AddDays(daysUntilExpiry);
        }
    }

    public override string GetText() {
        // An empty cached string is rebuilt too, not only a null one.
        if(string.IsNullOrEmpty(cachedText)) {
            MakeLetterText();
        }

        return cachedText;
    }

    void MakeLetterText() {
        // Both characters come from GetPendingCharacterByID, not from GetCharacterByID as the
        // messages use.
        Character sender = GameWorld.GameState.GetPendingCharacterByID(senderCharacterID);
        Character partner = GameWorld.GameState.GetPendingCharacterByID(partnerCharacterID);

        StringBuilder sb = new StringBuilder();
        // The bare AppendLine calls put blank lines between the letter's paragraphs.
        sb.AppendLine(DialogueHelper.GetStringForVoiceType("#applicationLetter01", sender.speechVoice));
        sb.AppendLine();

        sb.AppendLine(DialogueHelper.GetStringForVoiceType("#applicationLetter02", sender.speechVoice));
        sb.AppendLine(DialogueHelper.GetStringForVoiceType("#applicationLetter03", sender.speechVoice));
        sb.AppendLine();

        sb.AppendLine(DialogueHelper.GetStringForVoiceType("#applicationLetter04", sender.speechVoice));
        sb.AppendLine(DialogueHelper.GetStringForVoiceType("#applicationLetter05", sender.speechVoice));
        sb.AppendLine();

        sb.AppendLine(DialogueHelper.GetStringForVoiceType("#applicationLetter06", sender.speechVoice));
        sb.AppendLine(DialogueHelper.GetStringForVoiceType("#applicationLetter07", sender.speechVoice));
        sb.AppendLine(DialogueHelper.GetStringForVoiceType("#applicationLetter08", sender.speechVoice));

        ReplaceSymbols(sb, sender, partner);

        cachedText = sb.ToString();
    }

    void ReplaceSymbols(StringBuilder sb, Character sender, Character partner) {
        sb.Replace("@clientName", sender.GetDisplayName());
        sb.Replace("@partnerName", partner.GetDisplayName());
        sb.Replace("@partnerFirstName", partner.firstName);

        sb.Replace("@clientOccupation", InterestOccupationHelper.GetOccupationString(sender.Occupation.occupationKey, true));
        sb.Replace("@partnerOccupation", InterestOccupationHelper.GetOccupationString(partner.Occupation.occupationKey, true));

        // Each character needs at least three hobbies, at indexes 0 to 2, and each is passed to
        // GameText.GetString as a text key.
        sb.Replace("@clientInterest1", GameText.GetString(sender.Personality.hobbies[0]));
        sb.Replace("@clientInterest2", GameText.GetString(sender.Personality.hobbies[1]));
        sb.Replace("@clientInterest3", GameText.GetString(sender.Personality.hobbies[2]));

        sb.Replace("@partnerInterest1", GameText.GetString(partner.Personality.hobbies[0]));
        sb.Replace("@partnerInterest2", GameText.GetString(partner.Personality.hobbies[1]));
        sb.Replace("@partnerInterest3", GameText.GetString(partner.Personality.hobbies[2]));
    }
}
