/*
 * Drives the weekly update scene. SceneLoaded sets day or night sprites, then either fills both
 * screens from the game state or, when there are no couples and none has ever moved in, builds
 * sample data and waits for the sprite maker before filling them. IsLoaded reports true only after
 * that fill. SceneBegin then plays the kitty arrival screen; when it completes, the scene fades to
 * 1, switches to the weekly results screen and fades back. The sample-data path also sets
 * testingInEditor, which lets startFromWeeklyResults jump straight to the results screen.
 */
using UnityEngine;

public class WeeklyUpdateSceneRoot : SceneRoot
{
    /// <summary>
    /// Takes effect only when sample data was created, since testingInEditor is set only by
    /// CreateTestData.
    /// </summary>
    public bool startFromWeeklyResults;

    public KittyArriveScreen kittyArriveScreen;
    public WeeklyResultsScreen weeklyResultsScreen;

    /// <summary>
    /// Set by PopulateScene; it stays false while the scene waits for the sprite maker, so IsLoaded
    /// returns false until then.
    /// </summary>
    private bool sceneLoaded;

    private bool testingInEditor;


    public override bool IsLoaded()
    {
        return (sceneLoaded);
    }

    public override void SceneLoaded(int flow)
    {
        base.SceneLoaded(flow);

        // Passing true includes inactive children, so sprites on the hidden screen are set too.
        var dayNightObjects = GetComponentsInChildren<DayNightSprite>(true);

        for (int i = 0; i < dayNightObjects.Length; i++)
        {
            if (LocationHelper.IsNightTime())
            {
                dayNightObjects[i].SetAsNightSprite();
            }
            else
            {
                dayNightObjects[i].SetAsDaySprite();
            }
        }

        // Sample data is built only for a fresh game: no couples exist and the moved-in stat is
        // zero.
        var couplesWhoMovedInCount = GameWorld.GameState.stats.GetIntStatValue(StatStrings.totalCouplesMovedIn, null);
        if (GameWorld.GameState.couples.Count == 0 && couplesWhoMovedInCount == 0)
        {
            CreateTestData();

            // PopulateScene waits until the sprite maker raises SpritesAddedEvent; the handler
            // unsubscribes itself, so it runs only once.
            Top.Instance.spriteMaker.SpritesAddedEvent += OnSpritesAddedToSpriteMaker;
        }
        else
        {
            PopulateScene();
        }

        // Both screens are set explicitly, so exactly one of them is active at the start.
        if (testingInEditor && startFromWeeklyResults == true)
        {
            SceneToolbox.SetActive(kittyArriveScreen.gameObject, false);
            SceneToolbox.SetActive(weeklyResultsScreen.gameObject, true);
        }
        else
        {
            SceneToolbox.SetActive(kittyArriveScreen.gameObject, true);
            SceneToolbox.SetActive(weeklyResultsScreen.gameObject, false);
        }
    }

    public override void SceneBegin()
    {
        base.SceneBegin();


        if (testingInEditor && startFromWeeklyResults == true)
        {
            StartWeeklyResults();
        }
        else
        {
            // The callback is assigned before the animation starts, so its completion is not
            // missed.
            kittyArriveScreen.onComplete = OnArriveScreenComplete;

            kittyArriveScreen.StartAnimation();
        }
    }

    private void OnArriveScreenComplete()
    {
        // The first fade goes to 1; its completion handler swaps the screens, so the swap happens
        // when that fade ends.
        Top.Instance.fader.onFadeComplete = FadeOutAndStartWeeklyResults;
        Top.Instance.fader.Fade(1f, 0.2f);
    }

    /// <summary>
    /// The handler is replaced before fading back to 0, so this method does not run a second time.
    /// The results screen starts at the same moment the fade back begins.
    /// </summary>
    private void FadeOutAndStartWeeklyResults()
    {
        Top.Instance.fader.onFadeComplete = OnFadeOutComplete;
        Top.Instance.fader.Fade(0f, 0.2f);

        StartWeeklyResults();
    }

    /// <summary>
    /// Clears the handler and disables the fader once both fades have finished.
    /// </summary>
    private void OnFadeOutComplete()
    {
        Top.Instance.fader.onFadeComplete = null;
        Top.Instance.fader.enabled = false;
    }

    private void StartWeeklyResults()
    {
        SceneToolbox.SetActive(kittyArriveScreen.gameObject, false);
        SceneToolbox.SetActive(weeklyResultsScreen.gameObject, true);

        weeklyResultsScreen.StartScene();
    }

    private void OnSpritesAddedToSpriteMaker()
    {
        Top.Instance.spriteMaker.SpritesAddedEvent -= OnSpritesAddedToSpriteMaker;
        PopulateScene();
    }

    private void PopulateScene()
    {
        sceneLoaded = true;
        weeklyResultsScreen.Populate();
        kittyArriveScreen.Populate();
    }

    /// <summary>
    /// Builds two couples, puts each couple in a house, adds three places of interest, collects
    /// rent, and fills the weekly progress lists with fixed entries.
    /// </summary>
    private void CreateTestData()
    {
        var character1Params = new CharacterCreateParameters();
        var character2Params = new CharacterCreateParameters();
        character1Params.FullRandom();
        character2Params.FullRandom();

        var relationshipUpdater = new CharacterRelationshipUpdater();

        var coupleMaker = new CharacterCoupleMaker();
        // GetCouple is called twice with the same parameter objects, so both couples are built
        // from identical parameters.
        var couple = coupleMaker.GetCouple(character1Params, character2Params);

        // make them partners and move them into a building
        relationshipUpdater.MakePartners(couple.character1, couple.character2, GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);
        var building = GameWorld.GameState.AddBuildingToKittyville(3, 5, new Vector2(1, 1), BuildingType.House, "#house001", true);
        GameWorld.GameState.MoveCoupleIntoBuilding(couple, building);

        var couple2 = coupleMaker.GetCouple(character1Params, character2Params);

        // make them partners and move them into a building
        relationshipUpdater.MakePartners(couple2.character1, couple2.character2, GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);
        building = GameWorld.GameState.AddBuildingToKittyville(13, 5, new Vector2(1, 1), BuildingType.House, "#house001", true);
        GameWorld.GameState.MoveCoupleIntoBuilding(couple2, building);

        for (int i = 3; i <= 5; i++)
        {
            var tileDataString = string.Format("#location0{0:00}", i);
            // Loop example: i = 3, 4, 5 gives the tiles "#location003", "#location004" and
            // "#location005", with both position arguments set to -12, -11 and -10 in turn.
            GameWorld.GameState.AddBuildingToKittyville(i - 15, (i - 15), new Vector2(1, 1), BuildingType.PlaceOfInterest, tileDataString, true);
        }

        GameWorld.GameState.gameSimulation.CollectRent();

        // add data to weekly progress manually atm
        GameWorld.GameState.weeklyProgress.problemsSolved.Add(new WeeklyProgressCharacter(couple.character1.GetCharacterID(), 1));
        GameWorld.GameState.weeklyProgress.problemsSolved.Add(new WeeklyProgressCharacter(couple.character1.GetCharacterID(), 1));

        GameWorld.GameState.weeklyProgress.problemsSolved.Add(new WeeklyProgressCharacter(couple2.character1.GetCharacterID(), 1));
        GameWorld.GameState.weeklyProgress.problemsSolved.Add(new WeeklyProgressCharacter(couple2.character1.GetCharacterID(), 1));
        GameWorld.GameState.weeklyProgress.problemsSolved.Add(new WeeklyProgressCharacter(couple2.character1.GetCharacterID(), 1));

        GameWorld.GameState.weeklyProgress.problemsSolved.Add(new WeeklyProgressCharacter(couple.character2.GetCharacterID(), 1));

        GameWorld.GameState.weeklyProgress.partnerEngagements.Add(new WeeklyProgressCharacterPair(couple.character1.GetCharacterID(), 1, couple.character2.GetCharacterID(), 1));

        GameWorld.GameState.weeklyProgress.problemsReoccured.Add(new WeeklyProgressCharacter(couple.character2.GetCharacterID(), 1));

        GameWorld.GameState.weeklyProgress.partnersFailedFullyLevelled.Add(new WeeklyProgressCharacterPair(couple.character2.GetCharacterID(), 1, couple.character2.GetCharacterID(), 1));

        GameWorld.GameState.weeklyProgress.partnerMarriages.Add(new WeeklyProgressCharacterPair(couple2.character1.GetCharacterID(), 1, couple2.character2.GetCharacterID(), 3));

        GameWorld.GameState.weeklyProgress.enemiesMade.Add(new WeeklyProgressCharacterPair(couple2.character1.GetCharacterID(), 1, couple.character1.GetCharacterID(), 1));

        GameWorld.GameState.weeklyProgress.partnersBrokeUp.Add(new WeeklyProgressCharacterPair(couple2.character1.GetCharacterID(), 1, couple2.character2.GetCharacterID(), 3));

        Top.Instance.characterPictureMaker.MakeCharacterUIPortraits();

        // Set last, so that SceneLoaded, which called this method, sees it when it chooses the
        // starting screen.
        testingInEditor = true;
    }
}
