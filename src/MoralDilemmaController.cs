/*
 * Runs a moral dilemma conversation with the NPC at the client's current location. Init chooses
 * storyName from the first stories entry whose location key matches the client's scheduled
 * location for the current hour, before base.Init is called. Story nodes decide between a coin
 * route and a love score route, spend or add coins and then continue after a short delay, and show
 * a scene fader. The fader holds for at least three seconds while an optional sound plays, then
 * fades out and continues. Every handled node stores currentStoryContext and currentNodeData,
 * which the delayed callbacks read to continue the story.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;

public class MoralDilemmaController : NPCPanicConversationController
{
    /// <summary>
    /// Marked serializable so the stories array can be filled in on the component by Unity.
    /// </summary>
    [System.Serializable]
    public class LocationStoryPair
    {
        public string locationKey;
        public string storyName;
    }

    public LocationStoryPair[] stories;

    public override void Init()
    {
        // In debug runs not started from the main scene, test data is built first so the client
        // and schedule read below exist.
        if (Top.Instance.isDebug && !Top.Instance.StartedFromMainScene)
        {
            CreateTestData();
        }
        
        ScheduleActivity sa = GameWorld.GameState.client.schedule.Today.GetScheduleActivityForHour(GameWorld.GameTime.CurrentHour);

        // The first matching location wins; an entry with an empty story name still stops the
        // search and leaves the existing storyName.
        for (int i = 0; i < stories.Length; i++)
        {
            if (ToolBox.StringCompare(stories[i].locationKey, sa.location))
            {
                if (!string.IsNullOrEmpty(stories[i].storyName))
                {
                    storyName = stories[i].storyName;
                }
                break;
            }
        }

        base.Init();
    }

    protected override void PrototypeNodeHandler(StoryContext context, FullSerializer.fsData nodeData, FullSerializer.fsData inputData)
    {
        string nodeName = nodeData.AsDictionary["data"].GetDictionaryString("node name");

        currentStoryContext = context;
        currentNodeData = nodeData;

        if (ToolBox.StringCompare(nodeName, "Do Love Score Bonus"))
        {
            int loveScoreCost = (int)context.GetVariableValue("loveScoreCost").AsInt64;
            int coinsCost = (int)context.GetVariableValue("coinsCost").AsInt64;
            // The love score route needs the client's love score to be at least the very-bad
            // threshold minus the cost; with a threshold of 10 and a cost of 5 that means 5 or
            // more.
            bool canUseSmiley = GameWorld.GameState.client.Relationships.loveScore >= Thresholds.VeryBadLoveScore() - loveScoreCost;
            bool canUseCoins = GameWorld.GameState.player.coins >= coinsCost;
            bool ret = false;
            // "out" is true for the coin route. With both routes affordable it is a coin flip;
            // with only coins it is true, and otherwise false.
            if (canUseSmiley && canUseCoins)
            {
                ret = ToolBox.RandomBool();
            }
            else if (canUseCoins)
            {
                ret = true;
            }
            else if (canUseSmiley)
            {
                ret = false;
            }
            else
            {
                // kind of a fail case
                ret = false;
            }

            StoryVariableHelper.MakeNodeOutputVariable(nodeData, "out", StoryVariableHelper.boolString, new FullSerializer.fsData(ret));
            // This node returns through the story call stack instead of following an output.
            context.PopCallStack();
        }
        else if (ToolBox.StringCompare(nodeName, "Spend Coins"))
        {
            MasterAudio.PlaySoundAndForget("sfx_add_money");
            int coins = (int)inputData.AsDictionary["coins"].AsInt64;
            // After coins are removed and the display updated, the story resumes 0.5 game seconds
            // later; adding coins below waits 1 second.
            GameWorld.GameState.player.RemoveCoins((uint)coins);
            Top.Instance.UpdateCoins(true);
            CoroutineUtils.AfterGameSecondsCoroutine(0.5f, ContinueAfterCoinsAddedOrRemoved);
        }
        else if (ToolBox.StringCompare(nodeName, "Add Coins"))
        {
            int coins = (int)inputData.AsDictionary["coins"].AsInt64;
            GameWorld.GameState.AddCoins(coins, updateWeeklyMissionStat: true);
            Top.Instance.UpdateCoins(true);
            CoroutineUtils.AfterGameSecondsCoroutine(1f, ContinueAfterCoinsAddedOrRemoved);
        }
        else if (ToolBox.StringCompare(nodeName, "Show Fader"))
        {
            string display = inputData.AsDictionary["display"].AsString;
            // The sound name is kept in a field because it is played later, from
            // HoldSceneFaderCoroutine.
            faderSFXToPlay = inputData.AsDictionary["soundEffect"].AsString;

            // The fade-in callback is assigned before FadeIn starts, and it starts the hold
            // coroutine.
            sceneRoot.sceneFader.onFadeComplete = OnSceneFaderFadeIn;
            sceneRoot.sceneFader.FadeIn(display);
        }
        else
        {
            NPCLocationChatController npcChat = GetComponentInParent<NPCLocationChatController>();
            npcChat.ControllerPrototypeNodeHandler(context, nodeData, inputData);
        }
    }

    private void ContinueAfterCoinsAddedOrRemoved()
    {
        currentStoryContext.GoToDefaultOutput(currentNodeData);
    }

    private string faderSFXToPlay;

    private void OnSceneFaderFadeIn()
    {
        StartCoroutine(HoldSceneFaderCoroutine());
    }

    private IEnumerator HoldSceneFaderCoroutine()
    {
        float startTime = Time.time;
        if (!string.IsNullOrEmpty(faderSFXToPlay))
        {
            PlaySoundResult sound = MasterAudio.PlaySound(faderSFXToPlay);
            // Clips over 3 seconds are halved but never cut below 3: a 10 second clip waits 5 and
            // a 4 second clip waits 3.
            float clipLength = sound.ActingVariation.VarAudio.clip.length;
            if (clipLength > 3f)
            {
                clipLength = Mathf.Max(3f, clipLength * 0.5f);
            }
            yield return new WaitForSeconds(clipLength);
        }
        float endTime = Time.time;
        float holdDuration = endTime - startTime;
        // The total hold is measured from the start and topped up to 3 seconds: a 1.2 second clip
        // adds a further 1.8 seconds, and no sound means a plain 3 second wait.
        if (holdDuration < 3f)
        {
            yield return new WaitForSeconds(3f - holdDuration);
        }

        FadeOutSceneFader();
    }

    private void FadeOutSceneFader()
    {
        sceneRoot.sceneFader.onFadeComplete = OnSceneFaderFadeOut;
        sceneRoot.sceneFader.FadeOut();
    }

    private void OnSceneFaderFadeOut()
    {
        // The callback is cleared so later fades do not continue this node again.
        sceneRoot.sceneFader.onFadeComplete = null;
        currentStoryContext.GoToDefaultOutput(currentNodeData);
    }

    public bool SupportsCatBonus()
    {
        // Returns true when the story has no "supportsCatBonus" variable; otherwise the variable's
        // "value" entry decides.
        FullSerializer.fsData supports = currentStoryContext.GetVariable("supportsCatBonus");
        return supports == FullSerializer.fsData.Null
            || supports.AsDictionary["value"].AsBool;
    }

    protected override void CreateTestData()
    {
        // After the base test data, the current schedule slot is moved to the debug location key,
        // so Init's story lookup matches it.
        base.CreateTestData();
        if (!string.IsNullOrEmpty(GameDebug.locationKey))
        {
            // Set the location so we get the placeOfInterest we want for title personality
            ScheduleActivity sched = GameWorld.GameState.client.schedule.Today.GetScheduleActivityForHour(GameWorld.GameTime.CurrentHour);
            sched.location = GameDebug.locationKey;
        }
    }

}
