/*
 * Runs a scripted chat scene between the client and another character, first deciding whether the
 * chat becomes a panic scenario and then answering the story engine's callbacks. Init takes one
 * flag from a saved queue of panic flags and, when a panic is due, picks a child panic controller.
 * Populate subscribes the dialog and fruit-machine hooks and records both love scores, which
 * OnStoryEnded unsubscribes and compares. In between, choice callbacks build answer buttons and
 * write the player's pick back as node output variables, while PrototypeNodeHandler resolves named
 * story nodes against GameWorld.GameState.
 */
using System.Collections.Generic;
using FullSerializer;
using System;

public class PartnerChatController : LocationConversationController
{
    /// <summary>
    /// Set once in Init and read later by SetupScriptingVariables, RevealScene and OnStoryEnded, so
    /// it must be settled before the story starts.
    /// </summary>
    bool doPanicScenario = false;
    /// <summary>
    /// Stays null unless ChoosePanicConversation finds a child whose storyName matches the picked
    /// scenario; RevealScene uses the base scene while it is null.
    /// </summary>
    PanicConversationController panicConversationController;
    public SceneBingoBallsHandler bingoBallsHandler;
    public SceneSchedulePickerHandler schedulePicker;

    public FoodChatSubController foodChatSubController;

    public UIInfoMessageBox scheduleInfoMessageBox;

    string chosenInterest = string.Empty;

    public string panicScenarioToTest = "first fart";
    /// <summary>
    /// Story name of the matched panic controller, passed to scripts as "panicScenario"; only
    /// assigned when a matching child is found.
    /// </summary>
    string panicScenario = string.Empty;

    /// <summary>
    /// Baselines captured in Populate before any dialog runs; OnStoryEnded compares the final love
    /// scores against them.
    /// </summary>
    int clientStartingLoveScore;
    int partnerStartingLoveScore;

    /// <summary>
    /// Touches the shared panic queue only when the other character is the client's partner, so
    /// chats with anyone else never use up a flag.
    /// </summary>
    public override void Init()
    {
        base.Init();

        bool skipScenario = false;
        // skipScenario is still false here, so in practice only the partner check decides whether
        // the queue is read.
        if (!skipScenario && GameWorld.GameState.client.Relationships.partnerID == GameWorld.GameState.otherCharacter.GetCharacterID())
        {
            BetterList<bool> doPanicList = GameWorld.GameState.doPanicScenarioList;

            // Refills the queue first, so the read of index 0 below never runs on an empty list.
            UpdateDoPanicScenarioList();
            // A true entry means a panic, so skipScenario is its inverse. Example: on the very
            // first chat the queue is [false, true, false, false, false], giving skipScenario true
            // and an ordinary chat.
            skipScenario = !doPanicList[0];

            // The used flag is dropped so the next partner chat reads the following entry.
            doPanicList.RemoveAt(0);

            if (skipScenario)
            {
                UnityEngine.Debug.Log("should skip scenario");
            }
            
            // Refills straight away if this removal left the queue empty.
            UpdateDoPanicScenarioList();
        }

        // A panic needs both the partner relation and a true flag from the queue.
        doPanicScenario = GameWorld.GameState.client.Relationships.partnerID == GameWorld.GameState.otherCharacter.GetCharacterID() && skipScenario == false;

        if (doPanicScenario)
        {
            // Picking the scenario here means the panicScenario field is already set when
            // SetupScriptingVariables hands it to the story.
            ChoosePanicConversation();
        }

        schedulePicker.Setup(Top.Instance.StoryManager);
    }

    public override void Populate()
    {
        // Paired with the removals in OnStoryEnded; dropping either side leaves the handlers
        // attached after the scene or missing during it.
        conversationHandler.conversationTools.ProcessDialogString += ProcessDialogString;

        bingoBallsHandler.onCheckOutputShouldBeAdded += ShouldShowFruitMachineOutput;

        scheduleInfoMessageBox.Populate(GameText.Hardcoded("Hypnotherapy"));
        // Read before the story runs so that any love change made during the chat shows up in the
        // end-of-story comparison.
        clientStartingLoveScore = GameWorld.GameState.client.Relationships.loveScore;
        partnerStartingLoveScore = GameWorld.GameState.otherCharacter.Relationships.loveScore;
    }
    bool OnCheckNewTopic(string topic)
    {
        return false;
    }

    public override void BindNodeHandlers()
    {
        base.BindNodeHandlers();

        // Routes the conversation handler's choice callbacks to this class, after the base
        // bindings are in place.
        conversationHandler.onCheckChoiceOption = CheckChoiceOption;
        conversationHandler.onChoiceSetup = SetupDatasetChoice;

        conversationHandler.onSetupChoiceAnswered = OnChoiceAnswered;
    }

    /// <summary>
    /// Only the "chores" dataset marks options as truth or lie, by exact option names "truth" and
    /// "lie"; every other dataset and option is shown normally.
    /// </summary>
    ChoiceButtonDisplayType CheckChoiceOption(string dataset, string choiceOption)
    {
        if (ToolBox.StringCompare(dataset, "chores"))
        {
            if (ToolBox.StringCompare(choiceOption, "truth"))
            {
                return ChoiceButtonDisplayType.Truth;
            }
            else if (ToolBox.StringCompare(choiceOption, "lie"))
            {
                return ChoiceButtonDisplayType.Lie;
            }
        }

        return ChoiceButtonDisplayType.Display;
    }

    /// <summary>
    /// Fills the bubble for a known dataset and returns true; unknown datasets return false.
    /// Interest datasets pass the character's other list as the excluded one, so decoys never come
    /// from their real hobbies or guilty pleasures, and the final argument marks the client's
    /// lists.
    /// </summary>
    bool SetupDatasetChoice(UIChoiceBubble bubble, string dataset, string stringFormat)
    {
        if (ToolBox.StringCompare(dataset, "interests"))
        {
            SetupChoicesForInterests(bubble, stringFormat, GameWorld.GameState.client.Personality.hobbies, GameWorld.GameState.client.Personality.guiltyPleasures, true);
            return true;
        }


        if (ToolBox.StringCompare(dataset, "guiltyPleasures"))
        {
            SetupChoicesForInterests(bubble, stringFormat, GameWorld.GameState.client.Personality.guiltyPleasures, GameWorld.GameState.client.Personality.hobbies, true);
            return true;
        }

        if (ToolBox.StringCompare(dataset, "friendInterests"))
        {
            SetupChoicesForInterests(bubble, stringFormat, GameWorld.GameState.otherCharacter.Personality.hobbies, GameWorld.GameState.otherCharacter.Personality.guiltyPleasures, false);
            return true;
        }

        if (ToolBox.StringCompare(dataset, "friendGuiltyPleasures"))
        {
            SetupChoicesForInterests(bubble, stringFormat, GameWorld.GameState.otherCharacter.Personality.guiltyPleasures, GameWorld.GameState.otherCharacter.Personality.hobbies, false);
            return true;
        }

        if (ToolBox.StringCompare(dataset, "horoscope"))
        {
            SetupChoicesForHoroscope(bubble, stringFormat);
            return true;
        }

        if (ToolBox.StringCompare(dataset, "food"))
        {
            foodChatSubController.SetupChoicesForFood(bubble, stringFormat);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Reads the tag stored on the pressed button by the matching setup method and writes the
    /// result as output variables on nodeData for the story to branch on. Each branch resets the
    /// tag to "default" after reading it.
    /// </summary>
    void OnChoiceAnswered(UIChoiceBubble bubble, string dataset, FullSerializer.fsData nodeData)
    {
        bool isTrue = false;

        if (ToolBox.StringCompare(dataset, "interests") || ToolBox.StringCompare(dataset, "guiltyPleasures") ||
            ToolBox.StringCompare(dataset, "friendInterests") || ToolBox.StringCompare(dataset, "friendGuiltyPleasures"))
        {
            string[] interests = null;
            // Interest buttons carry the interest key as a string tag, set in
            // SetupChoicesForInterests.
            chosenInterest = (string)bubble.chosenButton.tag;
            if (ToolBox.StringCompare(dataset, "interests") || ToolBox.StringCompare(dataset, "guiltyPleasures"))
            {
                // Picks the same list the setup used as the true interests, so the truth test
                // matches what was marked on the buttons.
                interests = ToolBox.StringCompare(dataset, "interests") ? GameWorld.GameState.client.Personality.hobbies : GameWorld.GameState.client.Personality.guiltyPleasures;
                        
            }
            else
            {
                interests = ToolBox.StringCompare(dataset, "friendInterests") ? GameWorld.GameState.otherCharacter.Personality.hobbies : GameWorld.GameState.otherCharacter.Personality.guiltyPleasures;
            }

            // isTrue ends true if the pick equals any entry; the loop runs to the end, which does
            // not change the result.
            for (int i = 0; i < interests.Length; i++)
            {
                if (ToolBox.StringCompare(chosenInterest, interests[i]))
                {
                    isTrue = true;
                }
            }



            StoryVariableHelper.MakeNodeOutputVariable(nodeData, "isTrue", "bool", new fsData(isTrue));
            StoryVariableHelper.MakeNodeOutputVariable(nodeData, "chosenInterest", "string", new fsData(chosenInterest));

            bubble.chosenButton.tag = "default";
        }
        else if (ToolBox.StringCompare(dataset, "horoscope"))
        {
            // Horoscope buttons carry an int tag, so this cast matches SetupChoicesForHoroscope.
            // isTrue holds only for the client's own sign, which that method always puts at index
            // 0.
            int chosenHoroscope = (int)bubble.chosenButton.tag;
            int horoscopeMatchScore = ActivityHelper.characterScoring.ScoreHoroscopeMatch(GameWorld.GameState.otherCharacter, chosenHoroscope);
            isTrue = chosenHoroscope == GameWorld.GameState.client.horoscopeNumber;
            // Builds the text key from the number, for example sign 4 gives "#horoscope4".
            string horoscopeString = GameText.GetString("#horoscope" + chosenHoroscope);

            StoryVariableHelper.MakeNodeOutputVariable(nodeData, "isTrue", StoryVariableHelper.boolString, new fsData(isTrue));
            StoryVariableHelper.MakeNodeOutputVariable(nodeData, "chosenHoroscope", StoryVariableHelper.stringString, new fsData(horoscopeString));
            StoryVariableHelper.MakeNodeOutputVariable(nodeData, "score", StoryVariableHelper.intString, new fsData(horoscopeMatchScore));

            bubble.chosenButton.tag = "default";

        }
        else if (ToolBox.StringCompare(dataset, "food"))
        {
            // Correctness is checked against the sub-controller's CorrectFoodKey before the choice
            // is handed to it together with the current story context.
            string choice = (string)bubble.chosenButton.tag;
            bool isCorrect = ToolBox.StringCompare(choice, foodChatSubController.CorrectFoodKey);
            foodChatSubController.SetChosenFood(choice, currentStoryContext);
            StoryVariableHelper.MakeNodeOutputVariable(nodeData, "isCorrect", "bool", new fsData(isCorrect));

            bubble.chosenButton.tag = "default";
        }
    }



    /// <summary>
    /// Shows the character's real interests plus two random decoys from the "interests" table,
    /// tagging each button with its key so OnChoiceAnswered can check it against the real list.
    /// </summary>
    void SetupChoicesForInterests(UIChoiceBubble bubble, string stringFormat, string[] interests, string[] excludedInterests, bool isClient)
    {
        // originalInterest keeps the untouched real list for the truth test after
        // selectedInterests gains decoys and may be shuffled.
        BetterList<string> originalInterest = new BetterList<string>();
        originalInterest.AddRange(interests);

        BetterList<string> selectedInterests = new BetterList<string>();
        selectedInterests.AddRange(interests);

        var table = SpreadsheetDatabase.Instance.GetTable("interests");


        // add two random interests that the character doesn't have
        int missingInterestCount = 0;
        BetterList<string> excludedInterestList = new BetterList<string>();
        excludedInterestList.AddRange(excludedInterests);
        // Rolls until two decoys are accepted; a rejected row just leads to another roll.
        while (missingInterestCount < 2)
        {
            // Integer Random.Range excludes its upper bound, so rows 1 to Length minus 1 are drawn
            // and row 0 never is.
            int randRow = UnityEngine.Random.Range(1, table.arrayData.Length);
            string interest = table.GetRowByIndex(randRow).GetValueFromColumnIndex(0);

            // don't include interests that are already in the selection list
            // don't include interests that are in the excluded list
            if (selectedInterests.Contains(interest) == false && excludedInterestList.Contains(interest) == false)
            {
                // The score is taken against the client even when the list belongs to the other
                // character; only a zero or negative score lets the candidate in.
                int interestScore = ActivityHelper.characterScoring.ScoreInterest(GameWorld.GameState.client, interest, true);

                // shouldn't be in the target interest list..
                if (interestScore <= 0)
                {
                    selectedInterests.Add(interest);

                    missingInterestCount++;
                }
            }
        }

        // Only the other character's list is shuffled. A client list keeps its real interests
        // first and the decoys last: with three hobbies, buttons 0 to 2 are true and 3 and 4 are
        // decoys.
        if (isClient == false)
        {
            ToolBox.Shuffle(selectedInterests);
        }

        // choose a relationship to compare the discussed with list
        CharacterRelationship playerRelationship = isClient ? GameWorld.GameState.client.Relationships.GetRelationshipWithCharacter(GameWorld.GameState.otherCharacter.GetCharacterID()) : GameWorld.GameState.otherCharacter.Relationships.GetRelationshipWithCharacter(GameWorld.GameState.client.GetCharacterID());

        // set up the display interests
        for (int i = 0; i < selectedInterests.size; i++)
        {

            // Truth is membership in the untouched list, so decoys are always false.
            bool isTrue = originalInterest.Contains(selectedInterests[i]);

            string interestString = GameText.GetString(selectedInterests[i]);
            string answer = stringFormat.Replace("@interest", interestString);
            // Button index follows list order; the tag keeps the untranslated key rather than the
            // displayed text.
            UIChoiceButton choiceButton = bubble.ShowButton(i, answer);
            choiceButton.tag = selectedInterests[i];

            // A topic already discussed with this character is disabled and gets no truth marker,
            // because the other branch is skipped.
            if (playerRelationship.topicsDiscussedInChat.Contains(selectedInterests[i]))
            {
                // greyed out
                choiceButton.SetButtonEnabled(false);
            }
            else if (isClient)
            {
                // Truth markers are set only on the client's own lists; the other character's
                // buttons get none.
                if (isTrue)
                {
                    // truth
                    // mark as an answer the partner will pick
                    choiceButton.SetAsTruthOrLie(true);
                }
                else
                {
                    // put a question mark
                    choiceButton.SetAsTruthOrLie(false);
                }
            }
        }
    }

    /// <summary>
    /// Shows three signs: the client's own and two decoys, with the first decoy chosen so it scores
    /// positively against the other character.
    /// </summary>
    void SetupChoicesForHoroscope(UIChoiceBubble bubble, string stringFormat)
    {
        BetterList<int> chooseHoroscopes = new BetterList<int>();

        int personalHoroscope = GameWorld.GameState.client.horoscopeNumber;

        int additionalHoroscope1 = personalHoroscope;
        // Starting at -1 with the client's own sign makes the loop roll at least once.
        int horoscopeScore = -1;
        // Rolls until the sign differs from the client's and ScoreHoroscopeMatch for the other
        // character is above zero.
        while (additionalHoroscope1 == personalHoroscope || horoscopeScore <= 0)
        {
            additionalHoroscope1 = UnityEngine.Random.Range(0, 12);
            horoscopeScore = ActivityHelper.characterScoring.ScoreHoroscopeMatch(GameWorld.GameState.otherCharacter, additionalHoroscope1);
        }
        chooseHoroscopes.Add(additionalHoroscope1);

        int additionalHoroscope2 = personalHoroscope;
        // The second decoy only has to differ from the client's sign and from the first decoy; its
        // score is not checked.
        while (additionalHoroscope2 == personalHoroscope || additionalHoroscope2 == additionalHoroscope1)
        {
            additionalHoroscope2 = UnityEngine.Random.Range(0, 12);
        }
        chooseHoroscopes.Add(additionalHoroscope2);

        // Only the two decoys are shuffled before the client's sign goes in front. Example: client
        // sign 4 with decoys 9 and 2 gives [4, 2, 9] or [4, 9, 2].
        ToolBox.Shuffle(chooseHoroscopes);
        chooseHoroscopes.Insert(0, personalHoroscope);

        for (int i = 0; i < chooseHoroscopes.size; i++)
        {
            // Because of the insert above, index 0 is the only truth button.
            bool isTrue = i == 0;

            int horoscope = chooseHoroscopes[i];
            string horoscopeString = GameText.GetString("#horoscope" + horoscope);
            string answer = stringFormat.Replace("@horoscope", horoscopeString);
            UIChoiceButton choiceButton = bubble.ShowButton(i, answer);
            // Here the tag is an int, which OnChoiceAnswered casts back.
            choiceButton.tag = chooseHoroscopes[i];

            if (isTrue == false)
            {
                choiceButton.SetAsTruthOrLie(false);
            }
            else if (isTrue == true)
            {
                // truth
                // mark as an answer the partner will pick
                choiceButton.SetAsTruthOrLie(true);
            }

            // show the icon
        
            string spriteName = string.Empty;

            // Maps numbers 0 to 11 in order to sprite names; any other value logs a warning and
            // leaves the sprite name empty.
            switch (horoscope)
            {
                case 0:
                    spriteName = "Aries";
                    break;
                case 1:
                    spriteName = "Taurus";
                    break;
                case 2:
                    spriteName = "Gemini";
                    break;
                case 3:
                    spriteName = "Cancer";
                    break;
                case 4:
                    spriteName = "Leo";
                    break;
                case 5:
                    spriteName = "Virgo";
                    break;
                case 6:
                    spriteName = "Libra";
                    break;
                case 7:
                    spriteName = "Scorpio";
                    break;
                case 8:
                    spriteName = "Sagittarius";
                    break;
                case 9:
                    spriteName = "Capricorn";
                    break;
                case 10:
                    spriteName = "Aquarius";
                    break;
                case 11:
                    spriteName = "Pisces";
                    break;
                default:
                    UnityEngine.Debug.LogWarning("error with horoscope number");
                    break;
            }
                

            choiceButton.SetAnswerImageSprite(spriteName);
        }
    }

    protected override void SetupScriptingVariables(StoryContext storyContext, Character client, Character friend)
    {
        // Adds this scene's variables on top of the base ones; every value is a snapshot taken
        // when this runs.
        base.SetupScriptingVariables(storyContext, client, friend);

        StoryVariableHelper.SetCharacterVariableValue(storyContext, "client", client);
        StoryVariableHelper.SetCharacterVariableValue(storyContext, "friend", friend);

        storyContext.SetVariable("isPartner", client.Relationships.partnerID == friend.GetCharacterID());
        // Looks up the inner type text by key "#stereo0" plus the number and lowercases it for use
        // inside sentences.
        storyContext.SetVariable("innerStereotype", GameText.GetString("#stereo0" + client.innerTypeNumber).ToLower());
        storyContext.SetVariable("doPanicScenario", doPanicScenario);
        storyContext.SetVariable("panicScenario", panicScenario);

        var clientActivity = client.schedule.Today.GetScheduleActivityForHour(GameWorld.GameTime.CurrentHour);
        var friendActivity = friend.schedule.Today.GetScheduleActivityForHour(GameWorld.GameTime.CurrentHour);
        // True when both characters return the same activity object for the current hour.
        storyContext.SetVariable("isSharedActivity", clientActivity == friendActivity);
    }

    protected void ChoiceHandler(StoryContext context, FullSerializer.fsData nodeData, FullSerializer.fsData inputData)
    {        
        // Hands the current node to the chooser with the fixed "Prototype" and "fruitMachine"
        // arguments.
        conversationHandler.chooseStoryOutput.Setup("Prototype", "fruitMachine", context, nodeData);
    }


    /// <summary>
    /// Dispatches on the node's "node name". Query nodes write a "value" style output variable and
    /// then pop the call stack; action nodes continue through the default or a named output. A name
    /// not listed here does nothing.
    /// </summary>
    protected override void PrototypeNodeHandler(StoryContext context, fsData nodeData, fsData inputData)
    {
        // Stores the context and node so later callbacks, such as the food branch of
        // OnChoiceAnswered, can use them.
        currentStoryContext = context;
        currentNodeData = nodeData;

        Character client = clientVisuals.character;
        Character friend = friendVisuals.character;

        string nodeName = nodeData.AsDictionary["data"].GetDictionaryString("node name");

        if (ToolBox.StringCompare(nodeName, "Schedule Hypnotherapy"))
        {
            // The input is read as an Int64 and decoded with DateTime.FromBinary, so the writer
            // has to encode it with DateTime.ToBinary.
            long dateInt = inputData.AsDictionary["datetime"].AsInt64;
            DateTime dateTime = DateTime.FromBinary(dateInt);

            // Books hypnotherapy for the other character in this scene, not for the client.
            ScheduleHypnotherapy(friend, dateTime);

            context.GoToDefaultOutput(nodeData);
        }
        else if (ToolBox.StringCompare(nodeName, "Is Raining"))
        {
            StoryVariableHelper.MakeNodeOutputVariable(nodeData, "value", StoryVariableHelper.boolString, new fsData(GameWorld.GameState.isRaining));

            context.PopCallStack();
        }
        else if (ToolBox.StringCompare(nodeName, "Was Raining Yesterday"))
        {
            StoryVariableHelper.MakeNodeOutputVariable(nodeData, "value", StoryVariableHelper.boolString, new fsData(GameWorld.GameState.didRainOnPreviousDay));

            context.PopCallStack();
        }
        else if (ToolBox.StringCompare(nodeName, "Reveal Horoscope Belief"))
        {
            PartnerRelationship partnerRelationship = GameWorld.GameState.client.Relationships.PartnerRelationship;
            CharacterInfoCategoryTracking infoTracking = partnerRelationship.GetInfoTracking(CharacterInfoCategory.Horoscope);
            // Reveals the horoscope tracking of the client's partner relationship at the current
            // game time.
            CharacterInformationRevealHelper.RevealInformation(GameWorld.GameState.client, GameWorld.GameState.otherCharacter, infoTracking, GameWorld.GameTime.CurrentDateTime);

            context.GoToDefaultOutput(nodeData);
        }
        else if (ToolBox.StringCompare(nodeName, "Setup Food Convo"))
        {

            // Output routing for this node is left to the food sub-controller.
            foodChatSubController.HandleSetupFoodPrototypeNode(context, nodeData);
        }
        else if (ToolBox.StringCompare(nodeName, "Check Food Discussion"))
        {
            CharacterRelationship clientToOtherRelationship = client.Relationships.GetRelationshipWithCharacter(friend.GetCharacterID());
            // "pass" means the topic has not yet been discussed with this character; "fail" means
            // it has. The weather and chores nodes below follow the same rule.
            if (clientToOtherRelationship.topicsDiscussedInChat.Contains("food") == false)
            {
                context.GoToNamedOutput(nodeData, "pass");
            }
            else
            {
                context.GoToNamedOutput(nodeData, "fail");
            }
        }
        else if (ToolBox.StringCompare(nodeName, "Check Weather Discussion"))
        {
            CharacterRelationship clientToOtherRelationship = client.Relationships.GetRelationshipWithCharacter(friend.GetCharacterID());
            if (clientToOtherRelationship.topicsDiscussedInChat.Contains("weather") == false)
            {
                context.GoToNamedOutput(nodeData, "pass");
            }
            else
            {
                context.GoToNamedOutput(nodeData, "fail");
            }
        }
        else if (ToolBox.StringCompare(nodeName, "Check Chores Discussion"))
        {
            CharacterRelationship clientToOtherRelationship = client.Relationships.GetRelationshipWithCharacter(friend.GetCharacterID());
            if (clientToOtherRelationship.topicsDiscussedInChat.Contains("chores") == false)
            {
                context.GoToNamedOutput(nodeData, "pass");
            }
            else
            {
                context.GoToNamedOutput(nodeData, "fail");
            }
        }
        else if (ToolBox.StringCompare(nodeName, "Character Done Chores"))
        {
            fsData id = inputData.AsDictionary["character"];
            // int.Parse throws if the input string is not a number.
            int idAsInt = int.Parse(id.AsString);

            Character character = GameWorld.GameState.GetCharacterByID(idAsInt);
            ScheduleActivity activity = character.schedule.Today.GetActivityByType(ScheduleActivityType.Chores);

            if (activity != null)
            {
                // Compares the chores start hour with the current hour. Example: start 10 and
                // current hour 14 routes to "earlier"; start 16 routes to "later".
                if (activity.startTime == GameWorld.GameTime.CurrentHour)
                {
                    context.GoToNamedOutput(nodeData, "now");
                }
                else if (activity.startTime < GameWorld.GameTime.CurrentHour)
                {
                    context.GoToNamedOutput(nodeData, "earlier");
                }
                else if (activity.startTime > GameWorld.GameTime.CurrentHour)
                {
                    context.GoToNamedOutput(nodeData, "later");
                }
            }
            else
            {
                // No chores activity today routes to "skipped".
                context.GoToNamedOutput(nodeData, "skipped");
            }

        }
        else if (ToolBox.StringCompare(nodeName, "Last Chores String"))
        {
            fsData id = inputData.AsDictionary["character"];
            int idAsInt = int.Parse(id.AsString);

            Character character = GameWorld.GameState.GetCharacterByID(idAsInt);

            string chores = string.Empty;

            ScheduleActivity activity = character.schedule.Today.GetActivityByType(ScheduleActivityType.Chores);
            if (activity != null)
            {
                chores = ActivityHelper.GetActivityString(activity, true);
            }

            // The output is an empty string when there are no chores today.
            StoryVariableHelper.MakeNodeOutputVariable(nodeData, "choresText", StoryVariableHelper.stringString, new fsData(chores));

            context.PopCallStack();
        }
        else if (ToolBox.StringCompare(nodeName, "Choose Clothing Discussion"))
        {
            // The friend is checked after the client, so when both are doing an active activity in
            // the "sport" outfit the result is "friendActive".
            string clothes = "regular";

            ScheduleActivity clientActivity = client.schedule.Today.GetScheduleActivityForHour(GameWorld.GameTime.CurrentHour);
            if (clientActivity.scheduleType == ScheduleActivityType.Active && ToolBox.StringCompare(client.Appearances.CurrentName, "sport"))
            {
                clothes = "clientActive";
            }

            ScheduleActivity friendActivity = friend.schedule.Today.GetScheduleActivityForHour(GameWorld.GameTime.CurrentHour);
            if (friendActivity.scheduleType == ScheduleActivityType.Active && ToolBox.StringCompare(friend.Appearances.CurrentName, "sport"))
            {
                clothes = "friendActive";
            }

            context.GoToNamedOutput(nodeData, clothes);
        }
        else if (ToolBox.StringCompare(nodeName, "Has Bad Habit Problem"))
        {
            fsData id = inputData.AsDictionary["character"];
            int idInt = 0;
            // If parsing fails, TryParse leaves idInt at 0 and the lookup uses ID 0.
            int.TryParse(id.AsString, out idInt);
            Character character = GameWorld.GameState.GetCharacterByID(idInt);

            CharacterProblem badHabit = character.Relationships.problems.GetProblemForOpinionType(OpinionType.BadHabit, false);
            // True only when a bad habit problem exists and its status is SharedWithPlayer.
            bool hasBadHabit = badHabit != null && badHabit.problemStatus == ProblemStatus.SharedWithPlayer;

            StoryVariableHelper.MakeNodeOutputVariable(nodeData, "value", StoryVariableHelper.boolString, new fsData(hasBadHabit));

            context.PopCallStack();
        }
        else if (ToolBox.StringCompare(nodeName, "Update Hypno Tutorials"))
        {
            // The node's only work is these two calls; their return values are not used.
            GameWorld.GameState.player.tutorial.HasSeenMessage("#tutProblemHypnoAction1");
            GameWorld.GameState.player.tutorial.HasSeenMessage("#tutProblemHypnoAction2");
            context.GoToDefaultOutput(nodeData);
        }
    }

    /// <summary>
    /// Decides whether a fruit-machine output is offered. If either character is null every output
    /// is offered; otherwise each named output has its own rule below.
    /// </summary>
    bool ShouldShowFruitMachineOutput(string outputName, Character character, Character otherCharacter)
    {
        if (character != null && otherCharacter != null)
        {
            CharacterRelationship playerRelationship = character.Relationships.GetRelationshipWithCharacter(otherCharacter.GetCharacterID());

            if (ToolBox.StringCompare(outputName, "interests"))
            {
                // if both interests have been discussed set it to false
                return (playerRelationship.topicsDiscussedInChat.Contains(character.Personality.hobbies[0])== false || playerRelationship.topicsDiscussedInChat.Contains(character.Personality.hobbies[1]) == false || playerRelationship.topicsDiscussedInChat.Contains(character.Personality.hobbies[2]) == false);
            }
            else if (ToolBox.StringCompare(outputName, "guiltyPleasures"))
            {
                // Guilty pleasures are offered only after both characters have revealed their
                // inner types, and then only while one of the first three is still undiscussed.
                bool hasRevealedInnerType = character.Personality.hasRevealedInnerType && otherCharacter.Personality.hasRevealedInnerType;
                if (hasRevealedInnerType)
                {
                    return (playerRelationship.topicsDiscussedInChat.Contains(character.Personality.guiltyPleasures[0]) == false || playerRelationship.topicsDiscussedInChat.Contains(character.Personality.guiltyPleasures[1]) == false || playerRelationship.topicsDiscussedInChat.Contains(character.Personality.guiltyPleasures[2]) == false);
                }
                else
                {
                    return false;
                }
            }
            else if (ToolBox.StringCompare(outputName, "activity") || ToolBox.StringCompare(outputName, "organisation") || ToolBox.StringCompare(outputName, "social") || ToolBox.StringCompare(outputName, "tradition") || ToolBox.StringCompare(outputName, "spiciness"))
            {
                // The relationship belongs to the other character, so this is true only when that
                // character is the partner.
                bool hasPartner = character.Relationships.partnerID == playerRelationship.characterID;

                // personality condition if the partner has revealed her personality
                bool personalityRevealed = false;

                // Trait names map in order to personalityRevealed indexes 0 to 4 of the other
                // character.
                switch (outputName)
                {
                    case "activity":
                        personalityRevealed = otherCharacter.Personality.personalityRevealed[0];
                        break;
                    case "organisation":
                        personalityRevealed = otherCharacter.Personality.personalityRevealed[1];
                        break;
                    case "social":
                        personalityRevealed = otherCharacter.Personality.personalityRevealed[2];
                        break;
                    case "tradition":
                        personalityRevealed = otherCharacter.Personality.personalityRevealed[3];
                        break;
                    case "spiciness":
                        personalityRevealed = otherCharacter.Personality.personalityRevealed[4];
                        break;

                }

                // Offered only to partners while that trait is still hidden.
                return hasPartner && personalityRevealed == false;
            }
            else if (ToolBox.StringCompare(outputName, "personality"))
            {
                bool hasPartner = character.Relationships.partnerID == playerRelationship.characterID;

                // personality condition if the partner has revealed her personality
                bool personalityRevealed = character.Personality.IsPersonalityRevealed() == false;

                return hasPartner && personalityRevealed;
            }
            else if (ToolBox.StringCompare(outputName,"comeOut"))
            {
                return false;
            }
            else if (ToolBox.StringCompare(outputName,"badHabit"))
            {
                bool hasPartner = character.Relationships.partnerID == playerRelationship.characterID;

                // Offered only for a partner whose bad habit is in use and revealed, once
                // "#tutProblemGame1" has been seen and no hypnotherapy is planned for them;
                // passing every check falls through to the final true.
                if (hasPartner && otherCharacter.Personality.useBadHabit && otherCharacter.Personality.badHabitRevealed)
                {
                    // tutorial condition
                    if (GameWorld.GameState.player.tutorial.HasSeenMessage("#tutProblemGame1") == false)
                    {
                        return false;
                    }

                    // find out if you've already scheduled hypnotherapy
                    PlannedEvent hypnoTherapy = null;
                    for (int i = 0; i < GameWorld.GameState.plannedEvents.Count; i++)
                    {
                        var plannedEvent = GameWorld.GameState.plannedEvents[i];
                        if (plannedEvent.eventType == PlannedEventType.Hypnotherapy && plannedEvent.clientCharacterID == otherCharacter.GetCharacterID())
                        {
                            hypnoTherapy = plannedEvent;
                            break;
                        }
                    }

                    if (hypnoTherapy != null)
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            // weather isn't discussed on the first day
            else if (ToolBox.StringCompare(outputName,"weather"))
            {
                // Compares calendar dates only, so every hour of the start day is excluded.
                if (GameWorld.GameTime.CurrentDateTime.Date == GameWorld.GameState.gameTimeStartTime.Date)
                {
                    return false;
                }
            }
            
            // but if it's any of the other discussion types assume it's always available (food, weather, chores, etc.)
            else if ((ToolBox.StringCompare(outputName, "food") || ToolBox.StringCompare(outputName, "chores") || ToolBox.StringCompare(outputName, "weather")))
            {
                
            }
            else
            {
                // Any other name is offered only while that exact name is missing from
                // topicsDiscussedInChat.
                return playerRelationship.topicsDiscussedInChat.Contains(outputName) == false;
            }
        }
      
        // Reached for null characters, food and chores, weather after the first day, and a bad
        // habit that passed its checks.
        return true;
    }

    // All of it is really similar to the shedulescreen.Reschedule
    void ScheduleHypnotherapy(Character character, DateTime dateTime)
    {
        // Step 1:  Create the ScheduleObject and add it to the PlannedEvents List
        PlannedEvent newEvent = new PlannedEvent();
        // Books the hypnotherapy as a planned event, clears the character's schedule up to it,
        // puts the event on the schedule and then rebuilds schedules for all characters. The order
        // matters, because the slot has to be cleared before the planner places the event.
        newEvent.clientCharacterID = character.GetCharacterID();
        // The partner is recorded as the event's other character.
        newEvent.otherCharacterID = character.Relationships.partnerID;
        newEvent.specificDate = dateTime;
        newEvent.locationKey = LocationHelper.kittyTowers;
        newEvent.eventType = PlannedEventType.Hypnotherapy;

        GameWorld.GameState.plannedEvents.Add(newEvent);

        // Step 2:  Clear out the current schedule

        //  remove and resolve the activity
        ScheduleUpdater scheduleUpdater = GameWorld.GameState.gameSimulation.ScheduleUpdater;

        // Counts whole calendar days. Example: event Wednesday at 09:00 booked any time on Monday
        // gives 2.
        int numberOfDaysAhead = (newEvent.specificDate.Date - GameWorld.GameTime.CurrentDateTime.Date).Days;

        ScheduleDay day = character.schedule.GetDayByDate(newEvent.specificDate.Date);
        var activity = day.GetScheduleActivityForHour(newEvent.specificDate.Hour);
        // The activity at the event hour on that day is removed and resolved, then reported as
        // cancelled.
        day.RemoveAndResolveActivity(activity, newEvent.specificDate.Hour);
        day.ActivityWasCancelled(activity);

        // remove activities after and on the event day until the event hour. This is done to prevent  inappropriate handling (Character shouldn't leave home one day, stay there for several days, then at 8 go to hypnobooth. That's bad).
        scheduleUpdater.RemoveActivitiesForCharacterOnDay(character, scheduleUpdater.RetainInvitedActivitiesRemovalFunction, numberOfDaysAhead, 0);

        // Placed after the clearing so the event lands in a cleared slot; the full update then
        // fills the rest of the schedules.
        GameWorld.GameState.gameSimulation.SchedulePlanner.PutPlannedEventOnSchedule(newEvent);

        // fill in the schedule
        scheduleUpdater.FullUpdateForAllCharacters();
    }

    public override void RevealScene()
    {
        if (panicConversationController != null && doPanicScenario)
        {
            // A panic scene reveals through its own controller; without a matched controller the
            // base reveal is used even if a panic was flagged.
            panicConversationController.RevealScene();
        }
        else
        {
            base.RevealScene();
        }
    }

    protected override void OnStoryEnded(StoryContext context)
    {
        // Ends the scene: detaches the hooks, removes the scheduled chat event, updates stats and
        // loads the town scene.
        base.OnStoryEnded(context);

        conversationHandler.conversationTools.ProcessDialogString -= ProcessDialogString;
        bingoBallsHandler.onCheckOutputShouldBeAdded -= ShouldShowFruitMachineOutput;

        // remove the event associated with this scene if it didn't go past agenda
        for (int i = 0; i < GameWorld.GameState.gameSimulation.playerEventList.size; i++)
        {
            // Removes only the first PartnerChat event that matches this client and other
            // character; breaking right after RemoveAt avoids stepping over the shifted entries.
            if (GameWorld.GameState.gameSimulation.playerEventList[i].eventType == PlayerEventType.PartnerChat)
            {
                if (GameWorld.GameState.gameSimulation.playerEventList[i].clientCharacterID == GameWorld.GameState.client.GetCharacterID())
                {
                    if (GameWorld.GameState.gameSimulation.playerEventList[i].otherCharacterID == GameWorld.GameState.otherCharacter.GetCharacterID())
                    {
                        GameWorld.GameState.gameSimulation.playerEventList.RemoveAt(i);
                        break;
                    }
                }
            }
        }

        // Exactly one counter goes up. partnerChatEvents decides how UpdateDoPanicScenarioList
        // refills the queue, and partnerPanicEvents decides whether ChoosePanicConversation uses
        // its one-story pool.
        if (doPanicScenario)
        {
            GameWorld.GameState.stats.UpdateStat(StatStrings.partnerPanicEvents);
        }
        else
        {
            GameWorld.GameState.stats.UpdateStat(StatStrings.partnerChatEvents);
        }

        // Counts as increased if the score rose, or if it both started and ended at
        // PerfectLoveScore, where it cannot rise any further.
        bool clientGotIncreasedLove = GameWorld.GameState.client.Relationships.loveScore > clientStartingLoveScore || (GameWorld.GameState.client.Relationships.loveScore == Thresholds.PerfectLoveScore() && clientStartingLoveScore == Thresholds.PerfectLoveScore());
        bool partnerGotIncreasedLove = GameWorld.GameState.otherCharacter.Relationships.loveScore > partnerStartingLoveScore || (GameWorld.GameState.otherCharacter.Relationships.loveScore == Thresholds.PerfectLoveScore() && partnerStartingLoveScore == Thresholds.PerfectLoveScore());

        if (clientGotIncreasedLove && partnerGotIncreasedLove)
        {
            // The weekly stat needs both characters to qualify, whether or not this chat was a
            // panic.
            StatHelper.UpdateWeeklyMissionStat(GameWorld.GameState, StatStrings.successfulPartnerPanics);
        }

        // innerFlow is reset before the scene change to "Kittyville".
        Top.Instance.innerFlow = -1;
        Top.Instance.ChangeScene("Kittyville", true);
    }

    string ProcessDialogString(string text)
    {
        // Uses the key saved by the last interest choice, so dialog shows its localized text.
        text = text.Replace("@selectedInterest", GameText.GetString(chosenInterest));

        return text;
    }


    /// <summary>
    /// Picks a panic story from the saved pool, avoiding a repeat of the last one, and binds the
    /// child controller with that story name.
    /// </summary>
    void ChoosePanicConversation()
    {
        PanicConversationController[] panicConvos = GetComponentsInChildren<PanicConversationController>();

        BetterList<string> potentialPanicScenarios = GameWorld.GameState.potentialPanicScenario;

        // The pool is refilled only once it has been used up.
        if (potentialPanicScenarios.Count == 0)
        {
            if (GameWorld.GameState.stats.GetIntStatValue(StatStrings.partnerPanicEvents) == 0)
            {
                // Before any panic has been counted, the pool holds just this one story, so the
                // first panic is always this one.
                potentialPanicScenarios.Add("panic - pipe problems");
            }
            else
            {
                for (int i = 0; i < panicConvos.Length; i++)
                {
                    if (string.IsNullOrEmpty(panicConvos[i].storyName) == false)
                    {
                        // Children with an empty storyName are left out, since they could never be
                        // matched by name.
                        potentialPanicScenarios.Add(panicConvos[i].storyName);
                    }
                }

                ToolBox.Shuffle(potentialPanicScenarios);
            }
        }

        // This local hides the panicScenario field, which is set only at the match below. Starting
        // from the last scenario forces at least one roll.
        string panicScenario = GameWorld.GameState.lastPanicScenario;
        //must not be last panic scenario. So roll until it isn't.
        while (ToolBox.StringCompare(panicScenario, GameWorld.GameState.lastPanicScenario))
        {
            // Rerolls until the pick differs from the last scenario played.
            panicScenario = potentialPanicScenarios[UnityEngine.Random.Range(0, potentialPanicScenarios.size)];
        }

        // The pick leaves the pool, so it is not drawn again until the pool is refilled.
        potentialPanicScenarios.Remove(panicScenario);

        // The search runs only while no controller is set, and lastPanicScenario is updated only
        // inside this branch.
        if (panicConversationController == null)
        {
            for (int i = 0; i < panicConvos.Length; i++)
            {
                if (ToolBox.StringCompare(panicConvos[i].storyName, panicScenario))
                {
                    panicConversationController = panicConvos[i];
                    this.panicScenario = panicConversationController.storyName;
                    break;
                }
            }

            GameWorld.GameState.lastPanicScenario = panicScenario;
        }
    }

    /// <summary>
    /// Refills the panic-flag queue only when it is empty; Init reads and removes one flag per
    /// partner chat.
    /// </summary>
    void UpdateDoPanicScenarioList()
    {
        BetterList<bool> doPanicList = GameWorld.GameState.doPanicScenarioList;

        // if the list is empty, create it
        if (doPanicList.Count == 0)
        {
            // add first priority conversations first
            if (GameWorld.GameState.stats.GetIntStatValue(StatStrings.partnerChatEvents) == 0)
            {
                // Used until a non-panic chat has been counted: the pattern puts the panic on the
                // second partner chat of this batch.
                doPanicList.Add(false);
                doPanicList.Add(true);
                doPanicList.Add(false);
                doPanicList.Add(false);
                doPanicList.Add(false);
            }
            else
            {
                // Later batches hold one panic in three, in shuffled order.
                doPanicList.Add(true);
                doPanicList.Add(false);
                doPanicList.Add(false);

                // then shuffle
                ToolBox.Shuffle(doPanicList);
            }
        }
    }

    protected override void CreateTestData()
    {
        // Sets up a fully random client and partner, a second couple, discussed topics, a love
        // score and buildings so the scene can run on its own.
        CharacterCreateParameters param = new CharacterCreateParameters();

        CharacterCreateParameters param2 = new CharacterCreateParameters();

        param.FullRandom();
        param2.FullRandom();

        CharacterCoupleMaker coupleMaker = new CharacterCoupleMaker();
        CharacterCouple newCouple = coupleMaker.GetCouple(param, param2);
        GameWorld.GameState.client = newCouple.character1;
        GameWorld.GameState.otherCharacter = newCouple.character2;

        // make them partners, seesh!

        CharacterRelationshipUpdater relationshipUpdater = new CharacterRelationshipUpdater();
        relationshipUpdater.MakePartners(newCouple.character1, newCouple.character2, GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);
        GameWorld.GameState.couples.Add(newCouple);
        GameWorld.GameState.gameSimulation.NewCoupleAddedToWorld(newCouple);



        // Make another couple that will surely move in together in the next couple of hours.. handy!
        CharacterCouple newCouple2 = coupleMaker.GetCouple(param, param2);
        relationshipUpdater.MakePartners(newCouple2.character1, newCouple2.character2, GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);
        GameWorld.GameState.couples.Add(newCouple2);
        GameWorld.GameState.gameSimulation.NewCoupleAddedToWorld(newCouple2);

        // Gives the partner a habitControl of -5.
        newCouple.character2.Personality.habitControl = -5f;

        // Marks two of the client's guilty pleasures as discussed, so those buttons appear
        // disabled and the fruit-machine rule still sees the third as open.
        GameWorld.GameState.client.Relationships.PartnerRelationship.topicsDiscussedInChat.Add(GameWorld.GameState.client.Personality.guiltyPleasures[0]);
        GameWorld.GameState.client.Relationships.PartnerRelationship.topicsDiscussedInChat.Add(GameWorld.GameState.client.Personality.guiltyPleasures[1]);

        // make couple 1 and 2 acquaintances
        relationshipUpdater.MakePartners(newCouple2.character1, newCouple2.character2, GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);
        relationshipUpdater.MakeAcquaintances(GameWorld.GameState, newCouple.character1, newCouple2.character1, GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);

        CharacterRelationship townieToLiz = newCouple.character1.Relationships.GetRelationshipWithCharacter(newCouple.character2.GetCharacterID());
        CharacterRelationship lizToTownie = newCouple.character2.Relationships.GetRelationshipWithCharacter(newCouple.character1.GetCharacterID());

        // Sets the partner's love score one below VeryGoodLoveScore.
        newCouple.character2.Relationships.SetLoveScore(Thresholds.VeryGoodLoveScore() - 1);

        GameWorld.GameState.AddBuildingToKittyville(5, 5, UnityEngine.Vector2.one, BuildingType.PlaceOfInterest, "#location004", true);
        // Marks the first trait as revealed, so the "activity" fruit-machine output is not
        // offered.
        newCouple.character2.Personality.personalityRevealed[0] = true;

        GameDebug.SetMiniGameDifficulty();


        Building testBuilding = GameWorld.GameState.AddBuildingToKittyville(5, 5, UnityEngine.Vector2.one, BuildingType.House, "#house001", true);
        // Moves the first couple into a new house.
        GameWorld.GameState.MoveCoupleIntoBuilding(newCouple, testBuilding);
    }
}
