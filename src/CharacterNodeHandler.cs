/*
 * Links story nodes to character data. Setup registers each handler with a StoryManager under a
 * node name. Most handlers read variable names from the node's "data" dictionary and turn them
 * into characters through GetCharacter, which goes from story variable to character ID to
 * GameWorld.GameState. Per-call values such as keys, indexes and topics come from inputData. Query
 * handlers write a typed output variable on the node and then call PopCallStack, while branching
 * and mutating handlers move on with GoToNamedOutput or GoToDefaultOutput. When a character can't
 * be resolved, a handler returns early, so no output is written and the context is not moved on.
 */
#region

using FullSerializer;

#endregion

/// <summary>
/// Has no fields, so all state lives in the story context, the node data and GameWorld.GameState.
/// </summary>
public class CharacterNodeHandler
{
    /// <summary>
    /// Each string is the node name a story uses to reach a handler. The handlers are instance
    /// methods, so they stay bound to this instance once registered.
    /// </summary>
    public void Setup(StoryManager storyManager)
    {
        storyManager.SetNodeHandler("characterIsValid", CharacterIsValidHandler);
        storyManager.SetNodeHandler("characterLoveScoreLevel", CharacterLoveScoreLevelHandler);
        storyManager.SetNodeHandler("characterPartner", CharacterPartnerHandler);
        storyManager.SetNodeHandler("characterAffairPartner", CharacterAffairPartnerHandler);
        storyManager.SetNodeHandler("characterRelLevel", CharacterRelationshipLevelHandler);
        storyManager.SetNodeHandler("characterRelString", CharacterRelationshipStringHandler);
        storyManager.SetNodeHandler("discussedWeeklyTopic", DiscussedWeeklyTopicHandler);
        storyManager.SetNodeHandler("characterIsMale", CharacterIsMaleHandler);
        storyManager.SetNodeHandler("characterIsActive", CharacterIsActiveHandler);
        storyManager.SetNodeHandler("characterIsControlling", CharacterIsControllingHandler);
        storyManager.SetNodeHandler("characterIsIntrovert", CharacterIsIntrovertHandler);
        storyManager.SetNodeHandler("characterIsRomantic", CharacterIsRomanticHandler);
        storyManager.SetNodeHandler("characterIsTraditional", CharacterIsTraditionalHandler);
        storyManager.SetNodeHandler("characterInterest", CharacterInterestHandler);
        // Two node names share CharacterInterestHandler. The handler reads the node's "name" entry
        // to decide whether to return a hobby or a guilty pleasure, so renaming either
        // registration here also requires changing that comparison.
        storyManager.SetNodeHandler("characterGuiltyPleasure", CharacterInterestHandler);
        storyManager.SetNodeHandler("characterJob", CharacterJobHandler);
        storyManager.SetNodeHandler("characterHasInterest", CharacterHasInterestHandler);
        storyManager.SetNodeHandler("characterHasGuiltyPleasure", CharacterHasGuiltyPleasureHandler);
        storyManager.SetNodeHandler("characterHasJob", CharacterHasJobHandler);
        storyManager.SetNodeHandler("characterBelievesHoroscope", CharacterBelievesHoroscopeHandler);
        storyManager.SetNodeHandler("characterInnerType", CharacterInnerTypeHandler);
        storyManager.SetNodeHandler("characterOuterType", CharacterOuterTypeHandler);
        storyManager.SetNodeHandler("characterSpeechType", CharacterSpeechTypeHandler);
        storyManager.SetNodeHandler("characterJudgeSubject", CharacterJudgeSubjectHandler);
        storyManager.SetNodeHandler("characterJudgeInterest", CharacterJudgeInterestHandler);
        storyManager.SetNodeHandler("characterJudgeGift", CharacterJudgeGiftHandler);
        storyManager.SetNodeHandler("characterJudgeAppChange", CharacterJudgeAppearanceChangeHandler);
        storyManager.SetNodeHandler("characterJudgePOI", CharacterJudgePOIHandler);
        storyManager.SetNodeHandler("characterLocationString", CharacterLocationStringHandler);
        storyManager.SetNodeHandler("characterChangedAppearance", CharacterChangedAppearanceHandler);
        storyManager.SetNodeHandler("characterMetNPC", CharacterHasMetNPCHandler);
        storyManager.SetNodeHandler("characterMeetNPC", CharacterMeetNPCHandler);
    }

    /// <summary>
    /// Unlike the other handlers, this one reads the character reference directly from inputData
    /// rather than through a named story variable. It never logs an error, because a missing
    /// character is a valid "false" answer here.
    /// </summary>
    private void CharacterIsValidHandler(StoryContext context, fsData nodeData, fsData inputData)
    {
        fsData charData = inputData.AsDictionary["character"];

        int charRefID;
        // The result of TryParse is ignored. A string that does not parse leaves charRefID at 0,
        // and ID 0 is then looked up like any other.
        int.TryParse(charData.AsString, out charRefID);

        Character character = GameWorld.GameState.GetCharacterByID(charRefID);

        bool isValid = character != null;

        StoryVariableHelper.MakeNodeOutputVariable(nodeData, "out", "bool", new fsData(isValid));
        context.PopCallStack();
    }

    /// <summary>
    /// Branches instead of writing a variable. The thresholds are tested from highest to lowest and
    /// the first one the love score reaches picks the output. A score exactly equal to a threshold
    /// goes to that threshold's band, because each test uses &gt;=. Anything below BadLoveScore
    /// falls through to "bad".
    /// </summary>
    private void CharacterLoveScoreLevelHandler(StoryContext context, fsData nodeData, fsData inputData)
    {
        fsData var = nodeData.AsDictionary["data"].AsDictionary["character"];
        Character npc = GetCharacter(var.AsString, context);
        if (npc == null) return;

        const string outputName = "bad";
        if (npc.Relationships.loveScore >= Thresholds.VeryGoodLoveScore())
        {
            context.GoToNamedOutput(nodeData, "fabulous");
        }
        else if (npc.Relationships.loveScore >= Thresholds.GoodLoveScore())
        {
            context.GoToNamedOutput(nodeData, "good");
        }
        else if (npc.Relationships.loveScore >= Thresholds.NormalLoveScore())
        {
            context.GoToNamedOutput(nodeData, "neutral");
        }
        else if (npc.Relationships.loveScore >= Thresholds.BadLoveScore())
        {
            context.GoToNamedOutput(nodeData, "poor");
        }
        else
        {
            context.GoToNamedOutput(nodeData, outputName);
        }
    }

    /// <summary>
    /// Resolves the companion, then checks that the partner ID points to a live character before
    /// exposing it. If it doesn't, the handler logs an error and returns without output, unlike the
    /// affair handler, which outputs a null reference.
    /// </summary>
    private void CharacterPartnerHandler(StoryContext context, fsData nodeData, fsData inputData)
    {
        fsData var = nodeData.AsDictionary["data"].AsDictionary["character"];
        Character companion = GetCharacter(var.AsString, context);
        if (companion == null) return;

        Character partner = GameWorld.GameState.GetCharacterByID(companion.Relationships.partnerID);
        if (partner == null)
        {
            context.LogError(string.Format("Unable to get partner of character {0}", companion.GetDisplayName()), true);
            return;
        }

        // Outputs the partner's ID as a string, which is the format GetCharacter parses back when
        // a later node uses this variable.
        StoryVariableHelper.MakeNodeOutputVariable(nodeData, "partner", StoryVariableHelper.characterString,
            new fsData(companion.Relationships.partnerID.ToString()));
        context.PopCallStack();
    }

    /// <summary>
    /// Having no affair is treated as a normal state, not an error. When the affair ID resolves to
    /// no character, the output is StoryVariableHelper.nullReference and the call stack is still
    /// popped, so the story continues either way.
    /// </summary>
    private void CharacterAffairPartnerHandler(StoryContext context, fsData nodeData, fsData inputData)
    {
        fsData var = nodeData.AsDictionary["data"].AsDictionary["character"];
        Character companion = GetCharacter(var.AsString, context);
        if (companion == null) return;

        Character affair = GameWorld.GameState.GetCharacterByID(companion.Relationships.affairID);
        if (affair == null)
        {
            StoryVariableHelper.MakeNodeOutputVariable(nodeData, "affairPartner", StoryVariableHelper.characterString,
                new fsData(StoryVariableHelper.nullReference));
            context.PopCallStack();
            return;
        }

        StoryVariableHelper.MakeNodeOutputVariable(nodeData, "affairPartner", StoryVariableHelper.characterString,
            new fsData(companion.Relationships.affairID.ToString()));
        context.PopCallStack();
    }

    /// <summary>
    /// The relationship is taken from characterOne's side, keyed by characterTwo's ID. Swapping the
    /// "character" and "otherCharacter" entries reads the other side's record, which may differ.
    /// </summary>
    private void CharacterRelationshipLevelHandler(StoryContext context, fsData nodeData, fsData inputData)
    {
        fsData var = nodeData.AsDictionary["data"].AsDictionary["character"];
        Character characterOne = GetCharacter(var.AsString, context);
        if (characterOne == null) return;

        fsData other = nodeData.AsDictionary["data"].AsDictionary["otherCharacter"];
        Character characterTwo = GetCharacter(other.AsString, context);
        if (characterTwo == null) return;

        CharacterRelationship relationship =
            characterOne.Relationships.GetRelationshipWithCharacter(characterTwo.GetCharacterID());

        StoryVariableHelper.MakeNodeOutputVariable(nodeData, "level", StoryVariableHelper.intString,
            new fsData(relationship.level));
        context.PopCallStack();
    }

    /// <summary>
    /// Builds the same relationship lookup as the level handler but turns it into text. The
    /// description depends on the relationship type, the level, characterOne's speech voice and
    /// characterTwo's gender, so the same level can produce different wording for different pairs.
    /// The result is written to an output named "level" even though it is a string.
    /// </summary>
    private void CharacterRelationshipStringHandler(StoryContext context, fsData nodeData, fsData inputData)
    {
        fsData var = nodeData.AsDictionary["data"].AsDictionary["character"];
        Character characterOne = GetCharacter(var.AsString, context);
        if (characterOne == null) return;

        fsData other = nodeData.AsDictionary["data"].AsDictionary["otherCharacter"];
        Character characterTwo = GetCharacter(other.AsString, context);
        if (characterTwo == null) return;

        CharacterRelationship relationship =
            characterOne.Relationships.GetRelationshipWithCharacter(characterTwo.GetCharacterID());

        string relationshipString = CharacterRelationshipHelper.GetRelationshipDescriptionForLevel(
            relationship.relationshipType, relationship.level, characterOne.speechVoice,
            (Gender) characterTwo.genderNumber);

        StoryVariableHelper.MakeNodeOutputVariable(nodeData, "level", StoryVariableHelper.stringString,
            new fsData(relationshipString));
        context.PopCallStack();
    }

    /// <summary>
    /// Records a chat topic on the relationship between the "client" character and
    /// "otherCharacter", then continues through the default output without writing any variable.
    /// </summary>
    private void DiscussedWeeklyTopicHandler(StoryContext context, fsData nodeData, fsData inputData)
    {
        fsData var = nodeData.AsDictionary["data"].AsDictionary["client"];
        Character characterOne = GetCharacter(var.AsString, context);
        if (characterOne == null) return;

        fsData other = nodeData.AsDictionary["data"].AsDictionary["otherCharacter"];
        Character characterTwo = GetCharacter(other.AsString, context);
        if (characterTwo == null) return;
            
        CharacterRelationship relationship =
            characterOne.Relationships.GetRelationshipWithCharacter(characterTwo.GetCharacterID());

        string topicKey = inputData.AsDictionary["topic"].AsString;
        // An empty topic key is skipped, and the Contains check keeps the list free of duplicates.
        // Repeating the node with the same topic therefore leaves the list unchanged.
        if (!string.IsNullOrEmpty(topicKey) && !relationship.topicsDiscussedInChat.Contains(topicKey))
        {
            relationship.topicsDiscussedInChat.Add(topicKey);
        }
        context.GoToDefaultOutput(nodeData);
    }

    /// <summary>
    /// True only when genderNumber equals the integer value of Gender.Male.
    /// </summary>
    private void CharacterIsMaleHandler(StoryContext context, fsData nodeData, fsData inputData)
    {
        fsData var = nodeData.AsDictionary["data"].AsDictionary["character"];
        Character character = GetCharacter(var.AsString, context);
        if (character == null) return;

        StoryVariableHelper.MakeNodeOutputVariable(nodeData, "isMale", "bool",
            new fsData(character.genderNumber == (int) Gender.Male));
        context.PopCallStack();
    }

    /// <summary>
    /// The five personality handlers below share one shape. Each resolves the character and outputs
    /// one personality field as a bool variable named after the trait. Only the field and the
    /// output name differ.
    /// </summary>
    private void CharacterIsActiveHandler(StoryContext context, fsData nodeData, fsData inputData)
    {
        fsData var = nodeData.AsDictionary["data"].AsDictionary["character"];
        Character character = GetCharacter(var.AsString, context);
        if (character == null) return;

        StoryVariableHelper.MakeNodeOutputVariable(nodeData, "isActive", "bool",
            new fsData(character.Personality.pActive));
        context.PopCallStack();
    }

    private void CharacterIsControllingHandler(StoryContext context, fsData nodeData, fsData inputData)
    {
        fsData var = nodeData.AsDictionary["data"].AsDictionary["character"];
        Character character = GetCharacter(var.AsString, context);
        if (character == null) return;

        StoryVariableHelper.MakeNodeOutputVariable(nodeData, "isControlling", "bool",
            new fsData(character.Personality.pControl));
        context.PopCallStack();
    }

    private void CharacterIsIntrovertHandler(StoryContext context, fsData nodeData, fsData inputData)
    {
        fsData var = nodeData.AsDictionary["data"].AsDictionary["character"];
        Character character = GetCharacter(var.AsString, context);
        if (character == null) return;

        StoryVariableHelper.MakeNodeOutputVariable(nodeData, "isIntrovert", "bool",
            new fsData(character.Personality.pIntro));
        context.PopCallStack();
    }

    private void CharacterIsRomanticHandler(StoryContext context, fsData nodeData, fsData inputData)
    {
        fsData var = nodeData.AsDictionary["data"].AsDictionary["character"];
        Character character = GetCharacter(var.AsString, context);
        if (character == null) return;

        StoryVariableHelper.MakeNodeOutputVariable(nodeData, "isRomantic", "bool",
            new fsData(character.Personality.pRom));
        context.PopCallStack();
    }

    private void CharacterIsTraditionalHandler(StoryContext context, fsData nodeData, fsData inputData)
    {
        fsData var = nodeData.AsDictionary["data"].AsDictionary["character"];
        Character character = GetCharacter(var.AsString, context);
        if (character == null) return;

        StoryVariableHelper.MakeNodeOutputVariable(nodeData, "isTraditional", "bool",
            new fsData(character.Personality.pOld));
        context.PopCallStack();
    }

    /// <summary>
    /// Returns one entry from either the guilty-pleasure array or the hobby array, chosen by the
    /// node name registered in Setup.
    /// </summary>
    private void CharacterInterestHandler(StoryContext context, fsData nodeData, fsData inputData)
    {
        fsData var = nodeData.AsDictionary["data"].AsDictionary["character"];
        Character character = GetCharacter(var.AsString, context);
        if (character == null) return;

        // The index arrives as a 64-bit integer and is narrowed to int before clamping.
        int index = (int) inputData.AsDictionary["index"].AsInt64;

        string[] values = null;
        if (ToolBox.StringCompare(nodeData.GetDictionaryString("name"), "characterGuiltyPleasure"))
        {
            values = character.Personality.guiltyPleasures;
        }
        else
        {
            values = character.Personality.hobbies;
        }
        // Clamps the index into the array's range instead of failing. For example, with three
        // hobbies an index of 5 becomes 2 and an index of -1 becomes 0. This assumes the chosen
        // array has at least one entry.
        if (index < 0)
            index = 0;
        else if (index > values.Length - 1)
            index = values.Length - 1;

        StoryVariableHelper.MakeNodeOutputVariable(nodeData, "key", StoryVariableHelper.stringString,
            new fsData(values[index]));
        context.PopCallStack();
    }

    /// <summary>
    /// Outputs the occupation key as stored, not a display name, so later nodes can compare it with
    /// keys such as the one CharacterHasJobHandler takes.
    /// </summary>
    private void CharacterJobHandler(StoryContext context, fsData nodeData, fsData inputData)
    {
        fsData var = nodeData.AsDictionary["data"].AsDictionary["character"];
        Character character = GetCharacter(var.AsString, context);
        if (character == null) return;

        string job = character.Occupation.occupationKey;

        StoryVariableHelper.MakeNodeOutputVariable(nodeData, "key", StoryVariableHelper.stringString, new fsData(job));
        context.PopCallStack();
    }

    /// <summary>
    /// Answers membership with ToolBox.ArrayContains over the hobby array. The key to look for
    /// comes from inputData "interestKey", not from the node's data.
    /// </summary>
    private void CharacterHasInterestHandler(StoryContext context, fsData nodeData, fsData inputData)
    {
        fsData var = nodeData.AsDictionary["data"].AsDictionary["character"];
        Character character = GetCharacter(var.AsString, context);
        if (character == null) return;

        bool value = false;

        string interestKey = inputData.AsDictionary["interestKey"].AsString;
        if (ToolBox.ArrayContains(character.Personality.hobbies, interestKey))
            value = true;

        StoryVariableHelper.MakeNodeOutputVariable(nodeData, "value", StoryVariableHelper.boolString,
            new fsData(value));
        context.PopCallStack();
    }

    /// <summary>
    /// Same membership test as the interest handler but over guiltyPleasures, with its key read
    /// from inputData "gpKey".
    /// </summary>
    private void CharacterHasGuiltyPleasureHandler(StoryContext context, fsData nodeData, fsData inputData)
    {
        fsData var = nodeData.AsDictionary["data"].AsDictionary["character"];
        Character character = GetCharacter(var.AsString, context);
        if (character == null) return;

        bool value = false;

        string interestKey = inputData.AsDictionary["gpKey"].AsString;
        if (ToolBox.ArrayContains(character.Personality.guiltyPleasures, interestKey))
            value = true;

        StoryVariableHelper.MakeNodeOutputVariable(nodeData, "value", StoryVariableHelper.boolString,
            new fsData(value));
        context.PopCallStack();
    }

    /// <summary>
    /// Compares the character's single occupation key with inputData "occupationKey" using
    /// ToolBox.StringCompare, giving true or false.
    /// </summary>
    private void CharacterHasJobHandler(StoryContext context, fsData nodeData, fsData inputData)
    {
        fsData var = nodeData.AsDictionary["data"].AsDictionary["character"];
        Character character = GetCharacter(var.AsString, context);
        if (character == null) return;

        bool value = false;

        string occupationKey = inputData.AsDictionary["occupationKey"].AsString;
        if (ToolBox.StringCompare(character.Occupation.occupationKey, occupationKey))
            value = true;

        StoryVariableHelper.MakeNodeOutputVariable(nodeData, "value", StoryVariableHelper.boolString,
            new fsData(value));
        context.PopCallStack();
    }

    /// <summary>
    /// Passes the character's horoscopeBelief value straight through as the bool output "out".
    /// </summary>
    private void CharacterBelievesHoroscopeHandler(StoryContext context, fsData nodeData, fsData inputData)
    {
        fsData var = nodeData.AsDictionary["data"].AsDictionary["character"];
        Character character = GetCharacter(var.AsString, context);
        if (character == null) return;

        StoryVariableHelper.MakeNodeOutputVariable(nodeData, "out", StoryVariableHelper.boolString,
            new fsData(character.Personality.horoscopeBelief));
        context.PopCallStack();
    }

    /// <summary>
    /// The inner type, outer type and speech type handlers each expose one integer field under the
    /// output name "type". A node cannot tell which of the three it received except by which node
    /// it is.
    /// </summary>
    private void CharacterInnerTypeHandler(StoryContext context, fsData nodeData, fsData inputData)
    {
        fsData var = nodeData.AsDictionary["data"].AsDictionary["character"];
        Character character = GetCharacter(var.AsString, context);
        if (character == null) return;

        StoryVariableHelper.MakeNodeOutputVariable(nodeData, "type", StoryVariableHelper.intString,
            new fsData(character.innerTypeNumber));
        context.PopCallStack();
    }

    private void CharacterOuterTypeHandler(StoryContext context, fsData nodeData, fsData inputData)
    {
        fsData var = nodeData.AsDictionary["data"].AsDictionary["character"];
        Character character = GetCharacter(var.AsString, context);
        if (character == null) return;

        StoryVariableHelper.MakeNodeOutputVariable(nodeData, "type", StoryVariableHelper.intString,
            new fsData(character.outerTypeNumber));
        context.PopCallStack();
    }

    private void CharacterSpeechTypeHandler(StoryContext context, fsData nodeData, fsData inputData)
    {
        fsData var = nodeData.AsDictionary["data"].AsDictionary["character"];
        Character character = GetCharacter(var.AsString, context);
        if (character == null) return;

        StoryVariableHelper.MakeNodeOutputVariable(nodeData, "type", StoryVariableHelper.intString,
            new fsData(character.speechVoice));
        context.PopCallStack();
    }

    /// <summary>
    /// Scores how the judge rates one aspect of the target. The aspect is a fixed string in the
    /// node's data, not a runtime input. Each recognised subject maps to one CharacterScoring call.
    /// The five personality subjects all use ScorePersonality with a different PersonalityType
    /// axis.
    /// </summary>
    private void CharacterJudgeSubjectHandler(StoryContext context, fsData nodeData, fsData inputData)
    {
        fsData var = nodeData.AsDictionary["data"].AsDictionary["judge"];
        Character judge = GetCharacter(var.AsString, context);
        if (judge == null) return;

        fsData target = nodeData.AsDictionary["data"].AsDictionary["target"];
        Character character = GetCharacter(target.AsString, context);
        if (character == null) return;

        CharacterScoring characterScoring = ActivityHelper.characterScoring;
        // Starts at 0 so that a subject matching none of the branches outputs a score of 0 rather
        // than failing.
        int score = 0;
        string subject = nodeData.AsDictionary["data"].AsDictionary["subject"].AsString;
        if (ToolBox.StringCompare(subject, "horoscope"))
            score = characterScoring.ScoreHoroscopeMatch(judge, character);
        else if (ToolBox.StringCompare(subject, "occupation"))
            score = characterScoring.ScoreOccupation(judge, character, false);
        else if (ToolBox.StringCompare(subject, "hairstyle"))
            score = characterScoring.ScoreHairstyle(judge, character);
        else if (ToolBox.StringCompare(subject, "facial"))
            score = characterScoring.ScoreFace(judge, character);
        else if (ToolBox.StringCompare(subject, "clothes"))
            score = characterScoring.ScoreClothes(judge, character);
        else if (ToolBox.StringCompare(subject, "activeRelaxed"))
            score =
                characterScoring.ScorePersonality(judge, character, (int) PersonalityType.Activity);
        else if (ToolBox.StringCompare(subject, "methodicalCarefree"))
            score =
                characterScoring.ScorePersonality(judge, character, (int) PersonalityType.Organisation);
        else if (ToolBox.StringCompare(subject, "introvertExtrovert"))
            score =
                characterScoring.ScorePersonality(judge, character, (int) PersonalityType.Social);
        else if (ToolBox.StringCompare(subject, "traditionalExperimental"))
            score =
                characterScoring.ScorePersonality(judge, character, (int) PersonalityType.Tradition);
        else if (ToolBox.StringCompare(subject, "romanticSpicy"))
            score = characterScoring.ScorePersonality(judge, character, (int) PersonalityType.Spiciness);

        StoryVariableHelper.MakeNodeOutputVariable(nodeData, "score", "integer", new fsData(score));
        context.PopCallStack();
    }

    /// <summary>
    /// Scores an interest key for the judge alone, with no target character. The key comes from
    /// inputData, and the false flag is passed unchanged to ScoreInterest.
    /// </summary>
    private void CharacterJudgeInterestHandler(StoryContext context, fsData nodeData, fsData inputData)
    {
        fsData var = nodeData.AsDictionary["data"].AsDictionary["judge"];
        Character judge = GetCharacter(var.AsString, context);
        if (judge == null) return;

        string key = inputData.AsDictionary["key"].AsString;
        int score = ActivityHelper.characterScoring.ScoreInterest(judge, key, false);

        StoryVariableHelper.MakeNodeOutputVariable(nodeData, "score", "integer", new fsData(score));
        context.PopCallStack();
    }

    /// <summary>
    /// Scores a gift key for the judge alone, and the key comes from inputData.
    /// </summary>
    private void CharacterJudgeGiftHandler(StoryContext context, fsData nodeData, fsData inputData)
    {
        fsData var = nodeData.AsDictionary["data"].AsDictionary["judge"];
        Character judge = GetCharacter(var.AsString, context);
        if (judge == null) return;

        string key = inputData.AsDictionary["key"].AsString;
        int score = ActivityHelper.characterScoring.ScoreGift(judge, key);

        StoryVariableHelper.MakeNodeOutputVariable(nodeData, "score", StoryVariableHelper.intString,
            new fsData(score));
        context.PopCallStack();
    }

    /// <summary>
    /// Scores the target's appearance change as seen by the judge. ScoreAppearanceChange also fills
    /// strongestCategory through the ref argument. It starts at 0, and both values are written as
    /// separate output variables before the call stack is popped.
    /// </summary>
    private void CharacterJudgeAppearanceChangeHandler(StoryContext context, fsData nodeData, fsData inputData)
    {
        fsData var = nodeData.AsDictionary["data"].AsDictionary["judge"];
        Character judge = GetCharacter(var.AsString, context);
        if (judge == null) return;

        fsData target = nodeData.AsDictionary["data"].AsDictionary["target"];
        Character character = GetCharacter(target.AsString, context);
        if (character == null) return;

        int strongestCategory = 0;
        int score = ActivityHelper.characterScoring.ScoreAppearanceChange(judge, character, ref strongestCategory);

        StoryVariableHelper.MakeNodeOutputVariable(nodeData, "score", StoryVariableHelper.intString,
            new fsData(score));
        StoryVariableHelper.MakeNodeOutputVariable(nodeData, "strongestCategory", StoryVariableHelper.intString,
            new fsData(strongestCategory));

        context.PopCallStack();
    }

    /// <summary>
    /// Location scoring goes through LocationHelper instead of CharacterScoring. The location key
    /// comes from inputData.
    /// </summary>
    private void CharacterJudgePOIHandler(StoryContext context, fsData nodeData, fsData inputData)
    {
        fsData var = nodeData.AsDictionary["data"].AsDictionary["judge"];
        Character judge = GetCharacter(var.AsString, context);
        if (judge == null) return;

        string key = inputData.AsDictionary["key"].AsString;
        int score = LocationHelper.ScoreLocationForCharacter(judge, key);

        StoryVariableHelper.MakeNodeOutputVariable(nodeData, "score", StoryVariableHelper.intString,
            new fsData(score));
        context.PopCallStack();
    }

    private void CharacterLocationStringHandler(StoryContext context, fsData nodeData, fsData inputData)
    {
        fsData var = nodeData.AsDictionary["data"].AsDictionary["character"];
        Character character = GetCharacter(var.AsString, context);
        if (character == null) return;

        string locString = GameText.GetString("#publicLocation");
        // If the character has no schedule, the text is output as fetched, with "@location" still
        // in it.
        if (character.schedule != null)
        {
            ScheduleActivity sa = character.schedule.Today.GetScheduleActivityForHour(GameWorld.GameTime.CurrentHour);
            locString = locString.Replace("@location", LocationHelper.GetLocationNameFromKey(sa.location));
        }

        StoryVariableHelper.MakeNodeOutputVariable(nodeData, "string", StoryVariableHelper.stringString,
            new fsData(locString));
        context.PopCallStack();
    }

    /// <summary>
    /// Counts how far the current appearance has moved from the stored one. Hair colour, hairstyle
    /// and facial features each add 1 and clothes add 2, giving a range of 0 to 5. For example, a
    /// new hair colour plus new clothes gives 3.
    /// </summary>
    private void CharacterChangedAppearanceHandler(StoryContext context, fsData nodeData, fsData inputData)
    {
        fsData var = nodeData.AsDictionary["data"].AsDictionary["character"];
        Character character = GetCharacter(var.AsString, context);
        if (character == null) return;

        int amountChanged = 0;

        string original = character.Appearances.storedAppearanceName;
        // No stored appearance name, or a stored name equal to the current name, counts as
        // unchanged and leaves the amount at 0, so the node takes "no".
        if (!string.IsNullOrEmpty(original) && !ToolBox.StringCompare(original, character.Appearances.CurrentName))
        {
            CharacterAppearance ca = character.Appearances.GetAppearance(original);

            if (!character.Appearance.HairColourMatch(ca))
                amountChanged++;

            if (!character.Appearance.HairMatch(ca, false))
                amountChanged++;

            if (!character.Appearance.FacialMatch(ca))
                amountChanged++;

            if (!character.Appearance.ClothesMatch(ca))
                amountChanged += 2;
        }

        // The count is written as a variable before branching. The node therefore uses both an
        // output variable and a named output, and does not pop the call stack.
        StoryVariableHelper.MakeNodeOutputVariable(nodeData, "amountChanged", StoryVariableHelper.intString,
            new fsData(amountChanged));

        if (amountChanged > 0)
            context.GoToNamedOutput(nodeData, "yes");
        else
            context.GoToNamedOutput(nodeData, "no");
    }

    /// <summary>
    /// True only when the location key passes IsLocationInGameWorld and is also in the character's
    /// own locationNPCsMet collection. An unknown key gives false even if it is in that collection.
    /// </summary>
    private void CharacterHasMetNPCHandler(StoryContext context, fsData nodeData, fsData inputData)
    {
        fsData var = nodeData.AsDictionary["data"].AsDictionary["character"];
        Character character = GetCharacter(var.AsString, context);
        if (character == null) return;

        string locationKey = inputData.AsDictionary["locationKey"].AsString;
        bool metNPC = false;
        if (LocationHelper.IsLocationInGameWorld(locationKey))
        {
            if (character.State.locationNPCsMet.Contains(locationKey))
            {
                metNPC = true;
            }
        }

        StoryVariableHelper.MakeNodeOutputVariable(nodeData, "out", StoryVariableHelper.boolString,
            new fsData(metNPC));
        context.PopCallStack();
    }

    /// <summary>
    /// Marks a location's NPCs as met. The resolved character only gates the call: the key is added
    /// to GameWorld.GameState.client's list, not the resolved character's. House locations are
    /// never added, the Contains check prevents duplicates, and the node then continues through the
    /// default output.
    /// </summary>
    private void CharacterMeetNPCHandler(StoryContext context, fsData nodeData, fsData inputData)
    {
        fsData var = nodeData.AsDictionary["data"].AsDictionary["character"];
        Character character = GetCharacter(var.AsString, context);
        if (character == null) return;

        string locationKey = inputData.AsDictionary["locationKey"].AsString;

        if (!GameWorld.GameState.client.State.locationNPCsMet.Contains(locationKey)
            && !LocationHelper.IsLocationAHouse(locationKey))
        {
            GameWorld.GameState.client.State.locationNPCsMet.Add(locationKey);
        }
        context.GoToDefaultOutput(nodeData);
    }

    /// Helper function to get an npc from the current world cast using the _id returned from the character story variable.
    public static Character GetCharacter(string characterVarName, StoryContext context)
    {
        // The literal name "none" means no character was chosen and returns null without logging.
        // Handlers then return silently.
        if (IsNull(characterVarName)) return null;

        // Story variables are looked up by name, and fsData.Null signals that the story never
        // declared one with this name.
        fsData npcVariable = context.GetVariable(characterVarName);
        if (npcVariable == fsData.Null)
        {
            context.LogError("No character variable with the name " + characterVarName + " exists. Check the story.", true);
            return null;
        }

        // The variable stores the character ID as a string under "value". An empty string means
        // the variable exists but was never assigned.
        string npcString = npcVariable.AsDictionary["value"].AsString;
        if (string.IsNullOrEmpty(npcString))
        {
            context.LogError("Character variable named + " + characterVarName +
                             " has an empty reference. Make sure the character variable has been set.", true);
            return null;
        }

        // int.Parse throws on a non-numeric value. A well-formed ID that matches no character
        // returns null from the lookup below without any error being logged.
        int charId = int.Parse(npcString);

        return GameWorld.GameState.GetCharacterByID(charId);
    }

    /// <summary>
    /// Treats the literal variable name "none" as an intentional absence of a character, compared
    /// through ToolBox.StringCompare.
    /// </summary>
    public static bool IsNull(string characterVarName)
    {
        return ToolBox.StringCompare(characterVarName, "none");
    }
}
