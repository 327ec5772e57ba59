// Runs the game's own code on the shipped data in src/Resources (loaded by SpreadsheetDatabase through the engine stand-in).
using System;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Each test builds its own game through NewGame, so tests share the SpreadsheetDatabase and
    /// GameWorld singletons and rely on Initialise resetting them before every run.
    /// </summary>
    public class RelationshipTests
    {
        private static GameState NewGame()
        {
            // The spreadsheet database is initialised before the world, and GameWorld.GameState is
            // read only after both calls, so the caller gets the state set up by this run.
            SpreadsheetDatabase.Instance.Initialise();
            GameWorld.Instance.Initialise();
            return GameWorld.GameState;
        }

        /// <summary>
        /// Couples made here are not registered with the game. Each test either adds them to
        /// gameState.couples or moves them into a building.
        /// </summary>
        private static CharacterCouple MakeCouple(GameState gameState, int compatibilityLevel)
        {
            // A fresh CreateCharacters is used for each step. The requested compatibility level
            // (from -5 to 5 in these tests) shapes how well the two characters suit each other.
            CharacterCouple couple = new CreateCharacters().MakeCoupleWithCompatibility(gameState, compatibilityLevel);
            new CreateCharacters().SetupCoupleForMoveIn(gameState, couple);
            return couple;
        }

        // A new game has one empty house, beside the office (GameState.SetupStartBuildings).
        private static Building StarterHouse(GameState gameState)
        {
            // This is a linear scan that returns the first House with no couple. It yields null
            // when every house is occupied or none exists.
            for (int i = 0; i < gameState.map.buildings.size; i++)
            {
                Building building = gameState.map.buildings[i];
                if (building.buildingType == BuildingType.House && building.couple == null)
                {
                    return building;
                }
            }

            return null;
        }

        [Fact]
        public void CompatibilityScoresAWellMatchedPairAboveABadlyMatchedOne()
        {
            // A fixed seed, set before NewGame, makes game creation and applicant generation draw
            // the same random values on every run, so the strict comparisons below cannot flip
            // between runs.
            UnityEngine.Random.InitState(5);
            GameState gameState = NewGame();
            CharacterCompatibility compatibility = new CharacterCompatibility();
            CharacterScoring scoring = new CharacterScoring();

            // Applicants are drawn from the kinds of resident the player has unlocked (with none,
            // every character is made the same kind); and the town's first couple is always made to
            // suit each other (CreateCharacters.SetupFirstCouple): unlock two kinds and move a first
            // couple in, as a game does, so that the next couples are ordinary applicants.
            gameState.player.progression.StereotypeUnlocked(StereoType.Edgy);
            gameState.player.progression.StereotypeUnlocked(StereoType.Vintage);
            // The first couple's level is irrelevant because it is forced to suit anyway. It only
            // has to occupy the starter house so that later couples are ordinary applicants.
            CharacterCouple first = MakeCouple(gameState, 0);
            gameState.MoveCoupleIntoBuilding(first, StarterHouse(gameState));

            // Levels 5 and -5 are the two extremes requested, so the scores compared below should
            // be as far apart as these tests can make them.
            CharacterCouple good = MakeCouple(gameState, 5);
            CharacterCouple bad = MakeCouple(gameState, -5);

            CharacterCompatibility.CompatibilityResults goodResults = compatibility.ScoreCharactersByAllCategories(good.character1, good.character2, scoring);
            CharacterCompatibility.CompatibilityResults badResults = compatibility.ScoreCharactersByAllCategories(bad.character1, bad.character2, scoring);

            // Both measures must order the pairs strictly. A tie in either the average percent or
            // the level fails the test.
            Assert.True(compatibility.GetAverageCompatibilityPercent(goodResults) > compatibility.GetAverageCompatibilityPercent(badResults));
            Assert.True(compatibility.GetCompatibilityLevel(goodResults) > compatibility.GetCompatibilityLevel(badResults));
        }

        [Fact]
        public void RelationshipChangesThroughTheUpdaterAfterASharedActivity()
        {
            GameState gameState = NewGame();
            // Both couples get level 2, and a and b come from different couples, so they start as
            // neighbours with no relationship between them.
            CharacterCouple couple1 = MakeCouple(gameState, 2);
            CharacterCouple couple2 = MakeCouple(gameState, 2);
            gameState.couples.Add(couple1);
            gameState.couples.Add(couple2);
            Character a = couple1.character1;
            Character b = couple2.character1;
            DateTime now = gameState.gameTime.CurrentDateTime;

            // Neighbours who met at a shared activity become acquaintances, then friends.
            CharacterRelationshipUpdater updater = new CharacterRelationshipUpdater();
            updater.MakeAcquaintances(gameState, a, b, now, ActivityHelper.characterScoring);
            // After MakeAcquaintances the relationship already has type Friend, with level 0
            // marking an acquaintance.
            CharacterRelationship ab = a.Relationships.GetRelationshipWithCharacter(b.GetCharacterID());
            Assert.Equal(CharacterRelationshipType.Friend, ab.relationshipType);
            Assert.Equal(0, ab.level);

            // An hour later, MakeFriends raises the level to 1 on both sides. It sets the Friends
            // bit in the history flags and stamps lastTimeLevelUpdated with the time passed in,
            // not with the game clock.
            updater.MakeFriends(gameState, a, b, now.AddHours(1), ActivityHelper.characterScoring);
            CharacterRelationship ba = b.Relationships.GetRelationshipWithCharacter(a.GetCharacterID());
            Assert.Equal(1, ab.level);
            Assert.Equal(1, ba.level);
            Assert.True((ab.history & CharacterRelationshipHistory.Friends) != 0);
            Assert.Equal(now.AddHours(1), ab.lastTimeLevelUpdated);
            Assert.Equal(1, a.Relationships.GetNumberOfFriendRelationships(false));

            // The partners' relationship was made by MakePartners and its compatibility worked out.
            CharacterRelationship partners = couple1.character1.Relationships.PartnerRelationship;
            // MakeCouple has already produced a PartnerRelationship subtype with compatibility
            // calculated. The shared-activity calls above do not touch it.
            Assert.True(partners is PartnerRelationship);
            Assert.True(partners.compatibilityCalculated);
        }

        [Fact]
        public void AProblemIsAddedFoundAndResolvedThroughCharacterProblems()
        {
            GameState gameState = NewGame();
            CharacterCouple couple = MakeCouple(gameState, 0);
            gameState.couples.Add(couple);
            Character client = couple.character1;
            Character partner = couple.character2;
            DateTime now = gameState.gameTime.CurrentDateTime;

            // A -10 chores opinion about the partner, keyed "domestic". The returned opinion
            // object is the key the problem lookups below use.
            CharacterOpinion opinion = client.Relationships.PartnerRelationship.opinions.UpdateOpinion(client, "domestic", OpinionType.Chores, -10f, now);
            CharacterProblems problems = client.Relationships.problems;
            CharacterProblem problem = problems.AddNewProblem(opinion, client.Relationships.loveScore, 0, now);

            Assert.NotNull(problem);
            // All three lookups must return the same instance: by opinion, by type and key (with
            // an empty string and false), and by problemId.
            Assert.Same(problem, problems.GetProblemForOpinion(opinion));
            Assert.Same(problem, problems.GetProblemForOpinionType(OpinionType.Chores, "domestic", string.Empty, false));
            Assert.Same(problem, problems.GetProblemByID(problem.problemId));
            Assert.True(problem.isProblem);
            // A new problem counts as unknown. Its history starts with a None action.
            Assert.Equal(1, problems.GetNumberOfUnknownProblems());
            Assert.Equal(CharacterProblem.ProblemActionType.None, problem.GetLastActionTaken().actionType);

            // The status is set directly here. SharedWithPlayer makes the problem count as
            // unadvised until an AdviceFollowed action is recorded.
            problem.problemStatus = ProblemStatus.SharedWithPlayer;
            Assert.Equal(1, problems.GetNumberOfUnadvisedProblems());
            problem.ActionTaken(CharacterProblem.ProblemActionType.AdviceFollowed, client.Relationships.loveScore, 0, now.AddHours(1));
            Assert.True(problem.HasBeenAdvisedOn());
            Assert.Equal(0, problems.GetNumberOfUnadvisedProblems());

            // The opinion recovers, the player's advice solved it, and it moves to the solved list.
            opinion.LogValueChange(12f, now.AddDays(1));
            Assert.False(problem.isProblem);
            Assert.True(problem.DidPlayerSolveProblem(client));
            // Removing with true takes the problem out of the live lookup but keeps a solved
            // record, which is why HasProblemAlreadyBeenSolved still finds the opinion.
            problems.RemoveProblem(problem, true);
            Assert.Null(problems.GetProblemForOpinion(opinion));
            Assert.True(problems.HasProblemAlreadyBeenSolved(opinion));
        }

        [Fact]
        public void EveryProblemSolvedInTheSameHourIsRemovedThatHour()
        {
            GameState gameState = NewGame();
            CharacterCouple couple = MakeCouple(gameState, 0);
            // This couple is housed rather than just added to couples, since the hourly setup
            // below runs on a resident character.
            gameState.MoveCoupleIntoBuilding(couple, StarterHouse(gameState));
            Character client = couple.character1;
            DateTime now = gameState.gameTime.CurrentDateTime;
            CharacterProblems problems = client.Relationships.problems;

            // Two chores opinions with different keys give two separate problems. That makes two
            // entries in problemList, both shared with the player.
            CharacterOpinion domestic = client.Relationships.PartnerRelationship.opinions.UpdateOpinion(client, "domestic", OpinionType.Chores, -10f, now);
            CharacterOpinion cooking = client.Relationships.PartnerRelationship.opinions.UpdateOpinion(client, "cooking", OpinionType.Chores, -10f, now);
            problems.AddNewProblem(domestic, client.Relationships.loveScore, 0, now).problemStatus = ProblemStatus.SharedWithPlayer;
            problems.AddNewProblem(cooking, client.Relationships.loveScore, 0, now).problemStatus = ProblemStatus.SharedWithPlayer;
            Assert.Equal(2, problems.problemList.size);

            // Both opinions recover before the same simulated hour.
            domestic.LogValueChange(12f, now);
            cooking.LogValueChange(12f, now);
            // A single Setup call for the current hour, with an empty BetterList, must clear both
            // problems. This covers removing more than one entry from problemList in one pass.
            new SetupCharacterForSimulationHour().Setup(gameState, client, now.Hour, new BetterList<Character>());

            Assert.Equal(0, problems.problemList.size);
        }

        [Fact]
        public void AdviceGivenIsTrackedInTheCharactersAdviceTracking()
        {
            GameState gameState = NewGame();
            CharacterCouple couple = MakeCouple(gameState, 0);
            gameState.couples.Add(couple);
            Character client = couple.character1;
            Character partner = couple.character2;
            DateTime now = gameState.gameTime.CurrentDateTime;

            CharacterOpinion opinion = client.Relationships.PartnerRelationship.opinions.UpdateOpinion(client, "domestic", OpinionType.Chores, -10f, now);
            CharacterProblem problem = client.Relationships.problems.AddNewProblem(opinion, client.Relationships.loveScore, 0, now);

            // The game's advice for a chores problem, accepted as the office does it.
            Advice advice = ProblemHelper.GetAdviceForProblem(client, client, opinion);
            Assert.True(advice is ChoresAdvice);
            // An opinion of the partner names the partner, who is the one asked to compromise.
            Assert.Equal(partner.GetCharacterID(), opinion.targetCharacterID);
            Assert.Equal(partner.GetCharacterID(), advice.targetCharacterID);
            // The advice is linked to the problem by id and given a three-day window. Expiry and
            // the problem's CompromiseExpired action both depend on these fields.
            advice.problemID = problem.problemId;
            advice.startDate = now;
            advice.endDate = now.AddDays(3);
            CharacterAdviceTracking tracking = client.State.adviceTracking;
            // Any existing advice that duplicates this one is removed before adding, so the list
            // holds a single chores advice.
            tracking.RemoveDuplicateAdvice(advice);
            tracking.currentAdviceList.Add(advice);

            Assert.True(AdviceHelper.DoesCharacterAlreadyHaveAdvice(client, advice));
            Assert.True(tracking.HasAdviceType(AdviceCategory.Chores));
            Assert.Same(advice, tracking.GetAdviceByCategory(AdviceCategory.Chores));
            ChoresAdvice found;
            // Index 0 finds that advice and index 1 does not, which confirms exactly one chores
            // entry.
            Assert.True(tracking.TryGetAdviceForCategory(AdviceCategory.Chores, 0, out found));
            Assert.False(tracking.TryGetAdviceForCategory(AdviceCategory.Chores, 1, out found));

            // Once it runs out, AdviceHelper removes it and the problem records the expiry.
            Assert.False(AdviceHelper.DoesCharacterHaveExpiredAdvice(client, now.AddDays(1)));
            Assert.True(AdviceHelper.DoesCharacterHaveExpiredAdvice(client, now.AddDays(3)));
            Assert.False(tracking.HasAdviceType(AdviceCategory.Chores));
            Assert.Equal(CharacterProblem.ProblemActionType.CompromiseExpired, problem.GetLastActionTaken().actionType);
        }
    }
}
