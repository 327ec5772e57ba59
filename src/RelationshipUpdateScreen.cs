/*
 * Shows the outcome of a relationship attempt between a client and a candidate, applies it to game
 * state, then plays a chain of animations before the player can continue. Populate must run first:
 * it picks a header panel, sets expressions, captures the love scores and XP from before the
 * change, calls the relationship updater and records weekly progress. StartAnimation then runs a
 * chain of LeanTween completions and game-second delays that reads those captured values to move
 * the bars from the old scores to the new ones. ContinueButtonPressed resolves fully levelled or
 * broken-up couples and forces the simulation to refresh.
 */
using System;
using System.Collections;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DarkTonic.MasterAudio;

public class RelationshipUpdateScreen : KittyvilleScreenBase
{
    /// <summary>
    /// Populate maps each result to one of three header panels: LevelUp, NewCouple and Saved use
    /// the success panel; Failed and LevelUpInaction use the failed panel; LevelDown,
    /// LevelDownInaction and DoubleDumped use the goodbye panel.
    /// </summary>
    public enum DisplayStatus
    {
        LevelUp,
        LevelUpInaction,
        LevelDown,
        LevelDownInaction,
        Failed,
        Saved,
        NewCouple,
        DoubleDumped
    }

    public RectTransform successRT;
    public RectTransform failedRT;
    public RectTransform enemyGoodbyeRT;
    public Button continueButton;
    public RectTransform informationRT;
    public TextMeshProUGUI informationText;
    public TextMeshProUGUI enemyOrBreakupText;
    public RectTransform contentBackground;
    public CanvasGroup relationshipBarsCanvasGroup;
    public UIMoodRelationshipBar clientRelationshipBar;
    public UIMoodRelationshipBar candidateRelationshipBar;
    public UIRelationshipBarChangeIndicator topLevelIndicator;
    public UIRelationshipBarChangeIndicator bottomLevelIndicator;
    public UIResultsText resultsText;
    public NameBadgeAnimation nameBadgeAnim;
    public CharacterVisuals clientVisuals;
    public CharacterVisuals candidateVisuals;

    /// <summary>
    /// XP awarded for this result. It is zero unless a partner level-up ran SetLevelUpXPBonus, and
    /// AnimateBackgroundOutComplete uses it to decide whether the name badge XP animation plays.
    /// </summary>
    private int xpToAdd;
    /// <summary>
    /// Player XP total captured before UpdateXP adds the bonus; AnimateXPChange uses it as the
    /// start of the name badge animation.
    /// </summary>
    private int previousXP;

    /// <summary>
    /// Each flag is set when its own bar tween completes. AnimateBarsBounce goes on only once both
    /// are true, then clears them so a later pass starts from false.
    /// </summary>
    private bool clientBarAnimationFinished;
    private bool candidateBarAnimationFinished;

    /// <summary>
    /// Captured in StartAnimation so later steps can move the bars back after the level-change
    /// steps shift them.
    /// </summary>
    private Vector3 originalRelationshipBarsPosition;

    /// <summary>
    /// Love scores from before the updater ran. They are the start values of the first bar tween,
    /// and a second-bar pass overwrites both with the bottom or top threshold.
    /// </summary>
    private int clientPreviousRelationshipScore;
    private int candidatePreviousRelationshipScore;

    // used for displaying correct relationship/mood values in the UI.
    private DisplayStatus resultStatus;
    private Character client;
    private Character candidate;

    /// <summary>
    /// Set in UpdateResults before the updater runs, so it tells whether the pair were partners
    /// going in. StartAnimation uses it to decide whether the bar sequence plays at all.
    /// </summary>
    private bool areCharactersPartners;

    // These GameObjects need to be set for the level up animation
    // otherwise the this can be set to null.
    public TextMeshProUGUI relationshipLevelNumber;
    public TextMeshProUGUI relationshipLevelName;
    public GameObject relationshipLevelDisplay;
    public ParticleSystem levelUpExplosion;
    public GameObject[] charactersFloatingHearts;
    public GameObject cherubs;
    public ParticleSystem levelDownRain;

    /// <summary>
    /// Assigned only when a ticker loop starts. AnimateBarsBounce null-checks it because the first
    /// pass starts the loop only when a score moved in the expected direction.
    /// </summary>
    private PlaySoundResult loveScoreTickerLoopSound;

    /// <summary>
    /// Call before StartAnimation. Order matters: the expressions, bars and level text are set up
    /// before UpdateResults calls the updater, and UpdateWeeklyProgress runs after it, so it reads
    /// the new level.
    /// </summary>
    public void Populate(DisplayStatus status, Character client, Character candidate)
    {
        SceneToolbox.SetActive(gameObject, true);

        this.resultStatus = status;
        this.client = client;
        this.candidate = candidate;

        // Turns off every panel, indicator and the continue button so the screen starts blank; the
        // animation chain turns them back on one step at a time.
        HideAll();
        if (status == DisplayStatus.LevelUp || status == DisplayStatus.NewCouple || status == DisplayStatus.Saved) {
            SceneToolbox.SetActive(successRT.gameObject, true);
        } else if (status == DisplayStatus.Failed || status == DisplayStatus.LevelUpInaction) {
            SceneToolbox.SetActive(failedRT.gameObject, true);
        } else if (status == DisplayStatus.LevelDown || status == DisplayStatus.LevelDownInaction || status == DisplayStatus.DoubleDumped) {
            SceneToolbox.SetActive(enemyGoodbyeRT.gameObject, true);
        }

        // The floating hearts and cherubs are only touched when levelUpExplosion is assigned, so
        // all three must be set together in the inspector.
        if (levelUpExplosion != null) {
            SceneToolbox.SetActive(levelUpExplosion.gameObject, false);
            for (int i = 0; i < charactersFloatingHearts.Length; i++) {
                SceneToolbox.SetActive(charactersFloatingHearts[i].gameObject, false);
            }
            SceneToolbox.SetActive(cherubs, false);
        }

        if (levelDownRain != null) {
            SceneToolbox.SetActive(levelDownRain.gameObject, false);
        }

        // setup character and animators
        clientVisuals.character = client;
        clientVisuals.GenerateCharacter();
        candidateVisuals.character = candidate;
        candidateVisuals.GenerateCharacter();

        // The client looks away from the player only for LevelUp while the partner level is still
        // 0 here. For example, LevelUp at level 0 gives the client "ecstatic" and the candidate
        // "ecstatic player".
        bool lookAtPlayer = !(status == DisplayStatus.LevelUp && client.Relationships.PartnerRelationship.level == 0);
        SetCharacterExpressionBasedOnStatus(clientVisuals, status, lookAtPlayer);
        SetCharacterExpressionBasedOnStatus(candidateVisuals, status, true);

        // setup relationship bars
        clientRelationshipBar.Init(client);
        candidateRelationshipBar.Init(candidate);

        clientRelationshipBar.ShowProblemPips(false);
        candidateRelationshipBar.ShowProblemPips(false);

        // set level display if it exists
        if (relationshipLevelName != null) {
            // Built from level + 1, so level 0 looks up "#relationshipLevel01" and shows "1".
            // AnimateBarsForNextRelationshipLevel rewrites it after the level changes.
            relationshipLevelName.text = GameText.GetString("#relationshipLevel0" + (client.Relationships.PartnerRelationship.level + 1));
            relationshipLevelNumber.text = string.Empty + (client.Relationships.PartnerRelationship.level + 1);
        }

        if (nameBadgeAnim != null) {
            nameBadgeAnim.nameBadge.Populate(GameWorld.GameState.player);
        }

        // Applies the outcome and sets xpToAdd. It must follow the setup above, which reads the
        // old state.
        UpdateResults(status);

        // DoubleDumped records no weekly progress.
        if (status != DisplayStatus.DoubleDumped) {
            UpdateWeeklyProgress(status);
        }
    }

    /// <summary>
    /// Game state and simulation are updated before the screen hides, so the overlay and map
    /// indicators refreshed afterwards already show any break-up or fully levelled couple.
    /// </summary>
    public void ContinueButtonPressed()
    {
        UpdateGameStateAndSimulation();

        Hide();
        // If sceneRoot is some other root type, the cast gives null and the overlay refresh is
        // skipped.
        KittyvilleSceneRoot root = Top.Instance.sceneRoot as KittyvilleSceneRoot;
        if (root != null) {
            root.uiKittyvilleOverlay.Populate();
            root.kittyvilleController.RefreshMapIndicators();
        }
    }

    /// <summary>
    /// Captures the state from before the change (partner flag, both love scores, player XP), then
    /// applies the outcome through a new CharacterRelationshipUpdater and writes the result
    /// sentence. The animation chain tweens from these captured values, so they must be read before
    /// the switch.
    /// </summary>
    private void UpdateResults(DisplayStatus status)
    {
        // Fetched once before the updater runs. The branches below read its level and type after
        // their updater call to build the title.
        CharacterRelationship relationshipClientCandidate = client.Relationships.GetRelationshipWithCharacter(candidate.GetCharacterID());
        string clientName = client.firstName;
        string candidateName = candidate.firstName;

        areCharactersPartners = (client.Relationships.partnerID == candidate.GetCharacterID());

        clientPreviousRelationshipScore = client.Relationships.loveScore;
        candidatePreviousRelationshipScore = candidate.Relationships.loveScore;

        previousXP = GameWorld.GameState.player.xpTotal;
        xpToAdd = 0;

        CharacterRelationshipUpdater relationshipUpdater = new CharacterRelationshipUpdater();

        switch (status) {
        case DisplayStatus.LevelUp:
            if (levelUpExplosion != null) {
                SceneToolbox.SetActive(levelUpExplosion.gameObject, true);
                for (int x = 0; x < charactersFloatingHearts.Length; x++) {
                    SceneToolbox.SetActive(charactersFloatingHearts[x].gameObject, true);
                }
                // Half a game second after the particles and hearts are enabled, the burst plays
                // and the cherubs start 350 units up and slide down to 0 over two seconds.
                CoroutineUtils.AfterGameSecondsCoroutine(0.5f, () => { 
                    levelUpExplosion.Play(true);
                    SceneToolbox.SetActive(cherubs, true);
                    cherubs.transform.localPosition = new Vector3(0, 350.0f, 0.0f);
                    LeanTween.moveLocalY(cherubs, 0.0f, 2.0f); 
                });
            }

            // true marks a successful attempt; the Failed branch passes false to the same method.
            relationshipUpdater.HandlePartnerLevelUpAttempt(client, candidate, true, GameWorld.GameTime.CurrentDateTime);
            if (areCharactersPartners) {
                // Below level 3 the sentence names the title of the current level; level 3 or
                // above shows the perfection message.
                if (relationshipClientCandidate.level < 3) {
                    informationText.text = GameText.Hardcoded(string.Format("{0} and {1} are now {2}!", clientName, candidateName, CharacterRelationshipHelper.GetRelationshipTitleForLevel(relationshipClientCandidate.relationshipType, relationshipClientCandidate.level, true)));
                } else {
                    informationText.text = GameText.Hardcoded(string.Format("{0} and {1} have achieved relationship perfection!", clientName, candidateName));
                }
                // Only partners get the XP bonus and the couple-level achievement check; a
                // non-partner level-up leaves xpToAdd at 0.
                SetLevelUpXPBonus(relationshipClientCandidate.level);
                CheckCouplesLevelledUpAchievement();
            } else {
                informationText.text = GameText.Hardcoded(string.Format("{0} and {1} have become {2}!", clientName, candidateName, CharacterRelationshipHelper.GetRelationshipTitleForLevel(relationshipClientCandidate.relationshipType, relationshipClientCandidate.level, true)));
            }
            break;
        case DisplayStatus.LevelUpInaction:
        case DisplayStatus.Failed:
            if (levelDownRain != null) {
                SceneToolbox.SetActive(levelDownRain.gameObject, true);
            }

            // Both statuses show the rain and the same "remain" message; only the updater call
            // differs.
            if (status == DisplayStatus.Failed) {
                relationshipUpdater.HandlePartnerLevelUpAttempt(client, candidate, false, GameWorld.GameTime.CurrentDateTime);
            } else {
                relationshipUpdater.HandlePartnerLevelUpInaction(client, candidate, GameWorld.GameTime.CurrentDateTime);
            }

            informationText.text = string.Format("{0} and {1} remain {2}", clientName, candidateName, CharacterRelationshipHelper.GetRelationshipTitleForLevel(relationshipClientCandidate.relationshipType, relationshipClientCandidate.level, true));
            break;
        case DisplayStatus.Saved:
            // Saved uses the level-down handler with false, the same method that LevelDown calls
            // with true.
            relationshipUpdater.HandlePartnerLevelDownAttempt(client, candidate, false, GameWorld.GameTime.CurrentDateTime);
            informationText.text = string.Format("{0} and {1}'s relationship has been saved and they remain {2}", clientName, candidateName, CharacterRelationshipHelper.GetRelationshipTitleForLevel(relationshipClientCandidate.relationshipType, relationshipClientCandidate.level, true));
            break;
        case DisplayStatus.LevelDown:
        case DisplayStatus.LevelDownInaction:
            if (levelDownRain != null) {
                SceneToolbox.SetActive(levelDownRain.gameObject, true);
            }

            // Non-partners become enemies. Partners break up through the level-down handlers, and
            // LevelDownInaction uses the inaction variant.
            if (!areCharactersPartners) {
                relationshipUpdater.MakeEnemies(GameWorld.GameState, client, candidate, GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);

                informationText.text = string.Format("{0}'s and {1}'s relationship has turned sour and they have become enemies!", clientName, candidateName);
                enemyOrBreakupText.text = GameText.Hardcoded("New Enemies!");
            } else {

                if (status == DisplayStatus.LevelDown) {
                    relationshipUpdater.HandlePartnerLevelDownAttempt(client, candidate, true, GameWorld.GameTime.CurrentDateTime);
                } else {
                    relationshipUpdater.HandlePartnerLevelDownInaction(client, candidate, GameWorld.GameTime.CurrentDateTime);
                }

                informationText.text = string.Format("{0} and {1} have broken up and decided to leave {2}!", clientName, candidateName, GameWorld.GameState.townName);
                enemyOrBreakupText.text = GameText.Hardcoded("Break-Up!");
            }

            break;
        case DisplayStatus.NewCouple:
            informationText.text = GameText.Hardcoded(string.Format("{0} and {1} have become a new couple!", clientName, candidateName));
            // NewCouple enables no effects and earns no XP here.
            relationshipUpdater.HandleCharactersBecomingNewCouple(client, candidate, GameWorld.GameTime.CurrentDateTime);
            break;
        case DisplayStatus.DoubleDumped:
            informationText.text = GameText.Hardcoded(string.Format("{0} and {1} have been dumped by their partners and left Kittyville!", clientName, candidateName));
            enemyOrBreakupText.text = GameText.Hardcoded("Double Dumped!");
            relationshipUpdater.HandleDumpedPartners(client, candidate, GameWorld.GameTime.CurrentDateTime);
            break;
        default:
            break;
        }

        // xpToAdd is reset to 0 before the switch on every call, so it is non-zero only when
        // SetLevelUpXPBonus has run for this result.
        GameWorld.GameState.player.UpdateXP(xpToAdd);
        GameWorld.GameState.stats.UpdateStat(StatStrings.promotionPoints, xpToAdd, StatStrings.currentWeekGroupName);
    }

    /// <summary>
    /// Picks the reward row by level: 2 gives "#rewardMarriage", 3 gives "#rewardFullyLevelled",
    /// and any other value, such as 1, gives "#rewardEngagement".
    /// </summary>
    private void SetLevelUpXPBonus(int level) {
        SpreadsheetTable cooldownTable = SpreadsheetDatabase.Instance.GetTable("weekly_rewards");
        string rowName = "#rewardEngagement";
        if (level == 2) {
            rowName = "#rewardMarriage";
        } else if (level == 3) {
            rowName = "#rewardFullyLevelled";
        }

        // Success level 1 reads column 2 and success level 3 reads column 4. Each cell must hold
        // an integer, or int.Parse throws.
        SpreadsheetTableRow xpBonusRow = cooldownTable.GetRowByKey(rowName);
        float successLevelClient = int.Parse(xpBonusRow.GetValueFromColumnIndex(2 + (client.Occupation.successLevel - 1)));
        float successLevelCandidate = int.Parse(xpBonusRow.GetValueFromColumnIndex(2 + (candidate.Occupation.successLevel - 1)));

        // The bonus is the mean of the two characters' cells, rounded. For example, 100 and 150
        // give 50 + 75 = 125.
        xpToAdd = (int)Mathf.Round(successLevelClient / 2.0f + successLevelCandidate / 2.0f);
    }

    /// <summary>
    /// Runs once, from ContinueButtonPressed. DoubleDumped skips the couple checks. Otherwise a
    /// partner level of 3 is handled as a fully levelled couple and a level below 0 as a break-up.
    /// </summary>
    private void UpdateGameStateAndSimulation()
    {
        if (resultStatus != DisplayStatus.DoubleDumped) {
            // Read again from partnerID rather than reusing the flag from UpdateResults, which was
            // taken before the updater ran.
            areCharactersPartners = (client.Relationships.partnerID == candidate.GetCharacterID());

            if (areCharactersPartners) {
                CharacterRelationshipUpdater relationshipUpdater = new CharacterRelationshipUpdater();
                if (client.Relationships.PartnerRelationship.level == 3) {
                    relationshipUpdater.HandleFullyLevelledCouple(client, candidate, GameWorld.GameTime.CurrentDateTime);
                } else  if (client.Relationships.PartnerRelationship.level < 0) {
                    relationshipUpdater.HandleCoupleBreakUp(client, candidate, GameWorld.GameTime.CurrentDateTime);
                }
            }
        }

        // The changed flag is set before ForceUpdateSimulation runs on the scene root.
        GameWorld.GameState.gameSimulation.markSimulationStateAsChanged = true;

        KittyvilleSceneRoot root = Top.Instance.sceneRoot as KittyvilleSceneRoot;
        if (root != null) {
            root.gameSimulationController.ForceUpdateSimulation();
            root.mapOverlay.HideIndicators();
        }
    }

    /// <summary>
    /// nameBadgeAnim is not reset here; only AnimateNameBadgeFadeIn turns it on.
    /// </summary>
    private void HideAll()
    {
        SceneToolbox.SetActive(successRT.gameObject, false);
        SceneToolbox.SetActive(failedRT.gameObject, false);
        SceneToolbox.SetActive(enemyGoodbyeRT.gameObject, false);
        SceneToolbox.SetActive(informationRT.gameObject, false);
        SceneToolbox.SetActive(contentBackground.gameObject, false);
        SceneToolbox.SetActive(relationshipBarsCanvasGroup.gameObject, false);
        SceneToolbox.SetActive(topLevelIndicator.gameObject, false);
        SceneToolbox.SetActive(bottomLevelIndicator.gameObject, false);
        if (relationshipLevelName != null) {
            SceneToolbox.SetActive(relationshipLevelName.gameObject, false);
            SceneToolbox.SetActive(relationshipLevelNumber.gameObject, false);
        }
        SceneToolbox.SetActive(resultsText.gameObject, false);
        SceneToolbox.SetActive(continueButton.gameObject, false);
    }

    /// <summary>
    /// Every branch of the animation chain ends here. WaitForSeconds uses scaled Unity time, unlike
    /// the game-second delays used elsewhere.
    /// </summary>
    private IEnumerator ShowContinueButton() {
        yield return new WaitForSeconds(0.5f);

        // On a LevelUp result, if the promotion-points tutorial has not been seen, the button
        // appears only from the tutorial's callback.
        if (resultStatus == DisplayStatus.LevelUp && GameWorld.GameState.player.tutorial.HasSeenMessage("#tutPromotionPoints1") == false) {
            Top.Instance.ShowTutorialMessage("#tutPromotionPoints1", () => {
                SceneToolbox.SetActive(continueButton.gameObject, true);
            });
        } else {
            SceneToolbox.SetActive(continueButton.gameObject, true);
        }
    }

    /// <summary>
    /// Maps the status to an expression name. For example, Saved with lookAtPlayer gives "happy
    /// player". LevelUpInaction and LevelDownInaction match no case, so the name is "" or "
    /// player".
    /// </summary>
    private void SetCharacterExpressionBasedOnStatus(CharacterVisuals visuals, DisplayStatus status, bool lookAtPlayer = true)
    {
        CharacterAnimator characterAnimator = visuals.GetComponent<CharacterAnimator>();
        string expressionName = string.Empty;
        switch (status) {
        case DisplayStatus.LevelUp:
        case DisplayStatus.NewCouple:
            expressionName = "ecstatic";
            break;
        case DisplayStatus.Saved:
            expressionName = "happy";
            break;
        case DisplayStatus.Failed:
            expressionName = "sad";
            break;
        case DisplayStatus.LevelDown:
        case DisplayStatus.DoubleDumped:
            expressionName = "distraught";
            break;
        default:
            break;
        }

        if (lookAtPlayer) {
            expressionName += " player";
        }

        characterAnimator.ChangeExpression(expressionName);
    }

    /// <summary>
    /// Reads the level after UpdateResults. LevelUp at level 1 records an engagement, 2 a marriage
    /// and 3 full levelling. Failed and LevelUpInaction at level 0 record a failed engagement, 1 a
    /// failed marriage and 2 a failed full levelling. NewCouple, or a level with no matching list,
    /// adds nothing.
    /// </summary>
    private void UpdateWeeklyProgress(DisplayStatus displayStatus) {
        WeeklyProgress weeklyProgress = GameWorld.GameState.weeklyProgress;
        CharacterRelationship characterRelationship = client.Relationships.GetRelationshipWithCharacter(candidate.GetCharacterID());

        BetterList<WeeklyProgressCharacterPair> pairList = null;
        switch (displayStatus) {
        case DisplayStatus.LevelUp:
            if (characterRelationship.level == 1) {
                pairList = weeklyProgress.partnerEngagements;
            } else if (characterRelationship.level == 2) {
                pairList = weeklyProgress.partnerMarriages;
            } else if (characterRelationship.level == 3) {
                pairList = weeklyProgress.partnersFullyLevelled;
            }
            break;
        case DisplayStatus.Failed:
            if (characterRelationship.level == 0) {
                pairList = weeklyProgress.partnersFailedEngagements;
            } else if (characterRelationship.level == 1) {
                pairList = weeklyProgress.partnersFailedMarriage;
            } else if (characterRelationship.level == 2) {
                pairList = weeklyProgress.partnersFailedFullyLevelled;
            }
            break;
        case DisplayStatus.Saved:
            pairList = weeklyProgress.partnersSavedRelationship;
            break;
        case DisplayStatus.LevelDown:
            pairList = weeklyProgress.partnersBrokeUp;
            break;
        case DisplayStatus.LevelUpInaction:
            if (characterRelationship.level == 0) {
                pairList = weeklyProgress.partnersFailedEngagements;
            } else if (characterRelationship.level == 1) {
                pairList = weeklyProgress.partnersFailedMarriage;
            } else if (characterRelationship.level == 2) {
                pairList = weeklyProgress.partnersFailedFullyLevelled;
            }
            break;
        case DisplayStatus.LevelDownInaction:
            pairList = weeklyProgress.partnersBrokeUp;
            break;
        }

        if (pairList != null) {
            // Each pair stores both character IDs along with each one's success level.
            pairList.Add(new WeeklyProgressCharacterPair(client.GetCharacterID(), client.Occupation.successLevel, candidate.GetCharacterID(), candidate.Occupation.successLevel));
        }
    }

    /// <summary>
    /// Does nothing once "#achievement28" is unlocked. Otherwise progress is engagements +
    /// marriages + happy-ever-afters: 3 + 2 + 1 = 6 against a target of 10 updates progress to 6 of
    /// 10, and 10 or more unlocks it.
    /// </summary>
    private void CheckCouplesLevelledUpAchievement() {
        bool achievementUnlocked = GameWorld.GameState.player.achievements.IsUnlocked("#achievement28");
        if (achievementUnlocked == false) {
            int totalEngagements = GameWorld.GameState.stats.GetIntStatValue(StatStrings.totalEngagements, null);
            int totalMarriages = GameWorld.GameState.stats.GetIntStatValue(StatStrings.totalMarriages, null);
            int totalHappyEverAfters = GameWorld.GameState.stats.GetIntStatValue(StatStrings.totalHappyEverAfters, null);
            int target = GameWorld.GameState.player.achievements.GetAchievementTarget("#achievement28");
            int totalCoupleLevel = totalEngagements + totalMarriages + totalHappyEverAfters;

            if (totalCoupleLevel >= target) {
                GameWorld.GameState.player.achievements.UnlockAchievement("#achievement28");
            } else {
                GameWorld.GameState.player.achievements.UpdateAchievementProgress("#achievement28", totalCoupleLevel, target);
            }
        }
    }

    // Animation stuff 
    public void StartAnimation()
    {
        // Starts the animation chain and relies on Populate having set areCharactersPartners and
        // the captured scores. The position saved here is the one the bars return to later.
        originalRelationshipBarsPosition = relationshipBarsCanvasGroup.transform.position;

        SceneToolbox.SetActive(informationRT.gameObject, true);
        informationRT.localScale = SceneToolbox.UIVec3Zero();

        LTDescr informationAnim = LeanTween.scale(informationRT, SceneToolbox.UIVec3One(), 0.35f);
        informationAnim.setEase(LeanTweenType.easeOutBack);
        // Pairs that were not partners going in skip the bars entirely; the continue button
        // follows the information panel directly.
        if (areCharactersPartners) {
            informationAnim.setOnComplete(InformationAnimationComplete);
        } else {
            informationAnim.setOnComplete(() => { StartCoroutine(ShowContinueButton()); });
        }

        MasterAudio.PlaySoundAndForget("rewards_comments_appear");
    }

    void InformationAnimationComplete()
    {
        // A half game-second pause between the information panel and the results background.
        CoroutineUtils.AfterGameSecondsCoroutine(0.5f, AnimateInResultsBackground);
    }

    void AnimateInResultsBackground()
    {
        // Scales up from zero with easeOutBack; its completion brings in the bars.
        SceneToolbox.SetActive(contentBackground.gameObject, true);

        contentBackground.localScale = SceneToolbox.UIVec3Zero();

        LTDescr animation = LeanTween.scale(contentBackground, SceneToolbox.UIVec3One(), 0.35f);
        animation.setEase(LeanTweenType.easeOutBack);
        animation.setOnComplete(AnimateInRelationshipBars);

        MasterAudio.PlaySoundAndForget("rewards_reward_bulge");
    }

    void AnimateInRelationshipBars()
    {
        // The bars fade in from alpha 0 over 0.25 seconds. Level indicators are filled in now,
        // while they are still faint.
        SceneToolbox.SetActive(relationshipBarsCanvasGroup.gameObject, true);

        relationshipBarsCanvasGroup.alpha = 0.0f;

        LTDescr animation = TweenHelper.TweenAlpha(relationshipBarsCanvasGroup, 0.0f, 1.0f, 0.25f);
        animation.setOnComplete(RelationshipBarsAnimationComplete);

        if (relationshipLevelName != null) {
            SceneToolbox.SetActive(relationshipLevelName.gameObject, true);
            SceneToolbox.SetActive(relationshipLevelNumber.gameObject, true);
        }

        CharacterRelationship relationship = client.Relationships.GetRelationshipWithCharacter(candidate.GetCharacterID());

        // LevelUp shows only the top indicator and the level-down statuses only the bottom; the
        // indicators are Populated with the level as the updater left it.
        if (resultStatus == DisplayStatus.LevelUp) {
            topLevelIndicator.Populate(relationship.level, relationship.relationshipType == CharacterRelationshipType.Partner);
        } else if (resultStatus == DisplayStatus.LevelDown || resultStatus == DisplayStatus.LevelDownInaction) {
            bottomLevelIndicator.Populate(relationship.level, relationship.relationshipType == CharacterRelationshipType.Partner);
        } else if (resultStatus == DisplayStatus.Failed || resultStatus == DisplayStatus.LevelUpInaction) {
            // At level 0 or above the top shows level + 1 and the bottom shows -level, capped at
            // -1: level 0 gives 1 and -1, level 2 gives 3 and -2. A negative level shows only the
            // top, at its absolute value, so -1 gives 1.
            if (relationship.level >= 0) {
                topLevelIndicator.Populate(relationship.level + 1, relationship.relationshipType == CharacterRelationshipType.Partner);
                bottomLevelIndicator.Populate(Mathf.Min(-relationship.level, -1), relationship.relationshipType == CharacterRelationshipType.Partner);
            } else {
                topLevelIndicator.Populate(-relationship.level, relationship.relationshipType == CharacterRelationshipType.Partner);
            }
        } else if (resultStatus == DisplayStatus.Saved) {
            // Same bottom value as above, so levels 0 and 1 both show -1.
            bottomLevelIndicator.Populate(Mathf.Min(-relationship.level, -1), relationship.relationshipType == CharacterRelationshipType.Partner);
        }
    }

    void RelationshipBarsAnimationComplete()
    {
        // A 0.25 game-second pause after the bars are fully visible.
        CoroutineUtils.AfterGameSecondsCoroutine(0.25f, AnimateResultsTextAndRelationshipBars);
    }

    void AnimateResultsTextAndRelationshipBars()
    {
        // The direction text and ticker loop start only if at least one score moved the expected
        // way. LevelUp and Saved look for a rise; every other status looks for a fall.
        if (resultStatus == DisplayStatus.LevelUp || resultStatus == DisplayStatus.Saved) {
            // change relationship/friendship from previous relationship/friendship
            if (client.Relationships.loveScore > clientPreviousRelationshipScore
             || candidate.Relationships.loveScore > candidatePreviousRelationshipScore) {

                SceneToolbox.SetActive(resultsText.gameObject, true);
                resultsText.Play(GameText.Hardcoded("Relationship up!"), 1.0f, contentBackground.transform.localPosition, 120.0f, UIResultsText.TextColor.Green);
                MasterAudio.PlaySoundAndForget("events_result_positive_01");
                loveScoreTickerLoopSound = MasterAudio.PlaySound("xp_ticker_up_loop");
            }
        } else {
            if (client.Relationships.loveScore < clientPreviousRelationshipScore
             || candidate.Relationships.loveScore < candidatePreviousRelationshipScore) {

                SceneToolbox.SetActive(resultsText.gameObject, true);
                resultsText.Play(GameText.Hardcoded("Relationship down!"), 1.0f, contentBackground.transform.localPosition, 120.0f, UIResultsText.TextColor.Red);
                MasterAudio.PlaySoundAndForget("events_result_negative_01");
                loveScoreTickerLoopSound = MasterAudio.PlaySound("xp_ticker_down_loop");
            }
        }

        int clientEndingRelationship = 0;
        int candidateEndingRelationship = 0;
        if (resultStatus == DisplayStatus.LevelUp) {
            // level the relationship bars right to the top and then after they have leveled up
            // reset and reanimate one of the bars to full as they are now in a new relationship level
            // eg. became partners and relationship goes to 0 and restarts and works up to the
            // relationshipScore.
            clientEndingRelationship = Thresholds.PerfectLoveScore();
            candidateEndingRelationship = Thresholds.PerfectLoveScore();
        } else if (resultStatus == DisplayStatus.LevelDown || resultStatus == DisplayStatus.LevelDownInaction) {
            // level the relationship bars right to bottom and then after they have left down reset
            // and reanimate one of the bars to 1 as they are now in a new relationship level eg.
            // became enemies and relationship goes to 0 restarts and works up to the
            // relationshipScore
            clientEndingRelationship = Thresholds.VeryBadLoveScore() ;
            candidateEndingRelationship = Thresholds.VeryBadLoveScore();
        } else {
            clientEndingRelationship = client.Relationships.loveScore;
            candidateEndingRelationship = candidate.Relationships.loveScore;
        }

        // Each bar's completion calls AnimateBarsBounce; whichever bar ends second triggers the
        // bounce.
        LTDescr clientBarAnimation = AnimateRelationshipOrMoodBar(clientRelationshipBar, clientPreviousRelationshipScore, clientEndingRelationship, false);
        clientBarAnimation.setOnComplete(() => { 
                clientBarAnimationFinished = true;
                AnimateBarsBounce();
                });
        LTDescr candidateBarAnimation = AnimateRelationshipOrMoodBar(candidateRelationshipBar, candidatePreviousRelationshipScore, candidateEndingRelationship, false);
        candidateBarAnimation.setOnComplete(() => { 
                candidateBarAnimationFinished = true;
                AnimateBarsBounce();
                });
    }

    LTDescr AnimateRelationshipOrMoodBar(UIMoodRelationshipBar bar, int startingValue, int targetValue, bool isMood)
    {
        // Duration grows with the change and is clamped: a change of 3 gives 0.3, raised to 0.5;
        // 10 gives 1.0; 40 gives 4, capped at 1.75.
        int scoreAmountChanged = Mathf.Abs(targetValue - startingValue);
        float time = Mathf.Clamp(scoreAmountChanged * 0.1f, 0.5f, 1.75f);

        LTDescr loveScoreAnimation = LeanTween.value(bar.gameObject, startingValue, targetValue, time);
        loveScoreAnimation.setOnUpdate((float value) => { bar.UpdateLoveValue(value); });

        return loveScoreAnimation;
    }

    /// <summary>
    /// Runs after the bounce. A second bar plays when a level-up left the level below 3, or when
    /// non-partners dropped to enemies. Either way the bars first fade out after a one-second
    /// delay.
    /// </summary>
    void AnimateBarsForNextRelationshipLevel()
    {
        CharacterRelationship relationshipClientCandidate = client.Relationships.GetRelationshipWithCharacter(candidate.GetCharacterID());

        // if success and relationship level is not already at perfect.
        bool showLevelUpSecondBar = resultStatus == DisplayStatus.LevelUp && relationshipClientCandidate.level < 3;
        // if level down and the characters are not a couple.       
        bool showLevelDownSecondBar = (resultStatus == DisplayStatus.LevelDown || resultStatus == DisplayStatus.LevelDownInaction) && !areCharactersPartners;

        float showBarsIndividuallyLength = 1.0f;

        // showing the bars for the next level: the bars move, fade out and come back in
        // with the values of the new relationship level.
        if (showLevelUpSecondBar || showLevelDownSecondBar) {

            // vertical bar animation
            if (showLevelUpSecondBar) {
                // With the fade, a level-up moves the bars 0.25 down and a level-down moves them
                // 0.2 up.
                LTDescr topBarPosAnim = LeanTween.moveY(relationshipBarsCanvasGroup.gameObject, relationshipBarsCanvasGroup.transform.position.y - 0.25f, 0.5f);
                topBarPosAnim.setDelay(showBarsIndividuallyLength);
            } else {
                LTDescr topBarPosAnim = LeanTween.moveY(relationshipBarsCanvasGroup.gameObject, relationshipBarsCanvasGroup.transform.position.y + 0.2f, 0.5f);
                topBarPosAnim.setDelay(showBarsIndividuallyLength);
            }
        }

        // fades the current relationship score bars,
        LTDescr fadeAnim = TweenHelper.TweenAlpha(relationshipBarsCanvasGroup, 1.0f, 0.0f, 0.5f);
        fadeAnim.setDelay(showBarsIndividuallyLength);
        // On a second-bar pass this resets both start scores to a threshold, re-inits the bars and
        // offsets them opposite to their exit so they slide back to the saved position while
        // fading in.
        fadeAnim.setOnComplete(() => {
            if (showLevelUpSecondBar || showLevelDownSecondBar) {
                if (showLevelUpSecondBar) {
                    // replace the top with the bottom values
                    clientPreviousRelationshipScore = Thresholds.VeryBadLoveScore();

                    topLevelIndicator.Populate(relationshipClientCandidate.level + 1, relationshipClientCandidate.relationshipType == CharacterRelationshipType.Partner);
                    bottomLevelIndicator.Populate(relationshipClientCandidate.level, relationshipClientCandidate.relationshipType == CharacterRelationshipType.Partner);

                    // and move them down and across to their original position ready to fade back in
                    relationshipBarsCanvasGroup.transform.position = originalRelationshipBarsPosition + new Vector3(0.0f, 0.2f, 0.0f);
                    LTDescr barMoveAnim = LeanTween.move(relationshipBarsCanvasGroup.gameObject, originalRelationshipBarsPosition, 0.5f);
                    barMoveAnim.setEase(LeanTweenType.easeOutBack);
                } else {
                    // restart the bars from the top of the new level
                    clientPreviousRelationshipScore = Thresholds.PerfectLoveScore();

                    topLevelIndicator.Populate(relationshipClientCandidate.level, relationshipClientCandidate.relationshipType == CharacterRelationshipType.Partner);
                    SceneToolbox.SetActive(bottomLevelIndicator.gameObject, false);

                    // and move them up and across to their original position ready to fade back in
                    relationshipBarsCanvasGroup.transform.position = originalRelationshipBarsPosition + new Vector3(0.0f, -0.25f, 0.0f);
                    LTDescr barMoveAnim = LeanTween.move(relationshipBarsCanvasGroup.gameObject, originalRelationshipBarsPosition, 0.5f);
                    barMoveAnim.setEase(LeanTweenType.easeOutBack);
                }

                // Both bars restart from the same threshold.
                candidatePreviousRelationshipScore = clientPreviousRelationshipScore;
                clientRelationshipBar.Init(client);
                candidateRelationshipBar.Init(candidate);

                clientRelationshipBar.UpdateLoveValue(clientPreviousRelationshipScore);
                candidateRelationshipBar.UpdateLoveValue(candidatePreviousRelationshipScore);

                // update the relationship level text after the member variable
                // relationshipClientCandidate has already been altered in the set on level up callback.
                if (relationshipLevelName != null) {
                    relationshipLevelName.text = GameText.GetString("#relationshipLevel0" + (client.Relationships.PartnerRelationship.level + 1));
                    relationshipLevelNumber.text = string.Empty + (client.Relationships.PartnerRelationship.level + 1);
                }

                // ready for next stage animation
                LTDescr fade2Anim = TweenHelper.TweenAlpha(relationshipBarsCanvasGroup, 0.0f, 1.0f, 0.5f);
                fade2Anim.setOnComplete(() => {
                    CoroutineUtils.AfterGameSecondsCoroutine(0.3f, AnimateRelationshipBarsStage2);
                });
            } else {
                // With no second bar (level 3 reached, a partner level-down, or any other status),
                // stage 2 and the level display bounce are skipped and the background closes.
                BarsFadeOutComplete();
            }
        });
    }

    /// <summary>
    /// Each of the two bar completions calls this, and it runs only on the call that finds both
    /// flags true.
    /// </summary>
    void AnimateBarsBounce()
    {
        if (clientBarAnimationFinished && candidateBarAnimationFinished) {
            clientBarAnimationFinished = false;
            candidateBarAnimationFinished = false;

            Vector3 barsOriginalScale = clientRelationshipBar.transform.localScale;
            // Grows each bar 2.5% and ping-pongs twice, 0.2 seconds each way.
            Vector3 targetScale = barsOriginalScale + barsOriginalScale * 0.025f;

            LTDescr clientBarBounce = LeanTween.scale(clientRelationshipBar.gameObject, targetScale, 0.2f);
            clientBarBounce.setLoopPingPong();
            clientBarBounce.setRepeat(2);
            // Only the client bounce continues the chain; the candidate bounce has the same
            // timing, so they end together.
            clientBarBounce.setOnComplete(RelationshipBarsBounceAnimationComplete);

            LTDescr candidateBarBounce = LeanTween.scale(candidateRelationshipBar.gameObject, targetScale, 0.2f);
            candidateBarBounce.setLoopPingPong();
            candidateBarBounce.setRepeat(2);

            // Stops the first-pass ticker loop if one was started and is still playing, then plays
            // the matching end sound.
            if (loveScoreTickerLoopSound != null && loveScoreTickerLoopSound.ActingVariation.IsPlaying)
                loveScoreTickerLoopSound.ActingVariation.Stop();

            if (resultStatus == DisplayStatus.LevelUp || resultStatus == DisplayStatus.Saved) {
                MasterAudio.PlaySoundAndForget("xp_ticker_up_end");
            } else {
                MasterAudio.PlaySoundAndForget("xp_ticker_down_end");
            }
        }
    }

    void RelationshipBarsBounceAnimationComplete()
    {
        CoroutineUtils.AfterGameSecondsCoroutine(0.2f, AnimateBarsForNextRelationshipLevel);
    }

    /// <summary>
    /// The second-bar tween to the real love scores. Only the client bar's completion continues the
    /// chain, and the ticker loop restarts in the result's direction.
    /// </summary>
    void AnimateRelationshipBarsStage2()
    {
        LTDescr clientBarAnimation = AnimateRelationshipOrMoodBar(clientRelationshipBar, clientPreviousRelationshipScore, client.Relationships.loveScore, false);
        clientBarAnimation.setOnComplete(AnimateLevelDisplayBounce);

        AnimateRelationshipOrMoodBar(candidateRelationshipBar, candidatePreviousRelationshipScore, candidate.Relationships.loveScore, false);

        if (resultStatus == DisplayStatus.LevelUp || resultStatus == DisplayStatus.Saved) {
            loveScoreTickerLoopSound = MasterAudio.PlaySound("xp_ticker_up_loop");
        } else {
            loveScoreTickerLoopSound = MasterAudio.PlaySound("xp_ticker_down_loop");
        }
    }

    /// <summary>
    /// Reached only through stage 2, which assigns loveScoreTickerLoopSound before this completion
    /// can run. relationshipLevelDisplay must be set for any result that shows a second bar.
    /// </summary>
    void AnimateLevelDisplayBounce()
    {
        loveScoreTickerLoopSound.ActingVariation.Stop();

        MasterAudio.PlaySoundAndForget("rewards_reward_appear");
        Vector3 beforeAnimScale = relationshipLevelDisplay.transform.localScale;
        Vector3 targetScale = beforeAnimScale + beforeAnimScale * 0.1f;

        // Grows the level display 10% and ping-pongs twice over 0.25 seconds each way.
        LTDescr animation = LeanTween.scale(relationshipLevelDisplay, targetScale, 0.25f).setLoopPingPong().setRepeat(2);
        animation.setOnComplete(LevelDisplayBounceAnimationComplete);
    }

    void LevelDisplayBounceAnimationComplete()
    {
        // Holds the final bars on screen for one game second before fading them.
        CoroutineUtils.AfterGameSecondsCoroutine(1.0f, AnimateBarsFadeOut);
    }

    void AnimateBarsFadeOut()
    {
        // The fade back to alpha 0 is followed by the same background close used when there is no
        // second bar.
        LTDescr animation = TweenHelper.TweenAlpha(relationshipBarsCanvasGroup, 1.0f, 0.0f, 0.5f);
        animation.setOnComplete(BarsFadeOutComplete);
        relationshipBarsCanvasGroup.transform.position = originalRelationshipBarsPosition;   // incase it got altered in the previous animate stage
    }

    void BarsFadeOutComplete()
    {
        AnimateOutResultsBackground();
    }

    void AnimateOutResultsBackground()
    {
        SceneToolbox.SetActive(contentBackground.gameObject, true);

        // Shrinks the background back to zero with easeInBack, reversing the easeOutBack used to
        // bring it in.
        LTDescr animation = LeanTween.scale(contentBackground, SceneToolbox.UIVec3Zero(), 0.35f);
        animation.setEase(LeanTweenType.easeInBack);
        animation.setOnComplete(AnimateBackgroundOutComplete);

        MasterAudio.PlaySoundAndForget("rewards_reward_bulge");
    }

    void AnimateBackgroundOutComplete()
    {
        // XP is shown only when a name badge is assigned and the bonus is positive; otherwise the
        // continue button comes next.
        if (nameBadgeAnim != null && xpToAdd > 0) {
            AnimateNameBadgeFadeIn();
        } else {
            StartCoroutine(ShowContinueButton());
        }
    }

    void AnimateNameBadgeFadeIn()
    {
        SceneToolbox.SetActive(nameBadgeAnim.gameObject, true);

        // The badge fades in over half a second before the XP text plays.
        LTDescr animation = nameBadgeAnim.TweenAlpha(0.0f, 1.0f, 0.5f);
        animation.setOnComplete(NameBadgeFadeInComplete);
    }

    void NameBadgeFadeInComplete()
    {
        AnimateXPChange();
    }

    void AnimateXPChange()
    {
        // The "XP Up!" text appears first; the badge's XP count starts 0.75 game seconds later.
        resultsText.Play(GameText.Hardcoded(string.Format("XP Up! +{0}", xpToAdd)), 1.0f, contentBackground.transform.localPosition, 120.0f, UIResultsText.TextColor.Green);
        MasterAudio.PlaySoundAndForget("events_result_positive_01");

        // animate name badge xp into the next level
        CoroutineUtils.AfterGameSecondsCoroutine(0.75f,() => {
            int startingXP = previousXP;

            // Animates from the XP captured before UpdateXP to that value plus the bonus. The
            // level-change and finished callbacks are assigned right after the call starts.
            nameBadgeAnim.AnimateXP(startingXP, startingXP + xpToAdd );
            nameBadgeAnim.LevelChangedDelegate = LevelChangedDelegate;
            nameBadgeAnim.XPFinishedDelegate = XPAnimationFinished; 
        });
    }

    // when the player levels up, display level up animation
    void LevelChangedDelegate(int playerLevel)
    {
        resultsText.Play(GameText.Hardcoded("Level Up!"), 1.0f, contentBackground.transform.localPosition, 120.0f, UIResultsText.TextColor.Pink);
        MasterAudio.PlaySoundAndForget("rewards_reputation_up");
    }

    /// <summary>
    /// Last step of the XP branch; the continue button follows the same tutorial check as every
    /// other ending.
    /// </summary>
    void XPAnimationFinished(int playerLevel)
    {
        StartCoroutine(ShowContinueButton());
    }
}
