/*
 * Runs a job interview scene as a story-driven conversation. Init resolves the job and the
 * interviewing boss from the current planned event, creating test data or a random interview when
 * none exists, and PrototypeNodeHandler then answers custom story nodes by name. Those nodes drive
 * an impression meter, an appearance judgement, a three-round question minigame keyed by
 * occupation traits, a pass/fail check of impression against occupation level, and removal of the
 * client's work problem. The Assign New Job node rewrites the client's occupation and schedule;
 * OnStoryEnded then updates chat topics, achievements and stats before returning to Kittyville.
 * Minigame state lives in fields shared between nodes, so Setup Minigame has to run before the
 * first Start Next Round.
 */
using FullSerializer;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class JobInterviewController : LocationConversationController
{
    /// <summary>
    /// Job being interviewed for, looked up in SetupJobInterview from the id stored in the current
    /// event's data.
    /// </summary>
    private Job job;
    /// <summary>
    /// Interviewer: the job's posting character when it has one, otherwise the recruitment centre's
    /// character.
    /// </summary>
    private Character boss;

	/// <summary>
	/// Taken from a child object when present, otherwise loaded as a dynamic scene object in Init.
	/// </summary>
	public Impression impression;

    /// <summary>
    /// Trait drawn for the current round and its category; the category names the story output
    /// taken and prefixes the keys in previouslySelectedOutputs.
    /// </summary>
    private string occupationTrait = string.Empty;
    private string occupationTraitCategory = string.Empty;
    /// <summary>
    /// Rounds started and correct answers, both reset to zero by the Setup Minigame node.
    /// </summary>
    private int round;
    private int score;
    /// <summary>
    /// Holds "category_outputName" keys, so each question output is picked at most once per
    /// category until Setup Minigame clears the list.
    /// </summary>
    private BetterList<string> previouslySelectedOutputs = new BetterList<string>();

    /// <summary>
    /// Client's success level captured just before AssignNewJob replaces the occupation, so
    /// OnStoryEnded can tell whether the new job is a promotion.
    /// </summary>
    private int clientAffluenceBeforeNewJob = 1;

    /// <summary>
    /// Pool of traits drawn without replacement; GetOccupationTrait refills it from the
    /// occupation's trait list when it runs empty.
    /// </summary>
    private BetterList<string> potentailTraits = new BetterList<string>();

    public override void Init()
    {
		// Without a client the scene has nothing to interview, so test data supplies a couple,
		// buildings, schedules and a current event.
		if(GameWorld.GameState.client == null)
		{
			CreateTestData();
		}
        // Fills job and boss before base.Init; SetupScriptingVariables and ProcessDialogString
        // both read job.occupationKey.
        SetupJobInterview();
        base.Init();

		impression = GetComponentInChildren<Impression>();

		if(impression == null)
		{
			impression = LoadDynamicSceneObject<Impression>("Impression");
		}

		// The impression meter stays hidden until a Show Impression node populates it.
		SceneToolbox.SetActive(impression.gameObject, false);
		conversationHandler.conversationTools.ProcessDialogString = ProcessDialogString;
	}

	private string ProcessDialogString(string text)
	{
		// "@occupationArticle" has to be replaced before "@occupation", because the shorter token
		// is a prefix of the longer one; the other order would leave a stray "Article" behind the
		// inserted occupation.
		text = text.Replace("@occupationArticle", InterestOccupationHelper.GetOccupationString(job.occupationKey, true));
		text = text.Replace("@occupation", InterestOccupationHelper.GetOccupationString(job.occupationKey, false));

		return text;
	}

	public override void Populate()
	{
		// Populating only hides the impression meter again.
		SceneToolbox.SetActive(impression.gameObject, false);
	}

	protected override void SetupScriptingVariables(StoryContext storyContext,Character client,Character boss)
	{
		base.SetupScriptingVariables(storyContext,client, boss);

        // Exposes both characters, the client's love level as an int, and the occupation with and
        // without article as story variables.
        StoryVariableHelper.SetCharacterVariableValue(storyContext, "client", client);
		StoryVariableHelper.SetCharacterVariableValue(storyContext, "boss", boss);

		CharacterLoveLevel clientLoveLevel = client.Relationships.GetLoveScoreLevel();
		Debug.Log((int)clientLoveLevel);
		storyContext.SetVariable("clientLoveScore",(int)clientLoveLevel);
		storyContext.SetVariable("occupationArticle", InterestOccupationHelper.GetOccupationString(job.occupationKey,true));
		storyContext.SetVariable("occupationNoArticle", InterestOccupationHelper.GetOccupationString(job.occupationKey,false));
	}

    /// <summary>
    /// Stores the context and node so asynchronous callbacks such as OnRemoveProblemPip can
    /// continue the story later. Nodes whose names match none of the cases are handed to
    /// chooseStoryOutput under the "Prototype" group.
    /// </summary>
    protected override void PrototypeNodeHandler(StoryContext context, fsData nodeData, fsData inputData)
    {
        currentStoryContext = context;
        currentNodeData = nodeData;

        string nodeName = nodeData.AsDictionary["data"].GetDictionaryString("node name");

        if (ToolBox.StringCompare(nodeName, "Assign New Job"))
        {
            AssignNewJob();
            context.GoToDefaultOutput(nodeData);
        }
		else if(ToolBox.StringCompare(nodeName,"Show Impression"))
		{
			// The story waits here and only advances when the impression finishes populating and
			// calls back.
			impression.Populate(0,() => { context.GoToDefaultOutput(nodeData); });
		}
		else if(ToolBox.StringCompare(nodeName,"Hide Impression"))
		{
			impression.Hide(() => { context.GoToDefaultOutput(nodeData); });
		}
		else if(ToolBox.StringCompare(nodeName,"Increase Impression"))
		{
			// Raises the meter by one step and continues at once; Decrease Impression lowers it
			// the same way.
			impression.UpdateImpressionValue(impression.impressionValue + 1);
			context.GoToDefaultOutput(nodeData);
		}
		else if(ToolBox.StringCompare(nodeName,"Decrease Impression"))
		{
			impression.UpdateImpressionValue(impression.impressionValue-1);
			context.GoToDefaultOutput(nodeData);
		}
		else if(ToolBox.StringCompare(nodeName,"Judge Appearance"))
        {
            // Result is written as an int output variable named "score" on this node for later
            // nodes to read.
            int judgementScore = JudgeAppearance(boss, clientVisuals.character);
            Debug.Log("Appearance Score: " + judgementScore);
            StoryVariableHelper.MakeNodeOutputVariable(nodeData, "score", StoryVariableHelper.intString, new fsData(judgementScore));
            context.GoToDefaultOutput(nodeData);
        }
        else if (ToolBox.StringCompare(nodeName, "Setup Minigame"))
        {
            // Boss personality flags come from substring tests on the occupation's trait string;
            // for example "active,introvert" sets pActive and pIntro true and the other three
            // false.
            string trait = InterestOccupationHelper.GetOccupationTrait(job.occupationKey);
            boss.Personality.pActive = trait.Contains("active");
            boss.Personality.pControl = trait.Contains("methodical");
            boss.Personality.pIntro = trait.Contains("introvert");
			boss.Personality.pOld = trait.Contains("traditional");
			boss.Personality.pRom = trait.Contains("romantic");

            // Starts a fresh minigame; potentailTraits is not cleared here and keeps any traits
            // left from earlier draws.
            round = 0;
            score = 0;
            previouslySelectedOutputs.Clear();

            context.GoToDefaultOutput(nodeData);
        }
        else if (ToolBox.StringCompare(nodeName, "Start Next Round"))
        {
            // Each round draws a new trait and routes to the story output named after its
            // category.
            occupationTrait = GetOccupationTrait(job.occupationKey);
            occupationTraitCategory= GetTraitCategory(occupationTrait);
            
            round++;

            // Rounds 1 to 3 go to a category output; the fourth call sees round 4 and takes "end",
            // so exactly three questions are asked.
            if (round <= 3)
            {
                context.GoToNamedOutput(nodeData, occupationTraitCategory);
            }
            else
            {
                context.GoToNamedOutput(nodeData, "end");
            }
        }
        else if (ToolBox.StringCompare(nodeName, "Choose New Output"))
        {
            // Gathers this node's flow outputs whose names haven't been used yet for the current
            // category.
            List<fsData> outputs = nodeData.AsDictionary["outputs"].AsList;
            BetterList<string> availableOutputs = new BetterList<string>();
         
            for (int i = 0; i < outputs.Count; i++)
            {
                fsData output = outputs[i];

                if (output.AsDictionary["type"].AsString == "flow")
                {
                    string key = output.AsDictionary["name"].AsString;

                    if (!previouslySelectedOutputs.Contains(occupationTraitCategory + "_" + key))
                    {
                        availableOutputs.Add(key);
                    }

                }
            }

            string selected = string.Empty;

            if (availableOutputs.size > 0)
            {
                // Random.Range with ints excludes the upper bound, so any index from 0 to size - 1
                // can be picked.
                selected = availableOutputs[UnityEngine.Random.Range(0, availableOutputs.size)];
                previouslySelectedOutputs.Add(occupationTraitCategory + "_" + selected);
            }
            else
            {
                // When every output in this category has been used, the story falls back to the
                // output named "0".
                selected = "0";
            }

            context.GoToNamedOutput(nodeData, selected);
        }
        else if(ToolBox.StringCompare(nodeName,"Question Answered"))
        {
            // The input must carry a boolean "correct" field.
            bool answeredCorrectly = inputData.AsDictionary["correct"].AsBool;
            Debug.Log("Correct: " + answeredCorrectly);
            if (answeredCorrectly)
            {
                score++;
            }
            
            // The running total is published to the story as "score" after every answer, right or
            // wrong.
            context.SetVariable("score", score);
            context.GoToDefaultOutput(nodeData);
        }
        else if (ToolBox.StringCompare(nodeName, "Get Interview Result"))
        {
            // Required impression by occupation level: 1 needs 0, 2 needs 1, 3 or 4 needs 2, and
            // any other level keeps the target at 0. For example a level 3 job with an impression
            // of 1 takes "fail".
            int occupationLevel = InterestOccupationHelper.GetOccupationLevel(job.occupationKey);
            int impressionTarget = 0;
            switch(occupationLevel)
			{
				case 1:
					impressionTarget = 0;
					break;
				case 2:
					impressionTarget = 1;
					break;
				case 3:
				case 4:
					impressionTarget = 2;
					break;
			}
                
            Debug.Log(occupationLevel + " - "+ impressionTarget);
            if (impression.impressionValue >= impressionTarget)
            {
                context.GoToNamedOutput(nodeData, "success");
            }
            else
            {
                context.GoToNamedOutput(nodeData, "fail");
            }
        }
        else if (ToolBox.StringCompare(nodeName, "Problem Removal"))
        {
            // Only a work-type problem is removed; with none the story continues immediately.
            CharacterProblem problem = GameWorld.GameState.client.Relationships.problems.GetProblemForOpinionType(OpinionType.Work,false);
            
            if (problem != null)
            {
                SceneLoveScoreController controller = sceneRoot.commonUI.loveScoreController;
                SceneCharacterLoveScoreItems items = controller.GetItemsForCharacterIdentifier("client");
                // Callback is attached before the animation starts; OnRemoveProblemPip finishes
                // the removal and advances the story.
                items.loveMeter.onAnimateProblemPipComplete = OnRemoveProblemPip;
                items.loveMeter.AnimateProblemPipRemoval(problem);
            }
            else
            {
                context.GoToDefaultOutput(nodeData);
            }
        }
        else
        {
            conversationHandler.chooseStoryOutput.Setup("Prototype", nodeName, context, nodeData);
        }
    }

    /// <summary>
    /// Runs once the problem pip animation ends: detaches itself so it fires once, resets the
    /// client's work opinion, removes the work problem and records it as solved, then resumes the
    /// story with the context saved by PrototypeNodeHandler.
    /// </summary>
    private void OnRemoveProblemPip(UIMoodRelationshipBar loveMeter)
    {
        loveMeter.onAnimateProblemPipComplete = null;
        Character character = GameWorld.GameState.client;

        CharacterOpinion opinion = character.Relationships.personalOpinions.Find("work", OpinionType.Work, string.Empty);

        if (opinion != null)
        {
            opinion.Reset();
        }

        CharacterProblem problem = character.Relationships.problems.GetProblemForOpinionType(OpinionType.Work,"work", string.Empty, false);
       
        if (problem != null)
        {
            problem.problemOpinion.Reset();
            character.Relationships.problems.RemoveProblem(problem, true);
            GameWorld.GameState.ProblemSolved(character, problem, GameWorld.GameTime.CurrentDateTime);
        }

        currentStoryContext.GoToDefaultOutput(currentNodeData);
    }

    /// <summary>
    /// Draws a trait without replacement: with "active,introvert,romantic" three calls return each
    /// trait once in random order, and the fourth call refills the pool. A trait string without
    /// commas gives a one-item pool, so every round gets the same trait.
    /// </summary>
    private string GetOccupationTrait(string occupationKey)
    {
        string trait = InterestOccupationHelper.GetOccupationTrait(occupationKey);
        string[] split = trait.Split(',');

        if (potentailTraits.size == 0)
        {
            potentailTraits.AddRange(split);
        }

        int index = UnityEngine.Random.Range(0, potentailTraits.size);
        string selected = potentailTraits[index];
        potentailTraits.RemoveAt(index);

        return selected;
    }

    /// <summary>
    /// Maps each pair of opposite traits to one category name, which must match a story output on
    /// Start Next Round; an unrecognised trait falls back to "activity".
    /// </summary>
    private string GetTraitCategory(string trait)
    {
        Debug.Log("trait: " + trait);

        if(ToolBox.StringCompare(trait,"active")
            || ToolBox.StringCompare(trait,"relaxed")) { return "activity"; }

        if (ToolBox.StringCompare(trait, "introvert")
            || ToolBox.StringCompare(trait, "extrovert")) { return "social"; }

        if (ToolBox.StringCompare(trait, "methodical")
            || ToolBox.StringCompare(trait, "carefree")) { return "organisation"; }

        if (ToolBox.StringCompare(trait, "romantic")
            || ToolBox.StringCompare(trait, "spicy")) { return "spiciness"; }

        if (ToolBox.StringCompare(trait, "traditional")
            || ToolBox.StringCompare(trait, "modern")) { return "tradition"; }

        return "activity";
    }

    /// <summary>
    /// Judges the client only against the stereotypes the occupation weights highest. Scores are
    /// indexed by StereoType value, sorted descending, and all but those tied for the top are
    /// dropped; each survivor is scored and the best result wins. For example scores [3, 5, 5, 1]
    /// keep stereotypes 1 and 2.
    /// </summary>
    private int JudgeAppearance(Character boss, Character client)
    {
        BetterList<int> occupationScores = InterestOccupationHelper.GetOccupationStereotypeScores(job.occupationKey);
        BetterList<KeyValuePair<StereoType, int>> prioritisedList = new BetterList<KeyValuePair<StereoType, int>>();

        for (int i = 0; i < occupationScores.size; i++)
        {
            KeyValuePair<StereoType, int> kv = new KeyValuePair<StereoType, int>((StereoType)i, occupationScores[i]);
            prioritisedList.Add(kv);
        }

        // Comparator returns 1 when left is smaller, so higher scores sort first and element 0
        // holds the maximum.
        prioritisedList.Sort(delegate (KeyValuePair<StereoType, int> left, KeyValuePair<StereoType, int> right)
        {
            if (left.Value < right.Value)
            {
                return 1;
            }

            if (left.Value == right.Value)
            {
                return 0;
            }

            return -1;
        });

        // Walks backwards so RemoveAt doesn't shift entries that haven't been checked yet.
        for (int i = prioritisedList.size - 1; i >= 0; i--)
        {
            if (prioritisedList[i].Value < prioritisedList[0].Value)
            {
                prioritisedList.RemoveAt(i);
            }
        }

        // Starting value, returned unchanged if the occupation has no stereotype scores.
        int maxScore = -2;

        for (int i = 0; i < prioritisedList.size; i++)
        {
            int score = PerformStereotypeAppearanceJudgement(boss, client, prioritisedList[i].Key);
            maxScore = Mathf.Max(maxScore, score);
        }

        return maxScore;
    }

    /// <summary>
    /// Temporarily gives the boss the stereotype's outer type so the scoring calls judge the client
    /// from that viewpoint, then restores it; the result is the sum of the clothes, face and
    /// hairstyle scores.
    /// </summary>
    private int PerformStereotypeAppearanceJudgement(Character boss,Character client,StereoType stereoType)
    {
        int previousType = boss.outerTypeNumber;
        boss.outerTypeNumber = (int)stereoType;

        CharacterScoring scoring = ActivityHelper.characterScoring;
        int score = 0;
        score += scoring.ScoreClothes(boss, client);
        score += scoring.ScoreFace(boss, client);
        score += scoring.ScoreHairstyle(boss, client);

        boss.outerTypeNumber = previousType;

        return score;
    }

	private void AssignNewJob()
	{
		Character player = GameWorld.GameState.client;
        // Read before SetupNew, which replaces the occupation and with it the success level.
        clientAffluenceBeforeNewJob = player.Occupation.successLevel;

        player.Occupation.SetupNew(job.occupationKey,true,OccupationShiftType.None);
        player.Occupation.SetShift(job.shift);
        player.Occupation.SetLocation(job.locationTownKey);

		player.Occupation.LogNewOccupation(GameWorld.GameTime.CurrentDateTime);
		
		// The client's partner is flagged to rebuild discussion topics after the job change.
		Character partner = GameWorld.GameState.GetCharacterByID(player.Relationships.partnerID);

		partner.Relationships.PartnerRelationship.rebuildDiscussionTopics = true;

		ScheduleUpdater scheduleUpdater = GameWorld.GameState.gameSimulation.ScheduleUpdater;

        // Clears the client's schedule for the new job: work, other and NULL activities and
        // player-planned activities other than planned events are always removed, and everything
        // else follows the general removal rule. The general rule is evaluated first for every
        // activity, even when the later checks override its answer.
        scheduleUpdater.RemoveActivitiesForCharacter(player, delegate (ScheduleActivity activityBeingRemoved, Character scheduleOwningCharacter, ScheduleDay dayOfActivity)
        {
            bool prev = scheduleUpdater.GeneralActivityRemovalFunction(activityBeingRemoved, scheduleOwningCharacter, dayOfActivity);

            if (activityBeingRemoved.scheduleType == ScheduleActivityType.Work ||
                activityBeingRemoved.scheduleType == ScheduleActivityType.Other ||
                activityBeingRemoved.scheduleType == ScheduleActivityType.NULL)
            {
                return true;
            }

            if (activityBeingRemoved.isPlannedByPlayer && activityBeingRemoved.scheduleType != ScheduleActivityType.PlannedEvent)
            {
                return true;
            }

            return prev;
        });

        // Drops any pending work advice.
        if (player.State.adviceTracking.HasAdviceType(AdviceCategory.Work))
        {
            Advice advice = player.State.adviceTracking.GetAdviceByCategory(AdviceCategory.Work);
            player.State.adviceTracking.currentAdviceList.Remove(advice);
        }

        // Marks the job as taken; OnStoryEnded checks this flag.
        job.taken = true;

        // Kill other interviews
        for (int i = 0; i < GameWorld.GameState.couples.size; i++)
        {
            // Checks both members of every couple, so any character's interview for this job is
            // cancelled.
            CharacterCouple couple = GameWorld.GameState.couples[i];
            RemoveJobInterviewsForJob(couple.character1, job.id);
            RemoveJobInterviewsForJob(couple.character2, job.id);
        }

		// Rebuilds the client's schedule around the new occupation and shift, then refreshes every
		// character.
		scheduleUpdater.SetupScheduleForCharacter(player);
		scheduleUpdater.SetupInvitedPlannedActivitiesForCharacter(player);
		scheduleUpdater.FullUpdateForAllCharacters();
	}

    /// <summary>
    /// Removes, from the current hour on, each planned-event activity whose job interview event
    /// refers to job id, and deletes that event from the global planned event list.
    /// </summary>
    private void RemoveJobInterviewsForJob(Character character,int id)
    {
        character.schedule.RemoveActivitiesThatMatchCondition(character, GameWorld.GameTime.CurrentHour,
               delegate (ScheduleActivity activity, Character owningCharacter, ScheduleDay day)
               {
                   if (activity.scheduleType == ScheduleActivityType.PlannedEvent)
                   {
                       // The planned event is found by the character's id and the activity's start
                       // time.
                       PlannedEvent plannedEvent = GameWorld.GameState.GetPlannedEventForCharacter(character.GetCharacterID(), activity.startTime);

                       if (plannedEvent != null && plannedEvent.eventType == PlannedEventType.JobInterview)
                       {
                           // Job interview events store the job id in data.
                           int jobID = (int)plannedEvent.data;

                           if (jobID == id)
                           {
                               GameWorld.GameState.plannedEvents.Remove(plannedEvent);
                               return true;
                           }
                       }
                   }

                   return false;
               });
    }

	/// <summary>
	/// Closes the scene: checks the client's relationship thresholds and clears otherCharacter. If
	/// the job was taken it also resets the occupation chat topic, updates achievements and stats,
	/// and records promotions. The applicant id is cleared whatever the outcome.
	/// </summary>
	protected override void OnStoryEnded(StoryContext context)
	{
		CheckRelationshipThresholdsForCharacter(GameWorld.GameState.client);

		GameWorld.GameState.otherCharacter = null;

        // Stays true unless the Kitty message is shown; in that case
        // OnKittyChatTopicMessagedFinished performs the return to Kittyville instead.
        bool setupKittyChatTopic = true;

		if(job.taken)
		{
            bool kittyTopicStarted = false;
            BetterList<CharacterRelationship> relationships = GameWorld.GameState.client.Relationships.GetListOfRelationships();
           
            for(int i = 0; i < relationships.Count; i++)
            {
                // A discussed "occupation" topic is removed from both sides of the relationship so
                // it can come up again.
                if(relationships[i].topicsDiscussedInChat.Contains("occupation"))
                {
                    kittyTopicStarted = true;
                    relationships[i].topicsDiscussedInChat.Remove("occupation");

                    Character character = GameWorld.GameState.GetCharacterByID(relationships[i].characterID);

                    if(character != null)
                    {
                        CharacterRelationship relationship = character.Relationships.GetRelationshipWithCharacter(GameWorld.GameState.client.GetCharacterID());
                        relationship.topicsDiscussedInChat.Remove("occupation");
                    }
                }
            }

            if (kittyTopicStarted)
            {
                setupKittyChatTopic = false;
                // ProcessString is set before the message is shown so its text gets client
                // pronouns and first name; the finish callback clears it.
                Top.Instance.Kitty.ProcessString = ProcessKittyChatTopicString;
                Top.Instance.Kitty.ShowMessage("#kittyChatOccupationReadded", GameText.GetString("#kittyChatOccupationReadded"), KittyUIHelper.GetKittyFaceForMessageKey("#kittyChatOccupationReadded"),KittyMessageUI.MakeDefault(),OnKittyChatTopicMessagedFinished);
            }

            // Achievement - Intern to LEO!
            if (!GameWorld.GameState.player.achievements.IsUnlocked("#achievement16")
                && GameWorld.GameState.client.Occupation.successLevel == 4
                && GameWorld.GameState.client.Occupation.startingSuccessLevel == 1)
            {
                GameWorld.GameState.player.achievements.UnlockAchievement("#achievement16");
            }

			StatHelper.UpdateTownStat(GameWorld.GameState, StatStrings.jobsChanged);

            // Promotion
            if(GameWorld.GameState.client.Occupation.successLevel > clientAffluenceBeforeNewJob)
            {
                StatHelper.UpdateWeeklyMissionStat(GameWorld.GameState, StatStrings.jobPromotions, 1);
            }
		}

        // Frees the job for other applicants, taken or not.
        job.currentApplicantId = -1;

        if (setupKittyChatTopic)
        {
            ReturnToKittyville();
        }
	}

    void ReturnToKittyville()
    {
        Top.Instance.innerFlow = -1;
        Top.Instance.ChangeScene("Kittyville", true);
    }

    public void SetupJobInterview()
	{
		// The current event's data holds the job id; without an event a random interview is
		// created on the spot.
		PlannedEvent currentEvent = GameWorld.GameState.currentEvent;

		if(currentEvent == null)
		{
			Debug.LogWarning("Current Event for job interview doesn't exist. Creating random one.");
			currentEvent = CreateRandomJobInterview();
		}

		job = GameWorld.GameState.GetJobByID((int)currentEvent.data);

        if (job.postingCharacterId != -1)
        {
            boss = GameWorld.GameState.GetCharacterByID(job.postingCharacterId);
        }
        else
        {
            CharacterCoupleMaker coupleMaker = new CharacterCoupleMaker();
            CharacterCreateParameters paramsBoss = new CharacterCreateParameters();
            paramsBoss.FullRandom();

            if (string.IsNullOrEmpty(job.locationSpreadsheetKey) == false)
            {
                paramsBoss.validStereotypes.Clear();
                paramsBoss.validStereotypes.Add(LocationHelper.GetHighestScoringStereotypeForLocation(job.locationSpreadsheetKey));
            }

            paramsBoss.successLevel = 3;

            // Without a posting character, the boss is whoever represents the recruitment centre.
            boss = GameWorld.GameState.GetPlaceOfInterestCharacter(LocationHelper.recruitmentCenter);
        }
		
		// Shared as otherCharacter for the scene; OnStoryEnded sets it back to null.
		GameWorld.GameState.otherCharacter = boss;
	}

	/// <summary>
	/// Builds a random interview at the building the client is scheduled to be in this hour. It
	/// picks a random occupation offered there, creates a two-day job with a random shift from the
	/// occupation's comma-separated "Shifts" column, registers it as a potential job, and returns
	/// an interview event at the recruitment centre without adding it to the planned event list.
	/// </summary>
	PlannedEvent CreateRandomJobInterview()
	{
		ScheduleActivity currentActivitiy = GameWorld.GameState.client.schedule.Today.GetScheduleActivityForHour(GameWorld.GameTime.CurrentHour);

		string interviewLocation = currentActivitiy.location;

		Building location = GameWorld.GameState.map.GetBuilding(interviewLocation);

		if(string.IsNullOrEmpty(interviewLocation) || location == null)
		{
			Debug.LogError("Couldn't find building");
			return null;
		}

		System.DateTime currentDate = GameWorld.GameTime.CurrentDateTime;

		BetterList<string> potentialOccupations = InterestOccupationHelper.GetPotentialOccupationsAtLocation(location.spreadsheetKey);

        int index = UnityEngine.Random.Range(0, potentialOccupations.size);

        // With an empty occupation list Random.Range(0, 0) returns 0, this test fails and null is
        // returned after the error.
        if (index < potentialOccupations.size)
        {
            string occupationKey = potentialOccupations[index];

            Job job = new Job();
            job.id = GameWorld.GameState.GenerateID();
            job.locationTownKey = interviewLocation;
            job.locationSpreadsheetKey = location.spreadsheetKey;
            job.createdDate = currentDate;
            job.activeTimeInDays = 2;
            job.occupationKey = occupationKey;

            SpreadsheetTable data = SpreadsheetDatabase.Instance.GetTable("occupations");
            string shifts = data.GetValue(occupationKey, "Shifts");
            string[] shiftsList = shifts.Split(',');
            int shiftIndex = UnityEngine.Random.Range(0, shiftsList.Length);

            job.shift = shiftsList[shiftIndex];

            GameWorld.GameState.AddPotentialJob(job);

            PlannedEvent plannedEvent = new PlannedEvent();
            plannedEvent.locationKey = LocationHelper.recruitmentCenter;
            plannedEvent.eventType = PlannedEventType.JobInterview;
            plannedEvent.specificDate = currentDate;
            plannedEvent.data = job.id;
            plannedEvent.clientCharacterID = GameWorld.GameState.client.GetCharacterID();

            return plannedEvent;
        }

        Debug.LogError("Couldn't find occupation");

		return null;
	}

    /// <summary>
    /// Applies client pronouns and first name to the Kitty message text.
    /// </summary>
    string ProcessKittyChatTopicString(string text)
    {
        text = DialogueHelper.ReplaceStringPronouns(0, GameWorld.GameState.client, text, true);
        text = text.Replace("@clientFirstName", GameWorld.GameState.client.firstName);

        return text;
    }

    /// <summary>
    /// Detaches the string hook before leaving the scene.
    /// </summary>
    void OnKittyChatTopicMessagedFinished()
    {
        Top.Instance.Kitty.ProcessString = null;
        ReturnToKittyville();
    }

    /// <summary>
    /// Builds a playable setup when the scene runs without game state: a random partnered couple in
    /// a house, several places of interest, a hypnotherapy event 36 hours ahead, a planned interest
    /// activity, and a random job interview for the current hour. It also gives the client a work
    /// problem so Problem Removal has something to remove.
    /// </summary>
    protected override void CreateTestData()
    {
		CharacterCreateParameters paramsOne = new CharacterCreateParameters();
		CharacterCreateParameters paramsTwo = new CharacterCreateParameters();

		paramsOne.FullRandom();
		paramsTwo.FullRandom();

        CharacterCoupleMaker coupleMaker = new CharacterCoupleMaker();
        CharacterCouple couple = coupleMaker.GetCouple(paramsOne,paramsTwo);

		GameWorld.GameState.client = couple.character1;

        CharacterRelationshipUpdater updater = new CharacterRelationshipUpdater();

        updater.MakePartners(couple.character1, couple.character2,GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);

        Building house = GameWorld.GameState.AddBuildingToKittyville(3, 5, new Vector2(1, 1), BuildingType.House, "#house001");

        GameWorld.GameState.MoveCoupleIntoBuilding(couple, house);

        GameWorld.GameState.otherCharacter = couple.character2;

		CharacterRelationship clientRelation = couple.character1.Relationships.GetRelationshipWithCharacter(couple.character2.GetCharacterID());
		CharacterRelationship partnerRelation = couple.character2.Relationships.GetRelationshipWithCharacter(couple.character1.GetCharacterID());

        GameWorld.GameState.client.Relationships.SetLoveScore(28);

        GameWorld.GameState.AddBuildingToKittyville(5, 10, new Vector2(1, 1), BuildingType.PlaceOfInterest, "#location005");
        GameWorld.GameState.AddBuildingToKittyville(5, 5, new Vector2(1, 1), BuildingType.PlaceOfInterest, "#location001");
        GameWorld.GameState.AddBuildingToKittyville(2, 10, Vector2.one, BuildingType.PlaceOfInterest, "#location004");
        GameWorld.GameState.AddBuildingToKittyville(2, 10, Vector2.one, BuildingType.PlaceOfInterest, "#location002");
        GameWorld.GameState.AddBuildingToKittyville(2, 10, Vector2.one, BuildingType.PlaceOfInterest, "#location003");
        GameWorld.GameState.AddBuildingToKittyville(2, 10, Vector2.one, BuildingType.PlaceOfInterest, "#location006");
        GameWorld.GameState.AddBuildingToKittyville(2, 10, Vector2.one, BuildingType.PlaceOfInterest, "#location007");

		GameWorld.GameState.gameSimulation.SchedulePlanner.SetupScheduleForCharacter(couple.character1, false, false);
        GameWorld.GameState.gameSimulation.SchedulePlanner.SetupScheduleForCharacter(couple.character2, false, false);
		
		ScheduleUpdater scheduleUpdater = GameWorld.GameState.gameSimulation.ScheduleUpdater;

       // Clears every character's schedule before the test events and activities are added.
       scheduleUpdater.RemoveActivitiesForAllCharacters(delegate (ScheduleActivity removed, Character character, ScheduleDay ofActivity)
        {
            return true;
        });

        PlannedEvent plannedOrder = new PlannedEvent();

        plannedOrder.specificDate = GameWorld.GameTime.CurrentDateTime + TimeSpan.FromHours(36);
        Debug.Log(plannedOrder.specificDate);
        plannedOrder.clientCharacterID = couple.character1.GetCharacterID();
        plannedOrder.eventType = PlannedEventType.Hypnotherapy;
        plannedOrder.locationKey = LocationHelper.kittyTowers;

        GameWorld.GameState.plannedEvents.Add(plannedOrder);
        GameWorld.GameState.gameSimulation.SchedulePlanner.PutPlannedEventOnSchedule(plannedOrder);

        PlannedActivity plannedActivity = new PlannedActivity();

        // Two days ahead, wrapped to the week; for example Friday (5) + 2 = 7, and 7 % 7 = 0 is
        // Sunday.
        plannedActivity.dayOfWeek = (DayOfWeek)(((int)GameWorld.GameTime.CurrentDateTime.DayOfWeek + 2) % 7);
        plannedActivity.hour = 22;
        plannedActivity.clientCharacterID = couple.character1.GetCharacterID();
        plannedActivity.otherCharacterID = couple.character2.GetCharacterID();
        plannedActivity.activityKey = "#activityName02";
        plannedActivity.associatedKey = couple.character1.Personality.hobbies[0];
        plannedActivity.activityType = ScheduleActivityType.Interest;

		couple.character1.State.plannedActivities.Add(plannedActivity);
		couple.character2.State.plannedActivities.Add(plannedActivity);

		scheduleUpdater.SetupScheduleForCharacter(couple.character1);
		scheduleUpdater.SetupScheduleForCharacter(couple.character2);

        scheduleUpdater.FullUpdateForAllCharacters();

		// Advances the simulation each time the game hour changes.
		GameWorld.GameTime.HourChanged += delegate(int hour)
		{
			GameWorld.GameState.gameSimulation.ResolvePreviousHourAndPrepareNext();
		};

		GameWorld.GameState.currentEvent = CreateRandomJobInterview();

		ScheduleActivity activity = GameWorld.GameState.client.schedule.Today.GetScheduleActivityForHour(GameWorld.GameTime.CurrentHour);

		// Moves the client's current activity to the interview event's location.
		activity.location = GameWorld.GameState.currentEvent.locationKey;

		Top.Instance.characterPictureMaker.MakeCharacterUIPortraits();

        couple.character1.Relationships.SetLoveScore(Thresholds.VeryGoodLoveScore());

        // Lowers the work opinion by 10 and attaches a problem to it.
        CharacterOpinion opinion = OpinionHelper.UpdateWorkOpinion(GameWorld.GameState.client, -10, GameWorld.GameTime.CurrentDateTime);
        CharacterProblem problem = GameWorld.GameState.client.Relationships.problems.AddNewProblem(opinion, 0, 1, GameWorld.GameTime.CurrentDateTime);

        GameDebug.SetMiniGameDifficulty();
    }
}
