/*
 * Prepares one character for one simulated hour of the day. Setup first updates the character's
 * relationship problems and advice, then reads the hour's schedule activity and queues timed
 * simulation events such as waking, work, sleep and complaints. It may also build a player event
 * and add the character to the list the caller processes next. Working lists and a static
 * spreadsheet row are cleared or reset before each use, so they carry nothing from one call to the
 * next. The problem checks run before the activity setup, so events for the hour already see
 * problems and advice that are new or expired at that hour.
 */
using UnityEngine;

public class SetupCharacterForSimulationHour
{
	/// <summary>
	/// Cleared at the start of each nowhere-to-do-interest check; it holds the hobby and guilty
	/// pleasure keys that qualify for one complaint.
	/// </summary>
	BetterList<string> workingStringList = new BetterList<string>();
	/// <summary>
	/// Cleared at the start of each TryToMakePlayerEvent call; it gets one event type for each
	/// candidate friend that passes the filters.
	/// </summary>
	BetterList<PlayerEventType> playerEventTypeList = new BetterList<PlayerEventType>();

	/// <summary>
	/// The steps run in a fixed order. Opinions become problems, solved problems are removed,
	/// advice expiry may rebuild schedules, and ignored actions are answered. Only after that is
	/// the hour's activity used to queue events and to add the character to
	/// charactersToProcessList.
	/// </summary>
	public void Setup(GameState gameState, Character character, int hour, BetterList<Character> charactersToProcessList)
	{
		// Builds the scheduled time from the current date and the hour asked for, not from the
		// current clock time. For example, hour 14 gives today at 14:00:00.
		System.DateTime currentScheduleDateTime = gameState.gameTime.CurrentDateTime.Date + System.TimeSpan.FromHours(hour);
		
		CheckNewAndUndiscoveredProblems(gameState, character);
		ClampLoveScoreForProblems(gameState, character);
		CheckSolvedProblems(gameState, character, currentScheduleDateTime);
		CheckAdviceExpiry(gameState, character, currentScheduleDateTime);
		CheckRevealedProblemsForInaction (gameState, character, currentScheduleDateTime);
		
		CheckAndSetupActivity(gameState, character, charactersToProcessList, currentScheduleDateTime);
	}

	void CheckNewAndUndiscoveredProblems(GameState gameState, Character character)
	{
		// Personal opinions and opinions about the partner are checked against the same shared
		// problem list. Qualifying opinions are removed from their own list, which is why that
		// list is passed by ref.
		CheckForNewProblems(gameState, character, ref character.Relationships.personalOpinions.opinionList);
		CheckForNewProblems(gameState, character, ref character.Relationships.PartnerRelationship.opinions.opinionList);
		// Runs after the new-problem check, so an opinion that just became a problem is not sent
		// to Disappeared in the same call.
		CheckForResolvedUndiscoveredProblems(character);
	}

	bool CancelEventsDueToProblems (Character character)
	{
		return false;
	}
	
	void CheckForNewProblems(GameState gameState, Character character, ref BetterList<CharacterOpinion> opinionList)
	{
		// The cutoff depends on occupation success level. Each opinion adds its own threshold, so
		// an opinion is a problem when its value is at or below the sum of the two.
		float problemThreshold = Thresholds.ProblemThresholdForAffluence(character.Occupation.successLevel);
		for(int i = 0; i < character.Relationships.problems.problemList.size; i++)
		{
			CharacterProblem problem = character.Relationships.problems.problemList[i];
			// A problem that went away while still undiscovered becomes Undiscovered again once
			// its opinion falls back to the cutoff. CheckForResolvedUndiscoveredProblems sets
			// Disappeared once the value reaches 0 or more.
			if(problem.problemStatus == ProblemStatus.Disappeared && problem.problemOpinion.value <= problemThreshold + problem.problemOpinion.threshold)
			{
				problem.problemStatus = ProblemStatus.Undiscovered;
			}
		}
		// Walks backwards because qualifying opinions are removed with RemoveAt, and removal must
		// not shift entries that have not been visited yet.
		for(int i = opinionList.size - 1; i >= 0; i--)
		{
			CharacterOpinion opinion = opinionList[i];
			if(opinion.value <= problemThreshold + opinion.threshold)
			{
				CharacterProblem currentProblem = character.Relationships.problems.GetProblemForOpinion(opinion);
				if(currentProblem == null)
				{
					// An opinion about the character itself keeps target level 0. Any other target
					// uses the level of the relationship with that character.
					int targetLevel = 0;
					if(opinion.targetCharacterID != character.GetCharacterID())
					{
						CharacterRelationship relationship = character.Relationships.GetRelationshipWithCharacter(opinion.targetCharacterID);
						targetLevel = relationship.level;
					}
						// AddNewProblem may return null. In that case no worrying message or
						// relapse count happens, but the opinion is still removed below.
						currentProblem = character.Relationships.problems.AddNewProblem(opinion, character.Relationships.loveScore, targetLevel, gameState.gameTime.CurrentDateTime);
						if (currentProblem != null) {
								if (currentProblem.problemStatus == ProblemStatus.Undiscovered) {
										bool worryingOverTotalProblems = CancelEventsDueToProblems (character);
										// The worrying message goes out for the first new
										// undiscovered problem only, because hasReportedWorrying
										// stays true afterwards. A later one is sent only when
										// CancelEventsDueToProblems returns true.
										if (worryingOverTotalProblems || !character.Relationships.problems.hasReportedWorrying) {
												WorryingMessage worrying = new WorryingMessage ();
												worrying.Create (character, worryingOverTotalProblems, gameState.gameTime.CurrentDateTime);
												PrivateMessageThread thread = gameState.privateMessageInbox.GetThreadForCharacter (character.GetCharacterID ());
												gameState.privateMessageInbox.AddMessageToThread (thread, worrying);
												character.Relationships.problems.hasReportedWorrying = true;
										}
								}

								// After a bad habit stops, each new problem counts toward relapse.
								// When the count reaches the threshold, habitControl is set to -1
								// and the tracking is reset.
								if(character.State.stoppedDoingBadHabit)
								{
									character.State.newProblemsSinceResolvingBadHabit ++;
									if (character.State.newProblemsSinceResolvingBadHabit >= Thresholds.NumberOfProblemsBeforeBadHabitRelapse())
									{
										character.Personality.habitControl = -1;
										character.State.newProblemsSinceResolvingBadHabit = 0;
										character.State.stoppedDoingBadHabit = false;
									}
								}
						}
						opinionList.RemoveAt(i);
						// The first-problem tutorial is sent as long as the problemsSolved stat is
						// still 0. This character is set as gameState.client before the message is
						// sent.
						if(gameState.stats.GetIntStatValue(StatStrings.problemsSolved, null) == 0) {
							gameState.client = character;
							gameState.gameSimulation.SendTutorialMessage("#tutFirstProblem1");
						}
				}
						else {
								// A second problem for the same opinion is never created. The case
								// is logged and the opinion is still removed, so it is not
								// reported again every hour.
								Debug.LogError (character.GetDisplayName () + " already has a problem for this opinion (" + opinion.opinionType + "). Please investigate");
					opinionList.RemoveAt(i);
				}
			}
		}
	}

	void CheckForResolvedUndiscoveredProblems(Character character)
	{
		BetterList<CharacterProblem> problemList = character.Relationships.problems.problemList;
		for(int i = 0; i < problemList.size; i++)
		{
			// Only undiscovered problems can quietly disappear. Once the opinion value is back at
			// 0 or above, the player never learns of them.
			if(problemList[i].problemStatus == ProblemStatus.Undiscovered && problemList[i].problemOpinion.value >= 0)
			{
				problemList[i].problemStatus = ProblemStatus.Disappeared;
			}
		}
	}

	void ClampLoveScoreForProblems (GameState gameState, Character character)
	{

	}

	void CheckSolvedProblems(GameState gameState, Character character, System.DateTime dateTime)
	{
		// Walks backwards because RemoveProblem can take the current entry out of problemList.
		for(int i = character.Relationships.problems.problemList.size - 1; i >= 0; i--)
		{
			CharacterProblem problem = character.Relationships.problems.problemList[i];
			// Only discovered problems that no longer count as problems are handled here.
			// Undiscovered and Disappeared entries are skipped and stay in the list.
			if(!problem.isProblem)
			{
				if(problem.problemStatus == ProblemStatus.Undiscovered || problem.problemStatus == ProblemStatus.Disappeared)
					continue;

				// For a non-work problem, the flag is set when the opinion can reoccur as a
				// problem or when the player is judged to have solved it.
				bool markProblemAsUnsolved = problem.problemOpinion.CanReoccurAsProblem() || problem.DidPlayerSolveProblem(character);
				// For a work problem, the result above is replaced. The flag is true only if the
				// latest occupation change happened on or before the problem's start date; a
				// change after the start date or no change at all leaves it false. For example, a
				// problem started on day 10 with the last job change on day 12 sets the flag.
				if(problem.problemOpinion.opinionType == OpinionType.Work)
				{
					markProblemAsUnsolved = true;
					if(character.Occupation.occupationChange.size > 0)
					{
						System.DateTime lastJobChangeDate = character.Occupation.occupationChange[character.Occupation.occupationChange.size - 1].changeDate;
						if(problem.problemStartDate > lastJobChangeDate)
						{
							markProblemAsUnsolved = false;
						}
					}
					else
					{
						markProblemAsUnsolved = false;
					}
				}

				// The problem is removed in every case. The flag decides how RemoveProblem records
				// it and whether ProblemSolved is reported.
				character.Relationships.problems.RemoveProblem(problem, markProblemAsUnsolved);
				if (markProblemAsUnsolved)
				{
					gameState.ProblemSolved(character, problem, dateTime);
				}
			}
		}
	}

	void CheckAdviceExpiry (GameState gameState, Character character, System.DateTime dateTime)
	{
		// When advice has expired, the character's activities from the next hour onward are
		// removed through RetainInvitedActivitiesRemovalFunction. After that, every character's
		// schedule gets a full update, because other schedules can depend on this one.
		bool removedAdvice = AdviceHelper.DoesCharacterHaveExpiredAdvice(character, dateTime);
		if(removedAdvice)
		{
			gameState.gameSimulation.ScheduleUpdater.RemoveActivitiesForCharacter(character, gameState.gameSimulation.ScheduleUpdater.RetainInvitedActivitiesRemovalFunction, dateTime.Hour+1);
			gameState.gameSimulation.ScheduleUpdater.FullUpdateForAllCharacters();
		}
	}

	void CheckRevealedProblemsForInaction (GameState gameState, Character character, System.DateTime dateTime)
	{
		for(int i = character.Relationships.problems.problemList.size - 1; i >= 0; i--)
		{
			CharacterProblem problem = character.Relationships.problems.problemList[i];
			// Only the last action on each problem is looked at. Problems with no action yet are
			// skipped.
			CharacterProblem.ProblemAction action = problem.GetLastActionTaken();
			if(action != null)
			{
				System.TimeSpan timeSinceAction = gameState.gameTime.CurrentDateTime - action.dateActionTaken;
				int targetLevel = 0;
				// For a problem about the character itself the target is the character, and the
				// level stays 0. The target is also needed by the hypnotherapy branch, which reads
				// the target's useBadHabit.
				Character targetCharacter = gameState.GetCharacterByID(problem.problemOpinion.targetCharacterID);
				if(targetCharacter != character)
				{
					CharacterRelationship targetRelationship = character.Relationships.GetRelationshipWithCharacter(targetCharacter.GetCharacterID());
					targetLevel = targetRelationship.level;
				}

				// A DoNothing action gets a response once, after at least 7 days, and only while
				// the problem still stands. hasCharacterResponded is set below, so the same action
				// does not trigger again.
				if(action.actionType == CharacterProblem.ProblemActionType.DoNothing && !action.hasCharacterResponded && timeSinceAction.TotalDays >= 7 && problem.isProblem)
				{
					// Inaction counts when the opinion has fallen below its value at the time of
					// the action; for example, -40 then and -55 now. It also counts when both
					// values sit at the minimum -maxOpinionValue, where the value cannot fall any
					// further.
					if(problem.problemOpinion.value < action.opinionValue || (action.opinionValue == -CharacterOpinion.maxOpinionValue && problem.problemOpinion.value == -CharacterOpinion.maxOpinionValue))
					{
						action.hasCharacterResponded = true;
						problem.ActionTaken(CharacterProblem.ProblemActionType.Inaction, character.Relationships.loveScore, targetLevel, gameState.gameTime.CurrentDateTime);

						ProblemFeedbackMessage problemFeedback = new ProblemFeedbackMessage();
						problemFeedback.Create(character, dateTime, problem, false);

						PrivateMessageThread thread = gameState.privateMessageInbox.GetThreadForCharacter(character.GetCharacterID());
						gameState.privateMessageInbox.AddMessageToThread(thread, problemFeedback);

						// Records the ignored problem, with the character's success level, for the
						// weekly progress summary.
						gameState.weeklyProgress.problemsInaction.Add(new WeeklyProgressCharacter(character.GetCharacterID(), character.Occupation.successLevel));
					}
				}
				else if(action.actionType == CharacterProblem.ProblemActionType.HypnotherapyApplied)
				{
					// Hypnotherapy ends when the problem is gone or when the target character uses
					// a bad habit again. In either case, a feedback message about the target is
					// added to the character's thread.
					if(!problem.isProblem || targetCharacter.Personality.useBadHabit)
					{
						problem.ActionTaken(CharacterProblem.ProblemActionType.HypnotherapyExpired, character.Relationships.loveScore, targetLevel, gameState.gameTime.CurrentDateTime);

						HypnotherapyFeedbackMessage hypnotherapyFeedback = new HypnotherapyFeedbackMessage();
						hypnotherapyFeedback.Create(character, targetCharacter, gameState.gameTime.CurrentDateTime, problem);

						PrivateMessageThread thread = gameState.privateMessageInbox.GetThreadForCharacter(character.GetCharacterID());
						gameState.privateMessageInbox.AddMessageToThread(thread, hypnotherapyFeedback);
					}
				}
			}
		}
	}

	void CheckAndSetupActivity(GameState gameState, Character character, BetterList<Character> charactersToProcessList, System.DateTime dateTime)
	{
		// The activity found for the hour decides the path. Sleep only leads to the pre-sleep
		// check, and every other type runs the checks below.
		ScheduleActivity activity = character.schedule.Today.GetScheduleActivityForHour(dateTime.Hour);
		if(activity.scheduleType != ScheduleActivityType.Sleep)
		{
			// Private message follow-ups are not processed while the character is at work.
			if(activity.scheduleType != ScheduleActivityType.Work)
			{
				CheckPrivateMessageExpiration(gameState, character, dateTime);
			}

			CheckIfCharacterHasWokenUp(gameState, character, dateTime);

			// Player events, the processing list and the work or leisure checks apply only to
			// activities the character owns that are neither planned events nor Other.
			if(activity.scheduleType != ScheduleActivityType.PlannedEvent && activity.scheduleType != ScheduleActivityType.Other && activity.eventOwnerID == character.GetCharacterID())
			{
				PlayerEvent eventToAdd = TryToMakePlayerEvent(gameState, character, activity, dateTime);
				if(eventToAdd != null)
				{
					gameState.gameSimulation.playerEventList.Add(eventToAdd);
				}

				// The character is added whether or not a player event was created.
				charactersToProcessList.Add(character);

				if(activity.scheduleType == ScheduleActivityType.Work)
				{
					MakeWorkEvent(gameState, character, activity, dateTime);
				}
				else
				{
					CheckIfCharacterWillComplainAboutHavingNowhereToDoInterest(gameState, character, dateTime);
					CheckIfCharacterShouldPostNonsense(gameState, character, dateTime);
					CheckIfCharacterWillComplainAboutLackOfInterestsWithFriends(gameState, character, activity, dateTime);
				}
			}

			if(activity.scheduleType == ScheduleActivityType.PlannedEvent)
			{
				// When a planned event has replaced chores in this hour, a chores-cancelled
				// simulation event is queued. The previous activity is read from the cancelled
				// schedule.
				ScheduleActivity oldActivity = character.schedule.Today.GetCancelledScheduleActivityForHour(dateTime.Hour, true);
				if(oldActivity != null && oldActivity.scheduleType == ScheduleActivityType.Chores)
				{
					MakeChoresCancelledByPlayerEvent(activity, oldActivity);
				}
			}
		}
		else if(activity.scheduleType == ScheduleActivityType.Sleep)
		{
			MakePreSleepEvent(gameState, character, activity, dateTime);
		}

		// A visit is counted only when a new activity starts this hour, at a named public town
		// location. Houses, kittyTowers, out-of-town places and utilities are excluded. The stat
		// key is the location name followed by "_visit".
		if(gameState.isTrackingLocationVisits && character.schedule.Today.IsStartingNewActivityAtHour(dateTime.Hour) && !string.IsNullOrEmpty(activity.location) && 
			!LocationHelper.IsLocationAHouse(activity.location) && !ToolBox.StringCompare(activity.location, LocationHelper.kittyTowers) &&
			!LocationHelper.IsOutOfTownLocation(activity.location) && !LocationHelper.IsLocationAUtility(activity.location))
		{
			StatHelper.UpdateTownStat(gameState, activity.location+"_visit");
		}
	}

	void MakeChoresCancelledByPlayerEvent(ScheduleActivity newActivity, ScheduleActivity oldActivity)
	{
		// The chores owner is looked up from the static GameWorld state, not from a passed-in game
		// state.
		Character character = GameWorld.GameState.GetCharacterByID (oldActivity.eventOwnerID);
		
		// Nothing is queued when the planned event includes the owner's partner.
		if(newActivity.otherCharacterIDs.Contains(character.Relationships.partnerID))
		{
			return;
		}
		
		// Posts the event at the planned event's start hour plus 0 to 5 random minutes. For
		// example, a start of 18 gives between 18:00 and 18:05 of the current date.
		int eventPostTimeInSeconds = newActivity.startTime * (int)GameTime.SECONDS_PER_HOUR;
		float postTimeRandomiser = 5f;
		eventPostTimeInSeconds += (int)(UnityEngine.Random.Range(0f, postTimeRandomiser) * GameTime.SECONDS_PER_MINUTE);
		System.DateTime eventDateTime = GameWorld.GameTime.CurrentDateTime.Date + System.TimeSpan.FromSeconds(eventPostTimeInSeconds);
		{
			GameSimulationChoresCancelledByPlayerEvent gameSimulationEvent = new GameSimulationChoresCancelledByPlayerEvent(eventDateTime, oldActivity.eventOwnerID, newActivity, oldActivity);
			GameWorld.GameState.gameSimulation.AddSimulationEvent(gameSimulationEvent);
		}
	}

	void CheckPrivateMessageExpiration(GameState gameState, Character character, System.DateTime dateTime)
	{
		PrivateMessageThread thread = gameState.privateMessageInbox.GetThreadForCharacter(character.GetCharacterID());
		// Follows up relationship threshold messages the player has not acted on once the
		// success-level-based number of whole days has passed. The loop stops after the first
		// message that finds no matching planned event.
		for(int i = 0; i < thread.messages.size; i++)
		{
			if(thread.messages[i] is RelationshipThresholdMessage)
			{
				RelationshipThresholdMessage relationshipThresholdMessage = thread.messages[i] as RelationshipThresholdMessage;
				if(relationshipThresholdMessage.actionState == ActionMessageState.NotStarted)
				{
					if((gameState.gameTime.CurrentDateTime - relationshipThresholdMessage.messageSendDateTime).Days >= Thresholds.DaysUntilFollowingUpRelationshipMessage(character.Occupation.successLevel))
					{
						PlannedEvent relationshipPlannedEvent = null;
						for(int j = 0; j < gameState.plannedEvents.Count; j++)
						{
							PlannedEvent plannedEvent = gameState.plannedEvents[j];
							// The && pairs bind before ||. A RelationshipUp event matches a score
							// at or above the mid love score, and a RelationshipDown event matches
							// a lower score. In both cases the event must have the partner as
							// client and this character as the other character.
							if(plannedEvent.eventType == PlannedEventType.RelationshipUp && relationshipThresholdMessage.relationshipScore >= Thresholds.MidLoveScore() ||
								plannedEvent.eventType == PlannedEventType.RelationshipDown && relationshipThresholdMessage.relationshipScore < Thresholds.MidLoveScore())
							{
								if(plannedEvent.clientCharacterID == character.Relationships.PartnerRelationship.characterID && plannedEvent.otherCharacterID == character.GetCharacterID())
								{
									relationshipPlannedEvent = plannedEvent;
									break;
								}
							}
						}

						// A matching planned event means the player has acted, so the message is
						// left as it is.
						if(relationshipPlannedEvent == null)
						{
							// For a score at or above the mid love score, a positive inaction
							// message about the subject is sent, and the threshold message is
							// closed.
							if(relationshipThresholdMessage.relationshipScore >= Thresholds.MidLoveScore())
							{
								Character subjectCharacter = gameState.GetCharacterByID(relationshipThresholdMessage.subjectCharacterID);
								CharacterRelationshipUpdater relationshipUpdater = new CharacterRelationshipUpdater();
								relationshipUpdater.SendRelationshipInactionPM(character, subjectCharacter, true, dateTime);

								relationshipThresholdMessage.actionState = ActionMessageState.Finished;
							}
							else
							{
								CharacterRelationshipUpdater relationshipUpdater = new CharacterRelationshipUpdater();
								Character subjectCharacter = gameState.GetCharacterByID(relationshipThresholdMessage.subjectCharacterID);
								bool inactionMessageAlreadySent = false;
								PrivateMessageThread subjectThread = gameState.privateMessageInbox.GetThreadForCharacter(subjectCharacter.GetCharacterID());
								// For a low score, the subject's thread is searched for an open
								// inaction message about this character. If one is found, only
								// that message is closed, and this threshold message keeps its
								// state. If none is found, a negative inaction message is sent and
								// this one is closed.
								for(int j = 0; j < subjectThread.messages.size; j++)
								{
									if(subjectThread.messages[j] is RelationshipInactionMessage)
									{
										RelationshipInactionMessage relationshipInactionMessage = subjectThread.messages[j] as RelationshipInactionMessage;
										if(relationshipInactionMessage.actionState != ActionMessageState.Finished && relationshipInactionMessage.subjectCharacterID == character.GetCharacterID())
										{
											inactionMessageAlreadySent = true;
											relationshipInactionMessage.actionState = ActionMessageState.Finished;
											break;
										}
									}
								}

								if(!inactionMessageAlreadySent)
								{
									relationshipUpdater.SendRelationshipInactionPM(character, subjectCharacter, false, dateTime);
									relationshipThresholdMessage.actionState = ActionMessageState.Finished;
								}
							}
							break;
						}
					}
				}
			}
		}
	}

	void CheckIfCharacterHasWokenUp(GameState gameState, Character character, System.DateTime dateTime)
	{
		// Runs only at the start of a new activity whose previous hour was sleep.
		if (character.schedule.Today.IsStartingNewActivityAtHour(dateTime.Hour))
		{
			ScheduleActivity previousActivity = character.schedule.Today.GetScheduleActivityForHour(dateTime.Hour - 1);
			if(previousActivity != null && previousActivity.scheduleType == ScheduleActivityType.Sleep)
			{
				// Sleep shorter than 8 hours counts as interrupted when no other sleep follows, or
				// when the next sleep starts more than 3 hours after this one ends. The end time
				// wraps at midnight; for example, a 5-hour sleep from 23 ends at 4, and a nap at 6
				// is 2 hours later, so it does not count.
				if(previousActivity.duration < 8)
				{
					int endTime = previousActivity.startTime + previousActivity.duration;
					if(endTime >= 24)
					{
						endTime -= 24;
					}
					ScheduleActivity nextSleepTime = character.schedule.Today.GetNextActivityByType(ScheduleActivityType.Sleep, endTime);
					bool sleptInterrupted = false;
					if(nextSleepTime != null)
					{
						if(nextSleepTime.startTime - endTime > 3)
						{
							sleptInterrupted = true;
						}
					}
					else
					{
						sleptInterrupted = true;
					}

					if(sleptInterrupted)
					{
						System.DateTime sleepInterruptDateTime = GetRandomDateTimeInNextHour(dateTime, 0.1f, 5f);
						ScheduleActivity lastActionOfSleep = null;
						int sleepDuration = 0;
						// Adds up the durations of separate Sleep activities found across this
						// hour and the 12 before it. Each activity is counted once, even though it
						// spans several hours.
						for(int j = dateTime.Hour; j >= dateTime.Hour - 12; j--)
						{
							ScheduleActivity sleepActivity = character.schedule.Today.GetScheduleActivityForHour(j);
							if(sleepActivity != null && sleepActivity != lastActionOfSleep && sleepActivity.scheduleType == ScheduleActivityType.Sleep)
							{
								sleepDuration += sleepActivity.duration;
								lastActionOfSleep = sleepActivity;
							}
						}
						int newCollaboratorID = -1;
						// The interrupted-sleep event gets collaborator ID -2 when the total sleep
						// found is under 7 hours and -1 otherwise.
						if(sleepDuration < 7)
						{
							newCollaboratorID = -2;
						}
						GameSimulationSleepInterruptedEvent gameSimulationEvent = new GameSimulationSleepInterruptedEvent(sleepInterruptDateTime, character.GetCharacterID(), newCollaboratorID);
						gameState.gameSimulation.AddSimulationEvent(gameSimulationEvent);
					}
				}

				// The wake-up event is queued only when the schedule counts zero Work activities.
				bool noWork = character.schedule.Today.GetNumberOfActivityTypeOnSchedule(character, ScheduleActivityType.Work, true) > 0;
				if(!noWork)
				{
					System.DateTime wakeupDateTime = GetRandomDateTimeInNextHour(dateTime, 0.1f, 5f);
					GameSimulationWakeUpEvent gameSimulationEvent = new GameSimulationWakeUpEvent(wakeupDateTime, character.GetCharacterID());
					gameState.gameSimulation.AddSimulationEvent(gameSimulationEvent);
				}
			}
		}
	}

	void CheckIfCharacterWillComplainAboutHavingNowhereToDoInterest(GameState gameState, Character character, System.DateTime dateTime)
	{
		// The complaint applies only on days with no Interest activity, and at most once per 24
		// game hours.
		ScheduleActivity interestActivity = character.schedule.Today.GetActivityByType(ScheduleActivityType.Interest);
		if(interestActivity == null)
		{
			if((gameState.gameTime.CurrentDateTime - character.State.lastTimeComplainedAboutNowhereToDoInterest).TotalDays >= 1)
			{
				workingStringList.Clear();

				SpreadsheetTable interestsTable = SpreadsheetDatabase.Instance.GetTable("interests");
				// Collects hobbies, and guilty pleasures that have been revealed, whose
				// interests-table Location column names no location present in the game world.
				// Keys without a row in the table are skipped.
				for(int i = 0; i < character.Personality.hobbies.Length; i ++)
				{
					reusableSpreadsheetRow.Reset();

					if(interestsTable.TryGetRowByKey(character.Personality.hobbies[i], ref reusableSpreadsheetRow) && !LocationHelper.DoesAnyLocationInStringExistInGameWorld(reusableSpreadsheetRow.GetValueFromColumn("Location")))
					{
						workingStringList.Add(character.Personality.hobbies[i]);
					}
				}
				for(int i = 0; i < character.Personality.guiltyPleasures.Length; i ++)
				{
					if(character.Personality.guiltyPleasureRevealed[i])
					{
						reusableSpreadsheetRow.Reset();

						if(interestsTable.TryGetRowByKey(character.Personality.guiltyPleasures[i], ref reusableSpreadsheetRow) && !LocationHelper.DoesAnyLocationInStringExistInGameWorld(reusableSpreadsheetRow.GetValueFromColumn("Location")))
						{
							workingStringList.Add(character.Personality.guiltyPleasures[i]);
						}
					}
				}

				if(workingStringList.size > 0)
				{
					System.DateTime postDateTime = GetRandomDateTimeInNextHour(dateTime, 0.1f, 2f);
					string interestKey = workingStringList[UnityEngine.Random.Range(0, workingStringList.size)];
					GameSimulationNoActivityLocationEvent gameSimulationEvent = new GameSimulationNoActivityLocationEvent();
					gameSimulationEvent.characterID = character.GetCharacterID();
					gameSimulationEvent.interestOrGuiltyPleasureKey = interestKey;
					gameSimulationEvent.dateTime = postDateTime;
					gameState.gameSimulation.AddSimulationEvent(gameSimulationEvent);
					
					// The complaint time is updated only when an event is actually queued. If no
					// interest qualifies, the check runs again next hour.
					character.State.lastTimeComplainedAboutNowhereToDoInterest = gameState.gameTime.CurrentDateTime;
				}
			}
		}
	}

	void CheckIfCharacterShouldPostNonsense(GameState gameState, Character character, System.DateTime dateTime)
	{
		// The gap is measured from the top of the scheduled hour, not from the exact clock time,
		// and it has to be more than 24 hours.
		System.TimeSpan timeSinceLastNonsensePost = gameState.gameTime.CurrentDateTime.Date + System.TimeSpan.FromHours(dateTime.Hour) - character.State.timelineTracking.lastNonsensePostTime;
		if(timeSinceLastNonsensePost.TotalHours > 24)
		{
			System.DateTime postDateTime = GetRandomDateTimeInNextHour(dateTime, 0.1f, 55f);
			GameSimulationNonsensePostEvent gameSimulationEvent = new GameSimulationNonsensePostEvent();
			gameSimulationEvent.characterID = character.GetCharacterID();
			gameSimulationEvent.dateTime = postDateTime;
			gameState.gameSimulation.AddSimulationEvent(gameSimulationEvent);
		}
	}

	void CheckIfCharacterWillComplainAboutLackOfInterestsWithFriends(GameState gameState, Character character, ScheduleActivity activity, System.DateTime dateTime)
	{
		int totalCouplesMovedIn = gameState.stats.GetIntStatValue(StatStrings.totalCouplesMovedIn, null);
		// Applies only after at least two couples have moved in, and only outside Interest
		// activities. timeToUpdateOpinionOnInterestsWithFriends acts as the time when the check is
		// next due.
		if(totalCouplesMovedIn >= 2 && activity.scheduleType != ScheduleActivityType.Interest)
		{
			if((dateTime - character.State.timeToUpdateOpinionOnInterestsWithFriends).TotalHours >= 0)
			{
				int friendNumber = character.Relationships.GetNumberOfFriendRelationships(true);
				if(friendNumber > 0)
				{
					bool updateTimeOnNoLackOfInterest = true;

					if(!character.State.adviceTracking.HasAdviceType(AdviceCategory.FriendsActivity))
					{
						int successLevel = character.Occupation.successLevel;
						int interestsDoneWithFriends = character.Relationships.GetNumberOfInterestsDoneWithFriends(character, gameState, successLevel);
						// A complaint is queued when the count of interests done with friends is
						// below the success level; for example, 1 interest at success level 3.
						// Active FriendsActivity advice stops the complaint.
						if(interestsDoneWithFriends < successLevel)
						{
							System.DateTime postDateTime = GetRandomDateTimeInNextHour(dateTime, 0.1f, 55f);
							GameSimulationLackOfInterestsEvent gameSimulationEvent = new GameSimulationLackOfInterestsEvent();
							gameSimulationEvent.characterID = character.GetCharacterID();
							gameSimulationEvent.dateTime = postDateTime;
							gameSimulationEvent.interestsDoneWithFriends = interestsDoneWithFriends;
							gameState.gameSimulation.AddSimulationEvent(gameSimulationEvent);

							updateTimeOnNoLackOfInterest = false;
						}
					}

					// The due time moves forward by one day only when no complaint was queued.
					// After a complaint, the check stays due.
					if(updateTimeOnNoLackOfInterest)
					{
						character.State.timeToUpdateOpinionOnInterestsWithFriends = character.State.timeToUpdateOpinionOnInterestsWithFriends.AddDays(1);
					}
				}
			}
		}
	}

	void MakePreSleepEvent(GameState gameState, Character eventCharacter, ScheduleActivity activity, System.DateTime dateTime)
	{
		// Runs once, at the hour a sleep activity starts.
		if(eventCharacter.schedule.Today.IsStartingNewActivityAtHour(dateTime.Hour) && activity.scheduleType == ScheduleActivityType.Sleep)
		{
			bool lateDone = false;
			bool isYesterday = false;

			// Looks for an earlier sleep today before this hour. If there is none, yesterday's
			// last sleep is used, and its end time is left at 0 for today's comparison.
			ScheduleActivity lastSleepOnCurrentDate = eventCharacter.schedule.Today.GetLastActivityOfType(ScheduleActivityType.Sleep, dateTime.Hour);
			if(lastSleepOnCurrentDate == null && eventCharacter.schedule.Yesterday != null)
			{
				lastSleepOnCurrentDate = eventCharacter.schedule.Yesterday.GetLastActivityOfType(ScheduleActivityType.Sleep, 24);
				isYesterday = true;
			}
			int sleepEndTime = 0;
			if(lastSleepOnCurrentDate != null && !isYesterday)
			{
				int sleepStartTime = eventCharacter.schedule.Today.GetActivityStartTime(lastSleepOnCurrentDate);
				sleepEndTime = sleepStartTime + lastSleepOnCurrentDate.duration;
			}
			ScheduleActivity lastIntimateOrSpcy = eventCharacter.schedule.Today.GetLastIntimateOrSpicyActivity(dateTime.Hour);
			if(lastIntimateOrSpcy != null)
			{
				// An intimate or spicy activity today counts when it starts after the previous
				// sleep ends. When the previous sleep was yesterday, any such activity today
				// counts.
				if(lastIntimateOrSpcy.startTime > sleepEndTime || isYesterday) // Is the intimacy after the last sleep
				{
					lateDone = true;
				}
			}
			else if(isYesterday)
			{
				int sleepEndTimeYesterday = 0;
				if(lastSleepOnCurrentDate != null)
				{
					int sleepStartTimeYesterday = eventCharacter.schedule.Yesterday.GetActivityStartTime(lastSleepOnCurrentDate);
					sleepEndTimeYesterday = sleepStartTimeYesterday + lastSleepOnCurrentDate.duration;
				}
				lastIntimateOrSpcy = eventCharacter.schedule.Yesterday.GetLastIntimateOrSpicyActivity(24);
				if(lastIntimateOrSpcy != null && lastIntimateOrSpcy.startTime > sleepEndTimeYesterday)
				{
					lateDone = true;
				}
			}
			System.DateTime preSleepDeactivationDateTime = GetRandomDateTimeInNextHour(dateTime, 0.1f, 5f);
			if(!lateDone)
			{
				// No intimacy since the last sleep leads to the no-daily-intimacy event, and the
				// meal and go-to-sleep checks are skipped.
				GameSimulationNoDailyIntimacyEvent gameSimulationEvent = new GameSimulationNoDailyIntimacyEvent(preSleepDeactivationDateTime, eventCharacter.GetCharacterID());
				gameState.gameSimulation.AddSimulationEvent(gameSimulationEvent);
			}
			else
			{
				bool ateLate = false;

				int i = dateTime.Hour;
				// Scans this hour and the 15 before it for an Eating activity. The activity
				// parameter is overwritten here and no longer holds the sleep activity.
				for(;i > dateTime.Hour - 16; i--)
				{
					activity = eventCharacter.schedule.Today.GetScheduleActivityForHour(i);
					if(activity != null && activity.scheduleType == ScheduleActivityType.Eating)
					{
						ateLate = true;
					}
				}

				if(!ateLate)
				{
					bool foodCancelledByEvent = false;

					// With no meal found, an Eating activity cancelled by a planned event in the
					// same window leads to a meal-interrupted event at the scheduled time, with
					// collaborator ID -2.
					for(i = dateTime.Hour; i > dateTime.Hour - 16; i--)
					{
						ScheduleActivity cancelledActivity = eventCharacter.schedule.Today.GetCancelledScheduleActivityForHour(i, false);
						if(cancelledActivity != null && cancelledActivity.scheduleType == ScheduleActivityType.Eating)
						{
							activity = eventCharacter.schedule.Today.GetScheduleActivityForHour(i);
							if(activity.scheduleType == ScheduleActivityType.PlannedEvent)
							{
								foodCancelledByEvent = true;
								break;
							}
						}
					}

					if(foodCancelledByEvent)
					{
						GameSimulationMealInterruptedEvent gameSimulationEvent = new GameSimulationMealInterruptedEvent(dateTime, eventCharacter.GetCharacterID(), -2);
						gameState.gameSimulation.AddSimulationEvent(gameSimulationEvent);
					}
				}
				else if((gameState.gameTime.CurrentDateTime - eventCharacter.State.timelineTracking.lastSleepPostTime).Days > 2)
				{
					if(ToolBox.ProbabilityCheck(1,4))
					{
						GameSimulationGoToSleepEvent gameSimulationEvent = new GameSimulationGoToSleepEvent(preSleepDeactivationDateTime, eventCharacter.GetCharacterID());
						gameState.gameSimulation.AddSimulationEvent(gameSimulationEvent);
					}
				}
			}
		}
	}

	void MakeWorkEvent(GameState gameState, Character workCharacter, ScheduleActivity activity, System.DateTime dateTime)
	{
				// A work location with no matching building is rewritten on the activity itself to
				// the out-of-town key. This happens each hour of work, before the start-of-block
				// check.
				Building workLocation = gameState.GetBuilding(activity.location);
				if (workLocation == null) {
						activity.location = LocationHelper.outOfTownLocationKey;
				}

		// The work event is queued once, when the work block starts. Work activities that follow
		// each other are joined into one block.
		if(workCharacter.schedule.Today.IsStartingNewActivityAtHour(dateTime.Hour))
		{
			int workStartTime = workCharacter.schedule.Today.GetActivityStartTime(activity);
			int workDuration = activity.duration;
			ScheduleActivity nextActivity = workCharacter.schedule.Today.GetScheduleActivityForHour(workStartTime + activity.duration);
			// Follows the activities that come right after this one. For example, work from 9 for
			// 4 hours followed by work from 13 for 2 hours gives a workDuration of 6.
			while(nextActivity != null && nextActivity.scheduleType == ScheduleActivityType.Work)
			{
				workDuration += nextActivity.duration;
				nextActivity = workCharacter.schedule.Today.GetScheduleActivityForHour(workStartTime + workDuration);
			}

			int workEventPostTimeInSeconds = workStartTime * (int)GameTime.SECONDS_PER_HOUR;
			float postTimeRandomiser = 5f;
			// The event lands 0.5 to 5 minutes before the joined block ends. For a block from 9
			// lasting 6 hours, that is between 14:55 and 14:59:30.
			workEventPostTimeInSeconds += workDuration * (int)GameTime.SECONDS_PER_HOUR + (int)(UnityEngine.Random.Range(-postTimeRandomiser, -0.5f) * GameTime.SECONDS_PER_MINUTE);
			System.DateTime eventDateTime = gameState.gameTime.CurrentDateTime.Date + System.TimeSpan.FromSeconds(workEventPostTimeInSeconds);
			{
				GameSimulationWorkEvent gameSimulationEvent = new GameSimulationWorkEvent(eventDateTime, workCharacter.GetCharacterID());
				gameState.gameSimulation.AddSimulationEvent(gameSimulationEvent);
			}
		}
	}

	System.DateTime GetRandomDateTimeInNextHour(System.DateTime currentDateTime, float minMinute, float maxMinute)
	{
		// Passes the minute range straight to DateHelper, so all timed events in this class share
		// one source of randomness.
		return DateHelper.GetRandomDateTimeInNextHour(currentDateTime, minMinute, maxMinute);
	}

	/// <summary>
	/// Returns null when no event applies. Otherwise it returns an event for the caller to add to
	/// the hour's player event list. When an event is chosen, last-chat timestamps and counters are
	/// updated right away.
	/// </summary>
	PlayerEvent TryToMakePlayerEvent(GameState gameState, Character character, ScheduleActivity activity, System.DateTime dateTime)
	{
		if(gameState.gameSimulation.IsSimulationBlockedAtHour(dateTime.Hour))
		{
			return null;
		}

		if(!ActivityHelper.ActivityCanBeInterruptedByMinorEvent(activity))
		{
			return null;
		}

		// No minor events happen on the day the character moved in.
		if(dateTime.Date == character.State.moveInDate.Date)
		{
			return null;
		}

		bool allowPartnerChatInSharedActivity = false;
		// A shared activity, or one owned by someone else, skips the friend and NPC chats below.
		// It can still give a partner chat at home.
		if(activity.otherCharacterIDs.size > 0 || activity.eventOwnerID != character.GetCharacterID())
		{
			allowPartnerChatInSharedActivity = true;
			Debug.Log("partner chat during shared activity is allowed");
		}

		// Sequential check, if one can be done don't do the rest
		int eventOtherCharacterID = 0;
		PlayerEventType eventType = PlayerEventType.PartnerChat;

		playerEventTypeList.Clear();

		if(LocationHelper.IsLocationOwnHouse(character, activity.location))
		{
			Character partnerCharacter = gameState.GetCharacterByID(character.Relationships.partnerID);
			ScheduleActivity partnerActivity = partnerCharacter.schedule.Today.GetScheduleActivityForHour(dateTime.Hour);
			// A partner chat needs fewer than 3 partner chats today and more than 1 hour since the
			// last one. The partner must be at the same place in an interruptible activity, alone
			// or in this same activity.
			if(gameState.gameSimulation.partnerChatsToday < 3)
			{
				System.TimeSpan timeSinceLastPartnerChat = dateTime - gameState.gameSimulation.lastPartnerChatTime;
				if(timeSinceLastPartnerChat.TotalHours > 1 && ToolBox.StringCompare(partnerActivity.location, activity.location) && ActivityHelper.ActivityCanBeInterruptedByMinorEvent(partnerActivity))
				{
					if(partnerActivity.otherCharacterIDs.size == 0 || partnerActivity == activity)
					{
						PartnerRelationship relationship = character.Relationships.PartnerRelationship;
						PartnerRelationship partnerRelationship = partnerCharacter.Relationships.PartnerRelationship;
						System.TimeSpan timeSinceLastChat = dateTime - relationship.lastPartnerChatEventDateTime;
						// This character needs at least a day since its own last partner chat. The
						// partner needs more than 12 hours since theirs, on a different calendar
						// date.
						if(timeSinceLastChat.TotalDays >= 1)
						{
							System.TimeSpan timeSinceLastPartnerChatEvent = dateTime - partnerRelationship.lastPartnerChatEventDateTime;
							if(timeSinceLastPartnerChatEvent.TotalHours > 12 && dateTime.Date != partnerRelationship.lastPartnerChatEventDateTime.Date)
							{
								// A relationship level change today, or a RelationshipUp or
								// RelationshipDown planned event today that involves this
								// character, blocks the chat.
								bool partnerHasImportantPendingPlannedEvent = character.Relationships.PartnerRelationship.lastLevelChangeEventDateTime.Date == dateTime.Date;
								if(!partnerHasImportantPendingPlannedEvent)
								{
									for(int i = 0; i < gameState.plannedEvents.Count; i++)
									{
										PlannedEvent plannedEvent = gameState.plannedEvents[i];
										if(plannedEvent.eventType == PlannedEventType.RelationshipUp || plannedEvent.eventType == PlannedEventType.RelationshipDown)
										{
											if(plannedEvent.specificDate.Date == dateTime.Date)
											{
												if(plannedEvent.clientCharacterID == character.GetCharacterID() || plannedEvent.otherCharacterID == character.GetCharacterID())
												{
													partnerHasImportantPendingPlannedEvent = true;
													break;
												}
											}
										}
									}
								}

								if (!partnerHasImportantPendingPlannedEvent)
								{
									eventOtherCharacterID = partnerCharacter.GetCharacterID();
									eventType = PlayerEventType.PartnerChat;
									relationship.lastPartnerChatEventDateTime = dateTime;
									gameState.gameSimulation.partnerChatsToday ++;
									gameState.gameSimulation.lastPartnerChatTime = dateTime;
								}
							}
						}
					}
				}
			}
		}
		else if(!allowPartnerChatInSharedActivity)
		{
			System.TimeSpan timeSinceLastFriendChat = dateTime - gameState.gameSimulation.lastFriendChatTime;

			int playerEventsThisHour = gameState.gameSimulation.playerEventList.size;

			// Friend and NPC chats are tried only when no player event has been created yet this
			// hour.
			if(playerEventsThisHour == 0)
			{
				BetterList<Character> charactersAtLocation = LocationHelper.GetCharactersAtLocation(activity.location, true);

				// Walks backwards so that removing a rejected character does not skip the next
				// one. Each character left gets exactly one entry in playerEventTypeList.
				for(int i = charactersAtLocation.size - 1; i >= 0; i--)
				{
					PlayerEventType characterEventType = PlayerEventType.FriendsChat;
					if(charactersAtLocation[i] == character)
					{
						// Don't want to have player events that include the player character
						charactersAtLocation.RemoveAt(i);
						continue;
					}
					
					CharacterRelationship relationship = character.Relationships.GetRelationshipWithCharacter(charactersAtLocation[i].GetCharacterID());
					// Candidates must be friends with a nonzero level, and the affair partner is
					// excluded.
					if(relationship.relationshipType != CharacterRelationshipType.Friend || relationship.level == 0 || character.Relationships.affairID == charactersAtLocation[i].GetCharacterID())
					{
						// Don't want to trigger chat events with neutral friends
						// don't do this with affair individual, just let them be there for no reason
						charactersAtLocation.RemoveAt(i);
						continue;
					}
					
					if(relationship.level < 0)
					{
						System.TimeSpan timeSinceRelationshipChange = dateTime - relationship.lastTimeLevelUpdated;
						characterEventType = PlayerEventType.FriendsReconciliation;
						// Reconciliation with a negative-level friend needs the level to have
						// changed at least 3 days ago. This character's love score must also be at
						// least the good love score and at least the friend's own love score.
						if(timeSinceRelationshipChange.TotalDays < 3 || character.Relationships.loveScore < Thresholds.GoodLoveScore() || character.Relationships.loveScore < charactersAtLocation[i].Relationships.loveScore)
						{
							charactersAtLocation.RemoveAt(i);
							continue;
						}
					}
					else
					{
						// if the friend being in a bad state with the player
						CharacterRelationship otherRelationship = charactersAtLocation[i].Relationships.GetRelationshipWithCharacter(character.GetCharacterID());
						// Three or more strikes on the friend's side turn the chat into a
						// confrontation. Otherwise a plain chat needs a relationship between this
						// character and the friend's partner, or between the friend and this
						// character's partner.
						if(otherRelationship.strike >= 3)
						{
							characterEventType = PlayerEventType.FriendsConfrontation;
						}
						else
						{
							CharacterRelationship partnerRelationship = character.Relationships.GetRelationshipWithCharacter(charactersAtLocation[i].Relationships.partnerID);
							if(partnerRelationship == null)
							{
								CharacterRelationship otherPartnerRelationship = charactersAtLocation[i].Relationships.GetRelationshipWithCharacter(character.Relationships.partnerID);
								if(otherPartnerRelationship == null)
								{
									charactersAtLocation.RemoveAt(i);
									continue;
								}
							}
						}
					}
					
					// Each pair has at most one minor chat per day. Plain friend chats also need
					// more than 4 hours since the last friend chat anywhere.
					if(dateTime.Date == relationship.lastChatMinorEventDateTime.Date || (characterEventType == PlayerEventType.FriendsChat && timeSinceLastFriendChat.TotalHours <= 4))
					{
						charactersAtLocation.RemoveAt(i);
						continue;
					}
					
					ScheduleActivity partnerActivity = charactersAtLocation[i].schedule.Today.GetScheduleActivityForHour(dateTime.Hour);
					// The friend must be at the same location, in an interruptible activity they
					// own and do alone.
					if(!ToolBox.StringCompare(partnerActivity.location, activity.location) || !ActivityHelper.ActivityCanBeInterruptedByMinorEvent(partnerActivity) || partnerActivity.otherCharacterIDs.size > 0 || partnerActivity.eventOwnerID != charactersAtLocation[i].GetCharacterID())
					{
						charactersAtLocation.RemoveAt(i);
						continue;
					}

					playerEventTypeList.Add(characterEventType);
				}
				
				if(charactersAtLocation.size > 0)
				{
					int randomIndex = -1;
					// A confrontation is chosen before a reconciliation, and a random candidate is
					// chosen only when neither is present.
					randomIndex = playerEventTypeList.IndexOf(PlayerEventType.FriendsConfrontation);
					if(randomIndex == -1)
					{
						randomIndex = playerEventTypeList.IndexOf(PlayerEventType.FriendsReconciliation);
					}
					if(randomIndex == -1)
					{
						randomIndex = Random.Range(0, charactersAtLocation.size);
					}

					// Event types were collected while walking the characters backwards
					int characterIndex = charactersAtLocation.size - 1 - randomIndex;

					eventOtherCharacterID = charactersAtLocation[characterIndex].GetCharacterID();
					CharacterRelationship relationship = character.Relationships.GetRelationshipWithCharacter(eventOtherCharacterID);
					// The chat date is stored on both sides of the friendship, so the same-day
					// check blocks the pair from either side.
					relationship.lastChatMinorEventDateTime = dateTime;

					CharacterRelationship otherRelationship = charactersAtLocation[characterIndex].Relationships.GetRelationshipWithCharacter(character.GetCharacterID());
					otherRelationship.lastChatMinorEventDateTime = dateTime;

					eventType = playerEventTypeList[randomIndex];
					gameState.gameSimulation.lastFriendChatTime = dateTime;
				}
				else if(!LocationHelper.IsLocationAUtility(activity.location) && gameState.stats.GetIntStatValue(StatStrings.totalEngagements, null) > 0)
				{
					System.TimeSpan timeSinceLastNPCChat = dateTime - gameState.gameSimulation.lastNPCLocationChatTime;
					if(timeSinceLastNPCChat.TotalHours >= 18)
					{
						Building building = gameState.GetBuilding(activity.location);
						if((dateTime - building.lastNPCChatEventDateTime).TotalHours >= 24)
						{
							Character npc = gameState.GetPlaceOfInterestCharacter(activity.location);

							eventOtherCharacterID = npc.GetCharacterID();
							eventType = PlayerEventType.NPCLocationChat;
							building.lastNPCChatEventDateTime = dateTime;
							gameState.gameSimulation.lastNPCLocationChatTime = dateTime;

							Debug.Log("npc chat for "+character.GetCharacterID());
						}
					}
				}
			}
		}

		if(eventOtherCharacterID != 0)
		{
			PlayerEvent eventToAdd = new PlayerEvent();
			eventToAdd.clientCharacterID = character.GetCharacterID();
			eventToAdd.otherCharacterID = eventOtherCharacterID;
			eventToAdd.location = activity.location;
			eventToAdd.eventType = eventType;
			
			return eventToAdd;
		}
		
		return null;
	}

	/// <summary>
	/// Shared by all instances and reset before each lookup, so a row read in one lookup does not
	/// carry into the next.
	/// </summary>
	static SpreadsheetTableRow reusableSpreadsheetRow = new SpreadsheetTableRow();
}
