/*
 * A compromise flow in which only the compromising client changes, and character is that client.
 * Setup must run first to register the flow with the bubble. The real solution for most
 * judgement-style problems is to spend less time with the character the problem is about. Random
 * options suggest places in town, revealed facts about the client, or more intimacy.
 * currentProblem must be set before GetRandomOpinion runs, and the base does this before drawing
 * random options.
 */
using UnityEngine;
using System.Linq;

public class CompromiseFlowClientOnly : CompromiseFlowBase
{
    Character compromisingCharacter;

    public void Setup(Character compromisingCharacter, CompromiseBubbleController bubbleController)
    {
        this.bubbleController = bubbleController;
        bubbleController.SetFlow(this);

        this.character = compromisingCharacter;
    }

    protected override ActivityAdviceBase.ActivityAdviceRule GetRandomRuleForActivityAdvice(ActivityAdviceBase adviceBase, bool canUseStopRules)
    {
        // Half the time Stop is returned if stop rules are allowed; every other case gives DoMore,
        // so barred stop rules always mean DoMore.
        int index = Random.Range(0, 2);
        if (index == 0)
        {
            if (canUseStopRules)
                return ActivityAdviceBase.ActivityAdviceRule.Stop;
        }

        return ActivityAdviceBase.ActivityAdviceRule.DoMore;
    }

    protected override CharacterOpinion GetRandomOpinion()
    {
        CharacterOpinion opinion = null;

        // Weights 1, 2, 1 give location 1/4, revealed fact 1/2 and intimacy 1/4.
        WeightedGroup<int> weightedGroup = new WeightedGroup<int>(new int[] { 0, 1, 2 }, new float[] { 1, 2, 1 });
        int weightedIndex = weightedGroup.GetRandomElement();
        switch (weightedIndex)
        {
            case 0:
                // Activity advice
                string locationKey = LocationHelper.GetRandomActivityLocationInTown();
                // With no activity location in town, this try yields no opinion.
                if (string.IsNullOrEmpty(locationKey))
                    return null;

                opinion = OpinionHelper.MakeOpinion(character, "town", OpinionType.Location, locationKey);
                break;

            case 1:
                //fact advice
                BetterList<CharacterInfoCategory> knownFactList = new BetterList<CharacterInfoCategory>();
                // Scans categories 0 to 19 inclusive and keeps only those the client has revealed.
                for (int i = 0; i <= 19; i++)
                {
                    CharacterInfoCategory category = (CharacterInfoCategory)i;

                    if (CharacterInformationRevealHelper.HasInformationBeenRevealed(character, category))
                        knownFactList.Add(category);
                }

                if (knownFactList.size > 0)
                {
                    CharacterInfoCategory category = knownFactList[Random.Range(0, knownFactList.size)];
                    // The client judges their own revealed fact, so both characters are the client
                    // and no relationship is passed; with nothing revealed, the opinion stays
                    // null.
                    opinion = OpinionHelper.UpdateJudgementOpinion(character, character, null, category, 0, GameWorld.GameTime.CurrentDateTime);
                }

                break;
            // Intimacy is drawn only when the problem is about someone other than the client, and
            // the opinion is made about that other character.
            case 2:
                //Intimacy
                if (currentProblem.problemOpinion.targetCharacterID != character.GetCharacterID())
                    opinion = OpinionHelper.MakeOpinion(GameWorld.GameState.GetCharacterByID(currentProblem.problemOpinion.targetCharacterID), "domestic", OpinionType.Intimacy, string.Empty);

                break;
        }

        return opinion;
    }

    protected override Advice GetAdviceForProblem(CharacterOpinion opinion, bool actualSolution = false)
    {
        Advice advice = null;
        // Advice targets the client unless the real-solution branch below retargets it.
        Character adviceTargetCharacter = character;

        switch (opinion.opinionType)
        {
            case OpinionType.EyeColour:
            case OpinionType.HairColour:
            case OpinionType.Hairstyle:
            case OpinionType.Facial:
            case OpinionType.Clothes:
                // Appearance opinions log an error and produce no advice.
                Debug.LogError("not implemented: unknown solution for opinion " + opinion.opinionType);
                break;
            case OpinionType.Interest:
            case OpinionType.GuiltyPleasure:
            case OpinionType.Personality:
            case OpinionType.GoodHabit:
            case OpinionType.BadHabit:
            case OpinionType.Occupation:
            case OpinionType.Horoscope:
            case OpinionType.SharedMeals:
            {
                // If we're called from the root problem bubble, we want the real solution
                if (actualSolution)
                {
                    // The root problem's real solution tells the client to spend less time with
                    // the opinion's target character, who then becomes the advice target.
                    ActivityCharacterAdvice characterActivityAdvice = new ActivityCharacterAdvice();
                    characterActivityAdvice.rule = ActivityCharacterAdvice.CharacterRule.SpendLessTime;
                    advice = characterActivityAdvice;
                    adviceTargetCharacter = GameWorld.GameState.GetCharacterByID(opinion.targetCharacterID);
                }
                else
                {
                    //Opinions revealed from talking (judgement)
                    advice = GetAdviceForJudgementOpinion(opinion, character);
                }
                break;
            }
            case OpinionType.Intimacy:
            {
                // A client with pRom set is told to do more romantic activities, otherwise more
                // spicy ones.
                ActivityCategoryAdvice activityAdvice = new ActivityCategoryAdvice();
                if (character.Personality.pRom)
                    activityAdvice.activityCategory = ActivityCategoryAdvice.ActivityCategory.Romantic;
                else
                    activityAdvice.activityCategory = ActivityCategoryAdvice.ActivityCategory.Spicy;

                activityAdvice.rule = ActivityAdviceBase.ActivityAdviceRule.DoMore;
                advice = activityAdvice;
                break;
            }
            case OpinionType.Location:
            {
                LocationAdvice locationAdvice = new LocationAdvice();
                // The location key travels in the opinion's associated string, and the base sets
                // the rule for random options.
                locationAdvice.locationKey = opinion.associatedString;
                advice = locationAdvice;
                break;
            }
            case OpinionType.Chores:
                //Opinions revealed from choices
                Debug.LogError("not implemented: unknown solution for opinion " + opinion.opinionType);
                break;
            case OpinionType.House:
            {
                advice = new HouseAdvice();
                break;
            }
            case OpinionType.SoloActivity:
            {
                Debug.LogError("not implemented: should do more things they enjoy");
            }
                break;
            case OpinionType.Work:
            {
                // Work advice is offered only if the map has a recruitment center building;
                // otherwise there is no advice.
                if (GameWorld.GameState.map.GetBuilding(LocationHelper.recruitmentCenter) != null)
                    advice = new WorkAdvice();
            }
                break;
            case OpinionType.InterestsWithFriends:
            {
                advice = new FriendsActivityAdvice();
            }
                break;
            case OpinionType.Sleep:
            {
                advice = new SleepAdvice();
            }
                break;
            case OpinionType.MissedMeals:
            {
                advice = new MissedMealsAdvice();
            }
                break;
            default:
                // Any type not listed logs an error and returns null.
                Debug.LogError("not implemented: unknown solution for opinion " + opinion.opinionType);
                break;
        }

        if (advice != null)
            InitAdvice(ref advice, adviceTargetCharacter);

        return advice;
    }
}
