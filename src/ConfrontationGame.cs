/*
 * Runs a five-round quiz on what the player knows about the partner character, driven by a story
 * graph. Populate resets the round state, builds the topic list for the difficulty and hooks
 * SetupChoices and OnChoiceAnswered into the conversation handler. Each "Next Question" node draws
 * and removes a random topic and fills currentDataset with answer texts, storing the right one in
 * currentCorrectButtonAnswer. The matching choice bubble is then filled from that dataset, and the
 * chosen button's text decides previousAnswerCorrect. "Get Answer Result" reads that flag, and
 * "Cheat" spends the single cheat bought through Cheat.
 */
using UnityEngine;
using System.Collections.Generic;
using FullSerializer;
using DarkTonic.MasterAudio;
using TMPro;


public class ConfrontationGame : MonoBehaviour
{
    /// <summary>
    /// Holds the translated display text of the right answer, not a text key, because
    /// OnChoiceAnswered compares it with the button's text. Every SetupXQuestion method sets it for
    /// the topic just drawn.
    /// </summary>
    private string currentCorrectButtonAnswer;
    private string chosenAnswer;
    /// <summary>
    /// The topic name drawn last, such as "job"; SetupChoices only fills a bubble whose dataset
    /// string equals it.
    /// </summary>
    private string currentQuestion;
    /// <summary>
    /// Written by OnChoiceAnswered and read by the "Get Answer Result" node, so an answer must be
    /// given before that node runs.
    /// </summary>
    private bool previousAnswerCorrect = false;
    private uint cheatCost = 0;

    /// <summary>
    /// Topics still available this game; each drawn topic is removed, so none repeats. Six base
    /// topics are always added, enough for the five questions a game asks.
    /// </summary>
    private BetterList<string> topicList = new BetterList<string>();
    /// <summary>
    /// Answer texts for the current question, in button order; cleared at the start of every draw.
    /// </summary>
    private BetterList<string> currentDataset = new BetterList<string>();

    /// <summary>
    /// Starts at 1 and is raised once per answer in "Get Answer Result", so the fifth answer makes
    /// it 6 and ends the game.
    /// </summary>
    private int roundNumber = 1;
    private int difficulty = 1;

    /// <summary>
    /// Populate overwrites this with 1, so one cheat is allowed per game.
    /// </summary>
    private int cheatsRemaining = 2;

    public ConfrontationGame.GameEndHandler GameEndedDelegate;

    public ConfrontationConversationController conversationController;

    public GameObject cheatButtonObject = null;
    public TextMeshProUGUI cheatButtonCostText = null;

    /// <summary>
    /// Resets the per-game state and must run before the story graph reaches any node this class
    /// handles, since it builds topicList and installs the choice callbacks.
    /// </summary>
    public void Populate ( int difficulty )
    {
        SceneToolbox.SetActive( gameObject, true );

        this.difficulty = difficulty;
        previousAnswerCorrect = false;
        roundNumber = 1;

        // Uses the difficulty argument and the current partner to decide which topics can be
        // asked.
        SetupValidQuestions( GameWorld.GameState.otherCharacter, difficulty );

        // The price is looked up on every Populate and shown on the cheat button.
        cheatCost = PriceHelper.GetPrice( "#cheat_confrontation" );
        cheatButtonCostText.text = cheatCost.ToString();

        cheatsRemaining = 1;
        // Kept hidden until SetupNextQuestionUI shows a question while a cheat is left.
        SceneToolbox.SetActive( cheatButtonObject, false );

        // Plain assignment replaces any callbacks that were set on the shared handler before.
        conversationController.conversationHandler.onChoiceSetup = SetupChoices;
        conversationController.conversationHandler.onSetupChoiceAnswered = OnChoiceAnswered;
    }

    public void Cheat ()
    {
        // The && stops TryToMakePurchase from being attempted once no cheats remain. The count is
        // not lowered here but by the "Cheat" node in HandlePrototypeNode.
        if ( cheatsRemaining > 0 && Top.Instance.TryToMakePurchase( cheatCost ) )
        {
            conversationController.conversationHandler.ForceCurrentNodeOutput( "cheat" );
        }
    }

    /// <summary>
    /// Handles four node names and returns true for them; any other name returns false and leaves
    /// the node untouched for the caller.
    /// </summary>
    public bool HandlePrototypeNode ( StoryContext context, fsData nodeData, fsData inputData, string nodeName )
    {
        if ( ToolBox.StringCompare( nodeName, "Next Question" ) )
        {
            // The chosen topic name doubles as the output name, so the graph needs an output per
            // topic, e.g. "birthday" or "location".
            var nextQuestion = SetupNextQuestionTopic();
            context.GoToNamedOutput( nodeData, nextQuestion );
        }
        else if ( ToolBox.StringCompare( nodeName, "Get Answer Result" ) )
        {
            // Raised before the check. After answer 1 it is 2 and the route is "yes" or "no";
            // after answer 5 it is 6 and the route is "finalYes" or "finalNo".
            ++roundNumber;

            if ( previousAnswerCorrect )
            {
                MasterAudio.PlaySoundAndForget( "events_result_positive_02" );

                if ( roundNumber == 6 )
                {
                    context.GoToNamedOutput( nodeData, "finalYes" );
                }
                else
                {
                    context.GoToNamedOutput( nodeData, "yes" );
                }
            }
            else
            {
                MasterAudio.PlaySoundAndForget( "events_result_negative_01" );

                if ( roundNumber == 6 )
                {
                    context.GoToNamedOutput( nodeData, "finalNo" );
                }
                else
                {
                    context.GoToNamedOutput( nodeData, "no" );
                }
            }
        }        
        else if ( ToolBox.StringCompare( nodeName, "Get Next Round Number" ) )
        {
            // Routes to an output named by the round number as text, e.g. "3" before the third
            // question.
            context.GoToNamedOutput( nodeData, roundNumber.ToString() );
        }
        else if ( ToolBox.StringCompare( nodeName, "Cheat" ) )
        {
            // Spends the cheat and hides the button so it cannot be bought again this game.
            cheatsRemaining--;
            SceneToolbox.SetActive( cheatButtonObject, false );

            context.GoToDefaultOutput( nodeData );
        }
        else
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Returns true only when the bubble asks for the current topic's dataset, after filling its
    /// buttons; any other dataset is declined.
    /// </summary>
    private bool SetupChoices ( UIChoiceBubble bubble, string dataset, string stringFormat )
    {
        if ( ToolBox.StringCompare( dataset, currentQuestion ) )
        {
            SetupNextQuestionUI( bubble );
            return true;
        }

        return false;
    }

    private void OnChoiceAnswered( UIChoiceBubble bubble, string dataset, fsData nodeData )
    {
        SceneToolbox.SetActive( cheatButtonObject, false );

        // The tag holds the answer text set in SetupNextQuestionUI, so correctness is a text match
        // against currentCorrectButtonAnswer.
        chosenAnswer = (string)bubble.chosenButton.tag;

        if ( ToolBox.StringCompare( chosenAnswer, currentCorrectButtonAnswer ) )
        {
            previousAnswerCorrect = true;
        }
        else
        {
            previousAnswerCorrect = false;
        }

        // Resets the tag to "default" once the answer text has been read.
        bubble.chosenButton.tag = "default";
    }

    /// <summary>
    /// Swaps the two placeholders for the last chosen answer and the partner's first name.
    /// </summary>
    public string ProcessDialogString ( string text )
    {
        // Replace the key words
        text = text.Replace( "@chosenAnswer", chosenAnswer );
        text = text.Replace( "@friendFirstName", GameWorld.GameState.otherCharacter.firstName );

        return text;
    }

    private void SetupNextQuestionUI( UIChoiceBubble bubble )
    {
        // Shows one button per answer: five for most topics, four for foodMeat and two for
        // horoscopeBelief.
        for ( int index = 0; index < currentDataset.size; index++ )
        {
            var buttonRef = bubble.ShowButton( index, currentDataset[index] );
            // The tag carries the answer text back to OnChoiceAnswered.
            buttonRef.tag = currentDataset[index]; // Associate dataset with the text in UI
        }

        if ( cheatsRemaining > 0 )
        {
            SceneToolbox.SetActive( cheatButtonObject, true );
        }
    }

    /// <summary>
    /// Difficulty 1 adds horoscopeBelief. Difficulty 2 and up adds guiltyPleasure only if all three
    /// reveal flags are true, and location only if some public location scores above zero, the same
    /// test SetupLocationQuestion uses to find a right answer. Difficulty 3 and up adds one food
    /// topic chosen by coin flip. Zero or below gets only the six base topics.
    /// </summary>
    private void SetupValidQuestions( Character partner, int difficulty )
    {
        // Setup topic list
        topicList.Clear();
        topicList.Add( "birthday" );
        topicList.Add( "job" );
        topicList.Add( "interest" );
        topicList.Add( "hairColour" );
        topicList.Add( "eyeColour" );
        topicList.Add( "goodHabit" );

        if ( difficulty == 1 )
        {
            topicList.Add( "horoscopeBelief" );
        }
        else if ( difficulty >= 2 )
        {
            if ( partner.Personality.guiltyPleasureRevealed[0] &&
                 partner.Personality.guiltyPleasureRevealed[1] &&
                 partner.Personality.guiltyPleasureRevealed[2] )
            {
                topicList.Add( "guiltyPleasure" );
            }
            
            // Check that the partner's favourite location is available to use
            var publicLocations = LocationHelper.GetPublicLocationsInTown();
            
            for ( int index = 0; index < publicLocations.Count; index++ )
            {
                if ( LocationHelper.ScoreLocationForCharacter( partner, publicLocations[index].townKey ) > 0 )
                {
                    topicList.Add( "location" );
                    break;
                }
            }
        }
        
        if ( difficulty >= 3 )
        {
            if ( ToolBox.RandomBool() )
            {
                topicList.Add( "foodMeat" );
            }
            else
            {
                topicList.Add( "foodCategory" );
            }
        }
    }

    private string SetupNextQuestionTopic()
    {
        currentDataset.Clear();
        bool shuffleDataset = true;

        // The integer Random.Range excludes its maximum, giving an index from 0 to size - 1.
        int randomIndex = UnityEngine.Random.Range( 0, topicList.size );
        var topicPicked = topicList[randomIndex];

        if ( ToolBox.StringCompare( topicPicked, "birthday" ) )
        {
            SetupBirthdayQuestion();
        }
        else if ( ToolBox.StringCompare( topicPicked, "job" ) )
        {
            SetupOccupationQuestion();
        }
        else if ( ToolBox.StringCompare( topicPicked, "interest" ) )
        {
            SetupInterestQuestion();
        }
        else if ( ToolBox.StringCompare( topicPicked, "hairColour" ) )
        {
            SetupFavouriteHairColourQuestion();
        }
        else if ( ToolBox.StringCompare( topicPicked, "eyeColour" ) )
        {
            SetupFavouriteEyeColourQuestion();
        }
        else if ( ToolBox.StringCompare( topicPicked, "guiltyPleasure" ) )
        {
            SetupGuiltyPleasureQuestion();
        }
        else if ( ToolBox.StringCompare( topicPicked, "foodMeat" ) )
        {
            SetupFoodMeatQuestion();
            // The four meat types keep their fixed order, so this dataset is not shuffled.
            shuffleDataset = false;
        }
        else if ( ToolBox.StringCompare( topicPicked, "foodCategory" ) )
        {
            SetupFoodCategoryQuestion();
        }
        else if ( ToolBox.StringCompare( topicPicked, "location" ) )
        {
            SetupLocationQuestion();
        }
        else if ( ToolBox.StringCompare( topicPicked, "horoscopeBelief" ) )
        {
            SetupHoroscopeBeliefQuestion();
            // The two belief answers also keep their fixed order.
            shuffleDataset = false;
        }
        else if ( ToolBox.StringCompare( topicPicked, "goodHabit" ) )
        {
            SetupGoodHabitQuestion();
        }

        if ( shuffleDataset )
        {
            // Every other topic adds its right answer at index 0 first, so shuffling moves it to a
            // random button.
            ToolBox.Shuffle( currentDataset );
        }

        currentQuestion = topicPicked;
        // Removing the drawn topic keeps the same question from coming up twice in one game.
        topicList.RemoveAt( randomIndex );

        print( currentCorrectButtonAnswer );

        return topicPicked;
    }

    private void SetupBirthdayQuestion()
    {
        var friend = GameWorld.GameState.otherCharacter;

        // Index 0 is the real month; four more distinct months are drawn by retrying until no
        // duplicate remains.
        int[] monthArray = new int[5] { friend.birthdayMonth, 0, 0, 0, 0 };
        for ( int index = 1; index < monthArray.Length; index++ )
        {
            int newRandom = -1;
            bool isValid = false;
            while ( isValid == false )
            {
                // Gives a month from 1 to 12.
                newRandom = UnityEngine.Random.Range( 0, 12 ) + 1;

                if ( !ToolBox.ArrayContains( monthArray, newRandom ) )
                {
                    isValid = true;
                }
            }

            monthArray[index] = newRandom;
        }

        int[] dayArray = new int[5] { friend.birthdayDay, 0, 0, 0, 0 };
        for ( int index = 1; index < dayArray.Length; index++ )
        {
            int newRandom = -1;
            bool isValid = false;
            while ( isValid == false )
            {
                // Gives a day from 1 to 31; days are kept distinct among themselves, separately
                // from the months.
                newRandom = UnityEngine.Random.Range( 0, 31 ) + 1;

                if ( !ToolBox.ArrayContains( dayArray, newRandom ) )
                {
                    isValid = true;
                }
            }

            dayArray[index] = newRandom;
        }

        for ( int index = 0; index < monthArray.Length; ++index )
        {
            if ( difficulty > 1 )
            {
                // Above difficulty 1 the answer pairs day and short month, e.g. day 14 and month 3
                // give "14 " followed by the "#months3" text. At difficulty 1 only the long month
                // name is asked.
                currentDataset.Add( string.Format( "{0} {1}", dayArray[index], GameText.GetString( "#months" + monthArray[index].ToString() ) ) );
            }
            else
            {
                currentDataset.Add( GameText.GetString( "#monthsLong" + monthArray[index].ToString() ) );
            }
        }

        // Index 0 was built from the partner's real birthday, so it is the right answer.
        currentCorrectButtonAnswer = currentDataset[0];
    }

    private void SetupOccupationQuestion()
    {
        var friend = GameWorld.GameState.otherCharacter;
        // The right answer goes in first; the others are drawn from the "occupations" table.
        currentCorrectButtonAnswer = GameText.GetString( friend.Occupation.occupationKey );
        currentDataset.Add( currentCorrectButtonAnswer );

        SpreadsheetTable occupationSpreadsheet = SpreadsheetDatabase.Instance.GetTable("occupations");
        int createdAnswersCount = 1;
        while ( createdAnswersCount < 5 )
        {
            // The minimum of 1 means row 0 of the table is never drawn.
            int randomIndex = UnityEngine.Random.Range( 1, occupationSpreadsheet.arrayData.Length );
            var newAnswer = GameText.GetString( occupationSpreadsheet.arrayData[randomIndex][0] );

            // Duplicates are rejected by translated text, so the table must yield at least five
            // distinct names for the loop to finish.
            if ( currentDataset.Contains( newAnswer ) == false )
            {
                currentDataset.Add( newAnswer );
                createdAnswersCount++;
            }
        }
    }

    private void SetupInterestQuestion()
    {
        var friend = GameWorld.GameState.otherCharacter;
        
        // Picks one of the partner's first three hobbies as the right answer.
        int randomHobbyAnswer = UnityEngine.Random.Range( 0, 3 );
        currentCorrectButtonAnswer = GameText.GetString( friend.Personality.hobbies[randomHobbyAnswer] );
        currentDataset.Add( currentCorrectButtonAnswer );

        SpreadsheetTable interestSpreadsheet = SpreadsheetDatabase.Instance.GetTable( "interests" );
        int createdAnswersCount = 1;
        while ( createdAnswersCount < 5 )
        {
            int randomIndex = UnityEngine.Random.Range( 1, interestSpreadsheet.arrayData.Length );
            var newInterestKey = interestSpreadsheet.arrayData[randomIndex][0];

            // Skips every key among the partner's hobbies or guilty pleasures so no distractor is
            // also true; keys are compared before translation.
            if ( !ToolBox.ArrayContains( friend.Personality.hobbies, newInterestKey ) &&
                 !ToolBox.ArrayContains( friend.Personality.guiltyPleasures, newInterestKey ) )
            {
                var newAnswer = GameText.GetString( newInterestKey );

                if ( currentDataset.Contains( newAnswer ) == false )
                {
                    currentDataset.Add( newAnswer );
                    createdAnswersCount++;
                }
            }
        }
    }

    private void SetupFavouriteHairColourQuestion()
    {
        var friend = GameWorld.GameState.otherCharacter;

        // The preference is a row index into the colour table, and the text key is "#hairColour"
        // plus that index.
        int[] colorArray = new int[5] { friend.Personality.hairColourPreference, 0, 0, 0, 0 }; // First color is always the right answer
        var spreadsheet = SpreadsheetDatabase.Instance.GetTable( "colour_hair_male" );

        for ( int index = 1; index < colorArray.Length; ++index )
        {
            int newRandom = -1;
            bool isValid = false;
            while ( isValid == false )
            {
                // Draws rows 1 to Length - 1, the same range as the preference value.
                newRandom = UnityEngine.Random.Range( 1, spreadsheet.arrayData.Length );

                if ( !ToolBox.ArrayContains( colorArray, newRandom ) )
                {
                    isValid = true;
                }
            }

            colorArray[index] = newRandom;
        }

        for ( int index = 0; index < colorArray.Length; ++index )
        {
            currentDataset.Add( GameText.GetString( "#hairColour" + colorArray[index] ) );
        }

        currentCorrectButtonAnswer = currentDataset[0];
    }

    private void SetupFavouriteEyeColourQuestion()
    {
        var friend = GameWorld.GameState.otherCharacter;

        // Same scheme as hair colour, using the "colour_eyes" table and "#eyeColour" keys.
        int[] colorArray = new int[5] { friend.Personality.eyeColourPreference, 0, 0, 0, 0 }; // First color is always the right answer
        var spreadsheet = SpreadsheetDatabase.Instance.GetTable( "colour_eyes" );

        for ( int index = 1; index < colorArray.Length; ++index )
        {
            int newRandom = -1;
            bool isValid = false;
            while ( isValid == false )
            {
                newRandom = UnityEngine.Random.Range( 1, spreadsheet.arrayData.Length );

                if ( !ToolBox.ArrayContains( colorArray, newRandom ) )
                {
                    isValid = true;
                }
            }

            colorArray[index] = newRandom;
        }

        for ( int index = 0; index < colorArray.Length; ++index )
        {
            currentDataset.Add( GameText.GetString( "#eyeColour" + colorArray[index] ) );
        }

        currentCorrectButtonAnswer = currentDataset[0];
    }

    private void SetupGuiltyPleasureQuestion()
    {
        var friend = GameWorld.GameState.otherCharacter;

        // Picks one of the partner's first three guilty pleasures; distractors exclude all hobbies
        // and guilty pleasures, as in SetupInterestQuestion.
        int randomPleasureAnswer = UnityEngine.Random.Range( 0, 3 );
        currentCorrectButtonAnswer =  GameText.GetString( friend.Personality.guiltyPleasures[randomPleasureAnswer] );
        currentDataset.Add( currentCorrectButtonAnswer );

        SpreadsheetTable interestSpreadsheet = SpreadsheetDatabase.Instance.GetTable( "interests" );
        int createdAnswersCount = 1;
        while ( createdAnswersCount < 5 )
        {
            int randomIndex = UnityEngine.Random.Range( 1, interestSpreadsheet.arrayData.Length );
            var newInterestKey = interestSpreadsheet.arrayData[randomIndex][0];
            
            if ( !ToolBox.ArrayContains( friend.Personality.guiltyPleasures, newInterestKey ) &&
                 !ToolBox.ArrayContains( friend.Personality.hobbies, newInterestKey ) )
            {
                var newAnswer = GameText.GetString( newInterestKey );

                if ( currentDataset.Contains( newAnswer ) == false )
                {
                    currentDataset.Add( newAnswer );
                    createdAnswersCount++;
                }
            }
        }
    }

    private void SetupFoodMeatQuestion()
    {
        var friend = GameWorld.GameState.otherCharacter;

        // The four meat types are always all shown, so no distractors are drawn.
        currentDataset.Add( GameText.GetString( "#meatType01" ) );
        currentDataset.Add( GameText.GetString( "#meatType02" ) );
        currentDataset.Add( GameText.GetString( "#meatType03" ) );
        currentDataset.Add( GameText.GetString( "#meatType04" ) );

        for ( int index = 0; index < friend.Personality.foodMeatScoring.Length; index++ )
        {
            // The meat scoring was set to "1" for the partner's favourite type
            if ( friend.Personality.foodMeatScoring[index] == 1 )
            {
                // The first entry scored 1 gives the answer: index 0 gives "#meatType01", matching
                // the first button.
                currentCorrectButtonAnswer = GameText.GetString( "#meatType0" + (index + 1).ToString() );
                break;
            }
        }
    }

    private void SetupFoodCategoryQuestion()
    {
        var friend = GameWorld.GameState.otherCharacter;

        // The food category with a scoring of "2" is the one favourited by the partner
        for ( int index = 0; index < friend.Personality.foodCategoryScoring.Length; index++ )
        {
            if ( friend.Personality.foodCategoryScoring[index] == 2 )
            {
                // Index 4 scored 2 gives "#foodCategory05".
                currentCorrectButtonAnswer = GameText.GetString( "#foodCategory0" + ( index + 1 ).ToString() );
                break;
            }
        }

        currentDataset.Add( currentCorrectButtonAnswer );

        int createdAnswersCount = 1;
        while ( createdAnswersCount < 5 )
        {
            // Distractors come from eight categories, "#foodCategory01" to "#foodCategory08",
            // deduplicated by text.
            int randomIndex = UnityEngine.Random.Range( 0, 8 );
            var newAnswer = GameText.GetString( "#foodCategory0" + ( randomIndex + 1 ).ToString() );

            if ( currentDataset.Contains( newAnswer ) == false )
            {
                currentDataset.Add( newAnswer );
                createdAnswersCount++;
            }
        }
    }

    private void SetupLocationQuestion()
    {
        var friend = GameWorld.GameState.otherCharacter;
        
        // Get a list of valid location keys that the character would like.
        BetterList<string> scoredLocations = new BetterList<string>();
        var publicLocations = LocationHelper.GetPublicLocationsInTown();
        for ( int index = 0; index < publicLocations.Count; index++ )
        {
            if ( LocationHelper.ScoreLocationForCharacter( friend, publicLocations[index].townKey ) > 0 )
            {
                scoredLocations.Add( publicLocations[index].townKey );
            }
        }

        // Randomly get a valid location from the list
        int randomLocationIndex = UnityEngine.Random.Range( 0, scoredLocations.Count );
        // The location topic is only added when at least one public location scores above zero, so
        // this list has an entry to draw from.
        var correctBuildingKey = scoredLocations[randomLocationIndex];
        // Both the right answer and the public-location distractors are shown as "the " followed
        // by the place name.
        currentCorrectButtonAnswer = GameText.Hardcoded( "the " + GameText.GetString( correctBuildingKey ) );
        currentDataset.Add( currentCorrectButtonAnswer );

        Building prevBuilding = ToolBox.Find( publicLocations, ( Building b ) =>
        {
            return ToolBox.StringCompare( b.townKey, correctBuildingKey );
        } );

        // Removing the right building keeps it out of the distractor draw below.
        publicLocations.Remove( prevBuilding );

        // Add 4 additional answers
        int createdAnswerCount = 1;
        while ( createdAnswerCount < 5 && publicLocations.Count > 0 )
        {
            // Each drawn location is removed from the pool, so each is considered once and the
            // loop ends when the pool runs out.
            randomLocationIndex = UnityEngine.Random.Range( 0, publicLocations.Count );

            var newAnswerLocation = publicLocations[randomLocationIndex];
            publicLocations.RemoveAt( randomLocationIndex );

            // Liked locations are skipped so no distractor is also a right answer.
            if ( !scoredLocations.Contains( newAnswerLocation.townKey ) )
            {
                currentDataset.Add( GameText.Hardcoded( "the " + GameText.GetString( newAnswerLocation.townKey ) ) );
                createdAnswerCount++;
            }
        }

        // Only when the town has too few unliked public places are the remaining answers taken
        // from the "places" table.
        if ( createdAnswerCount < 5 )
        {
            var spreadsheet = SpreadsheetDatabase.Instance.GetTable( "places" );
            
            while ( createdAnswerCount < 5 )
            {
                int randomLocationEntryIndex = UnityEngine.Random.Range( 1, spreadsheet.arrayData.Length );
                var newLocationKey = spreadsheet.arrayData[randomLocationEntryIndex][0];

                // The out-of-town location key is never offered as an answer.
                if ( !ToolBox.StringCompare( newLocationKey, LocationHelper.outOfTownLocationKey ) )
                {
                    // These entries are the translated string without "the ", so a place already
                    // shown is looked up by that text.
                    var newLocationName = GameText.GetString( newLocationKey );
                    if ( !scoredLocations.Contains( newLocationKey ) &&
                         !currentDataset.Contains( newLocationName ) )
                    {
                        currentDataset.Add( newLocationName );
                        createdAnswerCount++;
                    }
                }
            }
        }
    }

    private void SetupHoroscopeBeliefQuestion()
    {
        var friend = GameWorld.GameState.otherCharacter;

        // Both options are fixed texts; the partner's belief flag picks which one is right.
        string belief = GameText.Hardcoded( "does believe" );
        string disBelief = GameText.Hardcoded( "doesn't believe" );

        currentDataset.Add( belief );
        currentDataset.Add( disBelief );

        if ( friend.Personality.horoscopeBelief )
        {
            currentCorrectButtonAnswer = belief;
        }
        else
        {
            currentCorrectButtonAnswer = disBelief;
        }
    }

    private void SetupGoodHabitQuestion()
    {
        var friend = GameWorld.GameState.otherCharacter;
        // The partner's good habit is the right answer; four different habits from the
        // "good_habits" table, row 1 onward, fill the rest.
        currentCorrectButtonAnswer = GameText.GetString( friend.Personality.goodHabit );
        currentDataset.Add( currentCorrectButtonAnswer );

        SpreadsheetTable goodHabitsSpreadsheet = SpreadsheetDatabase.Instance.GetTable( "good_habits" );
        int createdAnswersCount = 1;
        while ( createdAnswersCount < 5 )
        {
            int randomIndex = UnityEngine.Random.Range( 1, goodHabitsSpreadsheet.arrayData.Length );
            var newAnswerKey = goodHabitsSpreadsheet.arrayData[randomIndex][0];
            var newAnswer = GameText.GetString( newAnswerKey );

            if ( currentDataset.Contains( newAnswer ) == false )
            {
                currentDataset.Add( newAnswer );
                createdAnswersCount++;
            }
        }
    }

    /// <summary>
    /// Callback type carrying whether the game ended in success.
    /// </summary>
    public delegate void GameEndHandler( bool success );
}
