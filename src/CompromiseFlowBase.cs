/*
 * Builds the set of advice options offered for a character's problem. The problem's real solution
 * is fetched first with actualSolution set, and a conversation-topic solution can add matching
 * activity-category advice. Random options then fill the list up to five before it is shuffled.
 * Subclasses decide which random opinions exist, what advice answers an opinion and which rule
 * activity advice gets. One list instance is cleared and reused by every build, and currentProblem
 * is set before random options are drawn so subclasses can read it.
 */
using UnityEngine;
using System.Linq;
using System;

public abstract class CompromiseFlowBase
{
    public BetterList<Advice> adviceList = new BetterList<Advice>();
    protected CompromiseBubbleController bubbleController;
    protected Character character;
    public CharacterProblem currentProblem;

    protected abstract Advice GetAdviceForProblem(CharacterOpinion opinion, bool actualSolution = false);
    protected abstract CharacterOpinion GetRandomOpinion();

    public BetterList<Advice> CreatePotentialAdviceOptions(Character characterFollowingAdvice, CharacterProblem problem)
    {
        // Clearing here also empties any list returned from an earlier call, since it is the same
        // object.
        adviceList.Clear();
        Advice advice = GetAdviceForProblem(problem.problemOpinion, true);
        this.currentProblem = problem;

        if (advice != null)
        {
            // The real solution and its companions skip the duplicate check that random options go
            // through.
            AddToAdviceList(characterFollowingAdvice, advice);

            if (advice.Category == AdviceCategory.InteractionConversation)
            {
                InteractionTopicAdvice topicAdvice = (InteractionTopicAdvice) advice;

                //People who don't feel like talking about their hobby will stop inviting others to that hobby.
                ActivityCategoryAdvice activityAdvice = GetActivityCategoryAdvice(problem.problemOpinion, character, ActivityAdviceBase.ActivityAdviceRule.StopInviting);
                if (activityAdvice != null)
                {
                    AddToAdviceList(characterFollowingAdvice, activityAdvice);
                }
                
                // The only way you can get a spicy conversation topic is if your partner
                // is spicy and you want more spice. So don't give compromise advice.

                if (topicAdvice.infoCategory != CharacterInfoCategory.PersonalityRomanticSpicy)
                {
                    //People who don't feel like talking about their hobby will stop doing their hobby.
                    activityAdvice= GetActivityCategoryAdvice(problem.problemOpinion, character, ActivityAdviceBase.ActivityAdviceRule.Stop);
                    if (activityAdvice != null)
                    {
                        AddToAdviceList(characterFollowingAdvice, activityAdvice);
                    }
                }
            }
        }

        // The root advice adds at most three entries, so this loop is what brings the list up to
        // five.
        AddRandomOptionsToAdviceList(characterFollowingAdvice);

        //randomise the list of advice
        for (int i = adviceList.size - 1; i > 0; i--)
        {
            // In-place Fisher–Yates shuffle: each step swaps position i with a random position
            // from 0 to i, so with 5 entries i runs 4, 3, 2, 1 and the real solution can end up
            // anywhere.
            int j = UnityEngine.Random.Range(0, i + 1);
            Advice temp = adviceList[i];
            adviceList[i] = adviceList[j];
            adviceList[j] = temp;
        }

        return adviceList;
    }

    void AddRandomOptionsToAdviceList(Character character)
    {
        // We will try at most 100 times, in case we have some impossible or
        // manually removed options.

        int tries = 0;

        do
        {
            // A null opinion or null advice still counts as a try, so a subclass that often
            // returns null can leave the list under five after 100 attempts.
            CharacterOpinion opinion = GetRandomOpinion();
            if (opinion != null)
            {
                Advice advice = GetAdviceForProblem(opinion);

                if (advice != null)
                {
                    if (advice.Category == AdviceCategory.Activity || advice.Category == AdviceCategory.ActivityCategory)
                    {
                        ActivityAdviceBase activityAdvice = advice as ActivityAdviceBase;
                        bool canUseStopRules = true;

                        // You can't really 'stop' talking to your partner
                        if (advice.Category == AdviceCategory.ActivityCategory)
                        {
                            ActivityCategoryAdvice activityCategoryAdvice = advice as ActivityCategoryAdvice;
                            if (activityCategoryAdvice.activityCategory == ActivityCategoryAdvice.ActivityCategory.Romantic ||
                                activityCategoryAdvice.activityCategory == ActivityCategoryAdvice.ActivityCategory.Spicy)
                            {
                                canUseStopRules = false;
                            }
                        }

                        // Romantic and Spicy categories are barred from stop rules, and the
                        // subclass chooses among the remaining rules.
                        activityAdvice.rule = GetRandomRuleForActivityAdvice(activityAdvice, canUseStopRules);
                    }
                    else if (advice.Category == AdviceCategory.Location)
                    {
                        LocationAdvice locationAdvice = advice as LocationAdvice;
                        // The integer Range excludes its upper bound, so this picks rule value 0
                        // or 1 with equal chance.
                        int randomIndex = UnityEngine.Random.Range(0, 2);
                        locationAdvice.rule = (LocationAdvice.LocationAdviceRule)randomIndex;
                    }

                    //Not interested in advice we're already going to give
                    if (!DoesListContainAdvice(adviceList, advice))
                        AddToAdviceList(character, advice);
                }
            }

            tries++;
        }
        while (adviceList.size < 5 && tries < 100);
    }

    protected abstract ActivityAdviceBase.ActivityAdviceRule GetRandomRuleForActivityAdvice(ActivityAdviceBase adviceBase, bool canUseStopRules);

    void AddToAdviceList(Character character, Advice advice)
    {
        adviceList.Add(advice);
    }

    ActivityCategoryAdvice GetActivityCategoryAdvice(CharacterOpinion opinion, Character character, ActivityAdviceBase.ActivityAdviceRule rule)
    {
        ActivityCategoryAdvice activityCategoryAdvice = new ActivityCategoryAdvice();
        // The category comes from the opinion's associated string, and an Unknown category yields
        // null, so no activity advice is added.
        activityCategoryAdvice.activityCategory = AdviceHelper.GetActivityCategoryForKey(opinion.associatedString);

        if (activityCategoryAdvice.activityCategory != ActivityCategoryAdvice.ActivityCategory.Unknown)
        {
            activityCategoryAdvice.rule = rule;
            Advice advice = activityCategoryAdvice as Advice;
            // The cast is needed because InitAdvice takes a ref Advice; it fills in the dates and
            // target on the same object.
            InitAdvice(ref advice, character);
            return activityCategoryAdvice;
        }

        return null;
    }

    protected Advice GetAdviceForJudgementOpinion(CharacterOpinion opinion, Character judgementSubject)
    {
        //Opinions revealed from talking (judgement)
        if (ToolBox.StringCompare(opinion.group, "judgement"))
        {
            // Opinions in the judgement group become conversation-topic advice about the subject's
            // matching info category, and other groups return null.
            CharacterInfoCategory category = OpinionHelper.ConvertToCharacterInfo(opinion, judgementSubject);
            InteractionTopicAdvice interactionAdvice = new InteractionTopicAdvice();
            interactionAdvice.infoCategory = category;
            return interactionAdvice;
        }

        return null;
    }

    protected Advice GetSubjectAdviceForJudgementOpinion(CharacterOpinion opinion, Character judgementSubject)
    {
        //Opinions revealed from talking (judgement)
        if (ToolBox.StringCompare(opinion.group, "judgement"))
        {
            CharacterInfoCategory category = OpinionHelper.ConvertToCharacterInfo(opinion, judgementSubject);
            SubjectAdvice subjectAdvice = new SubjectAdvice();
            subjectAdvice.activityKey = CharacterInfoCategoryHelper.GetAssociatedKeyForCategory(judgementSubject, category);

            // isInterest is true only for the three Interest and the three GuiltyPleasure
            // categories.
            subjectAdvice.isInterest = (category == CharacterInfoCategory.Interest1 || 
                category == CharacterInfoCategory.Interest2 ||
                category == CharacterInfoCategory.Interest3 ||
                category == CharacterInfoCategory.GuiltyPleasure1 ||
                category == CharacterInfoCategory.GuiltyPleasure2 ||
                category == CharacterInfoCategory.GuiltyPleasure3);

            return subjectAdvice;
        }

        return null;
    }

    bool DoesListContainAdvice(BetterList<Advice> list, Advice advice)
    {
        for (int i = 0; i < list.size; i++)
        {
            // Duplicates are judged by Advice.Equals, so two distinct objects can count as the
            // same option.
            if (list[i].Equals(advice))
                return true;
        }

        return false;
    }

    bool IsCharacterFollowingAdvice(Character character, Advice advice)
    {
        // Walks the character's current advice backwards and reports whether any entry equals the
        // given advice.
        for (int i = character.State.adviceTracking.currentAdviceList.size - 1; i >= 0; i--)
        {
            if (character.State.adviceTracking.currentAdviceList[i].Equals(advice))
                return true;
        }
        return false;
    }


    int RandomAdviceSort(Advice left, Advice right)
    {
        // Returns -1 or 1 with equal chance and never returns 0.
        if (UnityEngine.Random.Range(0, 2) == 0)
            return -1;

        return 1;
    }

    protected void InitAdvice(ref Advice advice, Character character)
    {
        if (advice != null)
        {
            // The advice runs from now for the number of days in the rewards table's
            // #baseCompromiseLength row; a value of 7 gives an end date one week later.
            advice.startDate = GameWorld.GameTime.CurrentDateTime;

            SpreadsheetTable expensesTable = SpreadsheetDatabase.Instance.GetTable("rewards");
            int adviceDays = Convert.ToInt32(expensesTable.GetValue("#baseCompromiseLength", "Value"));
            advice.endDate = advice.startDate + TimeSpan.FromDays(adviceDays);
            advice.targetCharacterID = character.GetCharacterID();
        }
    }
}
