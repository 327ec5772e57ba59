/*
 * Shows a system event in the timeline, such as a move to town, a new friendship, a breakup or a
 * revealed trait, as one line of text with an icon and up to two profile pictures. Callers fill
 * taggedCharacters before Populate, which builds the text once from the event node's type and JSON
 * data and stores it. UpdateTimeText then rewrites the visible text as the bold relative time
 * followed by that stored string. GetEventString and its helpers pick a localized template, set
 * the icon sprite as a side effect and fill the @ placeholders with names.
 */
using UnityEngine;

public class UISocialTimelineEvent : UISocialTimelineEntry
{
    public UIImage iconImage;

    public UIProfilePicture profilePic1;
    public UIProfilePicture profilePic2;

    public TMPro.TextMeshProUGUI mainText;

    private System.DateTime postDateTime;

    private string contentString;

    public BetterList<Character> taggedCharacters = new BetterList<Character>();

    public void Populate(System.DateTime postTime, DBNode eventNode)
    {
        if (canvasGroup == null)
        {
            canvasGroup = GetComponent<CanvasGroup>();
        }

        // With no tagged characters nothing is rebuilt, so the date and text from the previous
        // Populate stay. Comments are still cleared below.
        if (taggedCharacters.size >= 1)
        {
            postDateTime = postTime;

            var firstChar = taggedCharacters[0];
            // A single tagged character gives a null second character.
            var secondChar = (taggedCharacters.size < 2) ? null : taggedCharacters[1];

            contentString = GetEventString(eventNode, firstChar, secondChar);

            // Both pictures are shown only for a pair; otherwise the parent object of the first
            // picture is hidden.
            if (firstChar != null && secondChar != null)
            {
                SceneToolbox.SetActive(profilePic1.transform.parent.gameObject, true);
                profilePic1.Populate(firstChar.GetCharacterID());
                SceneToolbox.SetActive(profilePic2.gameObject, true);
                profilePic2.Populate(secondChar.GetCharacterID());
            }
            else
            {
                SceneToolbox.SetActive(profilePic1.transform.parent.gameObject, false);
            }

            // Plain text for now; the first UpdateTimeText call replaces it with the time-prefixed
            // form.
            mainText.text = contentString;

            if (GameWorld.GameView.largeTextMode == true)
                mainText.fontSize = GameWorld.GameView.largeTextSize;
            else
                mainText.fontSize = GameWorld.GameView.defaultTextSize;

        }

        // Comments are cleared on every Populate, including the case with no tagged characters.
        RemoveAllComments();
    }

    public void ResetTaggedCharacters()
    {
        // Call this before the list is refilled for another event, since Populate only reads the
        // list and never clears it.
        taggedCharacters.Clear();
    }

    public override void UpdateTimeText(System.DateTime currentGameTime)
    {
        // The base call refreshes the times of attached comments first.
        base.UpdateTimeText(currentGameTime);

        var timeString = UISocialTimeline.GetTimeString(currentGameTime, postDateTime);
        // For example, a time string T and content C give "<b>T</b> C" in TMP rich text.
        this.mainText.text = string.Format("<b>{0}</b> {1}", timeString, contentString);
    }

    private string GetEventString(DBNode eventNode, Character character1, Character character2)
    {
        // Event types not listed below leave the result empty and the icon unchanged, so only the
        // placeholder steps run, on an empty string.
        var eventType = (DBObjectType)eventNode.ObjectType;

        var resultString = string.Empty;

        switch (eventType)
        {
            // Each case pairs a localized template key with an icon sprite name.
            case DBObjectType.CoupleBrokeUpEvent:
                resultString = GameText.GetString("#timelineEvent08");
                iconImage.ChangeSprite("heart_broken");
                break;

            case DBObjectType.InformationRevealEvent:
                resultString = GetInformationRevealEventString(eventNode);
                break;

            case DBObjectType.MovedToKittyvilleEvent:
                resultString = GameText.GetString("#timelineEvent01");
                iconImage.ChangeSprite("shop_radio");
                break;

            case DBObjectType.NewFriendEvent:
                resultString = GameText.GetString("#timelineEvent02");
                iconImage.ChangeSprite("kittyfeed_icon");
                break;

            case DBObjectType.RelationshipChangeEvent:
                {
                    resultString = GameText.GetString("#timelineEvent07");
                    // The node's Data is JSON. arePartners selects whether both the old and new
                    // levels are titled on the partner scale or on the friend scale.
                    var relEventData = JsonUtility.FromJson<DBRelationshipChangeEventData>(eventNode.Data);
                    if (relEventData.arePartners == true)
                    {
                        resultString = resultString.Replace("@previousStatus", CharacterRelationshipHelper.GetRelationshipTitleForLevel(CharacterRelationshipType.Partner, relEventData.oldLevel));
                        resultString = resultString.Replace("@newStatus", CharacterRelationshipHelper.GetRelationshipTitleForLevel(CharacterRelationshipType.Partner, relEventData.newLevel));
                    }
                    else
                    {
                        resultString = resultString.Replace("@previousStatus", CharacterRelationshipHelper.GetRelationshipTitleForLevel(CharacterRelationshipType.Friend, relEventData.oldLevel));
                        resultString = resultString.Replace("@newStatus", CharacterRelationshipHelper.GetRelationshipTitleForLevel(CharacterRelationshipType.Friend, relEventData.newLevel));
                    }

                    ChangeIconForRelationship(relEventData);
                }
                break;

            case DBObjectType.CoupleFullyLevelled:
                resultString = GameText.GetString("#timelineEvent09");
                iconImage.ChangeSprite("level_heart");
                break;

            case DBObjectType.NewCoupleAfterAffair:
                resultString = GameText.GetString("#timelineEvent10");
                iconImage.ChangeSprite("level_heart");
                break;

            case DBObjectType.CoupleDumpedAfterAffair:
                resultString = GameText.GetString("#timelineEvent11");
                iconImage.ChangeSprite("heart_broken");
                break;

            case DBObjectType.CoupleEvicted:
                resultString = GameText.GetString("#timelineEvent13");
                iconImage.ChangeSprite("kick");
                break;
        }

        // character1 must not be null here. Without a second character, any @character2 in the
        // template stays as written. For reveal events these placeholders are already filled, so
        // these replacements find nothing.
        resultString = resultString.Replace("@character1", character1.GetDisplayName());
        if (character2 != null)
        {
            resultString = resultString.Replace("@character2", character2.GetDisplayName());
        }

        // @townName is filled from the game state for every event type.
        resultString = resultString.Replace("@townName", GameWorld.GameState.townName);

        return resultString;
    }

    private string GetInformationRevealEventString(DBNode eventNode)
    {
        // Data holds the revealing character's ID and the info category. The revealer is looked up
        // by ID and must exist, since its name, gender and info key are used below.
        var infoEventData = JsonUtility.FromJson<DBInformationRevealEventData>(eventNode.Data);
        var revealingCharacter = GameWorld.GameState.GetCharacterByID(infoEventData.revealingCharacterID);
        var revealingCharacterStatus = string.Empty;

        // Personality categories take the @trait template. Every other category falls to the
        // default branch, which picks a template by category and fills @subject.
        switch (infoEventData.infoRevealed)
        {
            default:
                {
                    switch (infoEventData.infoRevealed)
                    {
                        case CharacterInfoCategory.BadHabit:
                            revealingCharacterStatus = GameText.GetString("#timelineEvent05");
                            iconImage.ChangeSprite("lie");
                            break;

                        case CharacterInfoCategory.GoodHabit:
                            revealingCharacterStatus = GameText.GetString("#timelineEvent04");
                            iconImage.ChangeSprite("truth");
                            break;

                        case CharacterInfoCategory.GuiltyPleasure1:
                        case CharacterInfoCategory.GuiltyPleasure2:
                        case CharacterInfoCategory.GuiltyPleasure3:
                            revealingCharacterStatus = GameText.GetString("#timelineEvent03");
                            iconImage.ChangeSprite("guilty_pleasure");
                            break;

                        // default(CharacterInfoCategory) is the enum's zero value. Categories not
                        // matched by any case leave the template empty.
                        case default(CharacterInfoCategory):
                            revealingCharacterStatus = GameText.GetString("#timelineEvent12");
                            iconImage.ChangeSprite("horoscope");
                            break;
                    }

                    // The key for the revealed item depends on both the character and the
                    // category.
                    var infoRevealedKey = CharacterInfoCategoryHelper.GetAssociatedKeyForCategory(revealingCharacter, infoEventData.infoRevealed);
                    var infoRevealedString = GameText.GetString(infoRevealedKey);

                    // @subject becomes the localized string for the item's key. The name and
                    // pronoun placeholders are filled after the switch.
                    revealingCharacterStatus = revealingCharacterStatus.Replace("@subject", infoRevealedString);
                }
                break;

            // Each personality axis maps to its own name key and icon, and that name replaces
            // @trait in #timelineEvent06.
            case CharacterInfoCategory.PersonalityActiveRelaxed:
            case CharacterInfoCategory.PersonalityMethodicalCarefree:
            case CharacterInfoCategory.PersonalityExtrovertIntrovert:
            case CharacterInfoCategory.PersonalityTraditionalExperimental:
            case CharacterInfoCategory.PersonalityRomanticSpicy:
                {
                    revealingCharacterStatus = GameText.GetString("#timelineEvent06");
                    var personalityTraitName = string.Empty;

                    switch (infoEventData.infoRevealed)
                    {
                        case CharacterInfoCategory.PersonalityActiveRelaxed:
                            personalityTraitName = GameText.GetString("#convname09");
                            iconImage.ChangeSprite("active_relaxed");
                            break;
                        case CharacterInfoCategory.PersonalityMethodicalCarefree:
                            personalityTraitName = GameText.GetString("#convname10");
                            iconImage.ChangeSprite("control_carefree");
                            break;
                        case CharacterInfoCategory.PersonalityExtrovertIntrovert:
                            personalityTraitName = GameText.GetString("#convname11");
                            iconImage.ChangeSprite("intro_extro");
                            break;
                        case CharacterInfoCategory.PersonalityTraditionalExperimental:
                            personalityTraitName = GameText.GetString("#convname12");
                            iconImage.ChangeSprite("old_new");
                            break;
                        case CharacterInfoCategory.PersonalityRomanticSpicy:
                            personalityTraitName = GameText.GetString("#convname13");
                            iconImage.ChangeSprite("rom_spicy");
                            break;
                    }

                    revealingCharacterStatus = revealingCharacterStatus.Replace("@trait", personalityTraitName);
                }
                break;
        }

        // The second name is the tagged character who is not the revealer. If the revealer is
        // first in the list, the list must hold a second entry. For example, tagged [A, B] with
        // revealer A gives B, and with revealer B gives A.
        var secondChar = (revealingCharacter != taggedCharacters[0]) ? taggedCharacters[0] : taggedCharacters[1];
        // Any nonzero genderNumber takes the her pronoun; 0 takes the his pronoun.
        revealingCharacterStatus = revealingCharacterStatus.Replace("@hisher", (revealingCharacter.genderNumber != 0) ? GameText.GetString("#herPronoun") : GameText.GetString("#hisPronoun"));
        // The revealer is always @character1 here, whatever its place in taggedCharacters.
        revealingCharacterStatus = revealingCharacterStatus.Replace("@character1", revealingCharacter.GetDisplayName());
        revealingCharacterStatus = revealingCharacterStatus.Replace("@character2", secondChar.GetDisplayName());

        return revealingCharacterStatus;
    }

    /// <summary>
    /// Sets the icon from the new level: partners use levels 0, 1 and 2, and friends use -3 to 3. A
    /// level outside those leaves the sprite that was set before. For example, friends at newLevel
    /// -2 get the sworn enemy icon.
    /// </summary>
    void ChangeIconForRelationship(DBRelationshipChangeEventData relEventData)
    {
        if (relEventData.arePartners == true)
        {
            if (relEventData.newLevel == 0)
            {
                iconImage.ChangeSprite("relationship_partner");
            }
            else if (relEventData.newLevel == 1)
            {
                iconImage.ChangeSprite("relationship_engaged");
            }
            else if (relEventData.newLevel == 2)
            {
                iconImage.ChangeSprite("relationship_married");
            }
        }
        else
        {
            if (relEventData.newLevel == 0)
            {
                iconImage.ChangeSprite("relationship_acquaintance");
            }
            else if (relEventData.newLevel == 1)
            {
                iconImage.ChangeSprite("relationship_friend");
            }
            else if (relEventData.newLevel == 2)
            {
                iconImage.ChangeSprite("relationship_close_friend");
            }
            else if (relEventData.newLevel == 3)
            {
                iconImage.ChangeSprite("relationship_best_friend");
            }
            else if (relEventData.newLevel == -1)
            {
                iconImage.ChangeSprite("relationship_enemy");
            }
            else if (relEventData.newLevel == -2)
            {
                iconImage.ChangeSprite("relationship_sworn_enemy");
            }
            else if (relEventData.newLevel == -3)
            {
                iconImage.ChangeSprite("relationship_arch_enemy");
            }
        }
    }
}
