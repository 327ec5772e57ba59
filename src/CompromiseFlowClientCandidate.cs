/*
 * A compromise flow in which the asking character, a candidate, proposes changes for the
 * compromising character. Setup must run first: it registers this flow with the bubble and sets
 * both characters, and here character is the asker. Random options come from the asker's
 * judgements of information the other character has revealed, or from intimacy, chores and
 * shared-meal topics. All advice produced here is initialised and targeted at the asker.
 */
using UnityEngine;
using System.Linq;

public class CompromiseFlowClientCandidate : CompromiseFlowBase
{
    Character otherCharacter;

    public void Setup(Character askingCharacter, Character compromisingCharacter, CompromiseBubbleController bubbleController)
    {
        this.bubbleController = bubbleController;
        bubbleController.SetFlow(this);

        character = askingCharacter;
        otherCharacter = compromisingCharacter;
    }

    protected override CharacterOpinion GetRandomOpinion()
    {
        CharacterOpinion opinion = null;

        // Weights 3, 1, 2, 2 give judgement 3/8, intimacy 1/8, chores 1/4 and shared meals 1/4.
        WeightedGroup<int> weightedGroup = new WeightedGroup<int>(new int[] { 0, 1, 2, 3 }, new float[] { 3, 1, 2, 2 });
        int weightedIndex = weightedGroup.GetRandomElement();
        switch (weightedIndex)
        {
            // Picks category 0 to 18, since the integer Range excludes 19; if the compromising
            // character has not revealed that category, opinion stays null and the base loop
            // counts a wasted try.
            case 0:
                //Generic opinion
                CharacterInfoCategory judgemenetCategory = (CharacterInfoCategory) Random.Range(0, 19);

                //candidates can't be rude and dislike one of the player's quirks they don't know about
                //only valid subject is information that the player has revealed about themselves
                bool infoRevealed = CharacterInformationRevealHelper.HasInformationBeenRevealed(otherCharacter, judgemenetCategory);

                //candidate will never give advice they don't actually want, check what they're opinion actually is
                if (infoRevealed)
                {
                    var relationship = character.Relationships.GetRelationshipWithCharacter(otherCharacter.GetCharacterID());
                    // The opinion reflects the asker's actual judgement of that revealed
                    // information through their relationship, at the current game time.
                    opinion = OpinionHelper.UpdateJudgementOpinion(character, otherCharacter, relationship, judgemenetCategory, 0, GameWorld.GameTime.CurrentDateTime);
                }
                break;
            // The intimacy, chores and shared-meal opinions are all made about the compromising
            // character.
            case 1:
                //Intimacy
                opinion = OpinionHelper.MakeOpinion(otherCharacter, "domestic", OpinionType.Intimacy, string.Empty);
                break;
            case 2:
                //Chores
                opinion = OpinionHelper.MakeOpinion(otherCharacter, "domestic", OpinionType.Chores, string.Empty);
                break;
            case 3:
                //SharedMeals
                opinion = OpinionHelper.MakeOpinion(otherCharacter, "activities", OpinionType.SharedMeals, string.Empty);
                break;
        }

        return opinion;
    }

    protected override Advice GetAdviceForProblem(CharacterOpinion opinion, bool actualSolution = false)
    {
        Advice advice = null;

        switch (opinion.opinionType)
        {
            case OpinionType.EyeColour:
            case OpinionType.HairColour:
            case OpinionType.Hairstyle:
            case OpinionType.Facial:
            case OpinionType.Clothes:
                {
                    // Appearance opinions have no advice here; they log a warning and return null,
                    // which the base skips.
                    Debug.LogWarning("not implemented: unknown solution for opinion " + opinion.opinionType);
                }
                break;
            case OpinionType.Personality:
            case OpinionType.BadHabit:
            case OpinionType.Occupation:
            case OpinionType.Horoscope:
                //Opinions revealed from talking (judgement)
            {
                // Returns null unless the opinion belongs to the judgement group.
                advice = GetAdviceForJudgementOpinion(opinion, otherCharacter);
            }
                break;

            case OpinionType.Interest:
            case OpinionType.GuiltyPleasure:
                //Opinions revealed from talking (judgement)
            {
                // Interest and guilty-pleasure judgements become subject advice keyed to the
                // compromising character's matching info.
                advice = GetSubjectAdviceForJudgementOpinion(opinion, otherCharacter);
            }
                break;

            case OpinionType.Chores:
                {
                    ChoresAdvice choresAdvice = new ChoresAdvice();
                    advice = choresAdvice;
                }
                break;
            case OpinionType.Intimacy:
                {
                    ActivityCategoryAdvice activityAdvice = new ActivityCategoryAdvice();

                    // An asker with pRom set asks for romantic activities, otherwise spicy ones,
                    // always organised with the target character.
                    if (character.Personality.pRom)
                        activityAdvice.activityCategory = ActivityCategoryAdvice.ActivityCategory.Romantic;
                    else
                        activityAdvice.activityCategory = ActivityCategoryAdvice.ActivityCategory.Spicy;

                    activityAdvice.rule = ActivityAdviceBase.ActivityAdviceRule.OrganiseWithTargetCharacter;
                    advice = activityAdvice;
                }
                break;
            case OpinionType.SharedMeals:
                {
                    FoodAdvice foodAdvice = new FoodAdvice();
                    advice = foodAdvice;
                }
                break;
            default:
                Debug.LogError("not implemented: unknown solution for opinion " + opinion.opinionType);
                break;
        }

        if (advice != null)
        {
            // Every advice produced here gets its dates from InitAdvice and has the asker as its
            // target.
            InitAdvice(ref advice, character);
            advice.targetCharacterID = character.GetCharacterID();
        }

        return advice;
    }

    protected override ActivityAdviceBase.ActivityAdviceRule GetRandomRuleForActivityAdvice(ActivityAdviceBase adviceBase, bool canUseStopRules)
    {
        // Romantic or Spicy category advice always gets OrganiseWithTargetCharacter, whatever
        // canUseStopRules says.
        if (adviceBase is ActivityCategoryAdvice)
        {
            var catAdvice = adviceBase as ActivityCategoryAdvice;
            if (catAdvice.activityCategory == ActivityCategoryAdvice.ActivityCategory.Romantic || catAdvice.activityCategory == ActivityCategoryAdvice.ActivityCategory.Spicy)
                return ActivityAdviceBase.ActivityAdviceRule.OrganiseWithTargetCharacter;
        }

        // Otherwise the rule value is random from 0 to 3, or from 2 to 3 when stop rules are
        // barred, because the integer Range excludes 4.
        int firstPossibleRule = canUseStopRules ? 0 : 2;
        return (ActivityAdviceBase.ActivityAdviceRule) Random.Range(firstPossibleRule, 4);
    }
}
