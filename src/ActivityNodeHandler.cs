/*
 * Registers two story-graph node handlers that report what a character is doing at the current
 * game hour and where. Both read a character name from the node's "data" dictionary and resolve it
 * through GetActivity, which looks the name up and reads today's schedule at the current hour.
 * When a handler produces a value, it writes a string output variable on the node and pops the
 * story call stack. When it has nothing to write, it leaves the stack alone. For the location
 * node, a character with no current activity can fall back to Kitty's planned town inspection.
 */
using FullSerializer;

public class ActivityNodeHandler {
    public void Setup(StoryManager storyManager) {
        storyManager.SetNodeHandler("currentActivityString", CurrentActivityStringHandler);
        storyManager.SetNodeHandler("currentActivityLocation", CurrentActivityLocationKeyHandler);
    }

    void CurrentActivityStringHandler(StoryContext context, fsData nodeData, fsData inputData) {
        ScheduleActivity activity = GetActivity(context, nodeData, "character");

        if (activity != null) {
            // The node's own data, not its inputs, decides whether the activity text uses the
            // present participle form.
            bool usePresentParticiple = nodeData.AsDictionary["data"].AsDictionary["usePresentParticiple"].AsBool;
            string outputString = ActivityHelper.GetActivityString(activity, usePresentParticiple);
            StoryVariableHelper.MakeNodeOutputVariable(nodeData, "string", StoryVariableHelper.stringString, new fsData(outputString));
            // The pop happens only inside this branch, so a character with no activity writes no
            // output and leaves the call stack as it was.
            context.PopCallStack();
        }

    }

    void CurrentActivityLocationKeyHandler(StoryContext context, fsData nodeData, fsData inputData) {
        ScheduleActivity activity = GetActivity(context, nodeData, "character");
        // An empty string stands for "no location found"; the check before writing the output
        // relies on this.
        string currentLocation = string.Empty;

        if (activity != null) {
            currentLocation = activity.location;
        }
        else {
            fsData characterData = nodeData.AsDictionary["data"].AsDictionary["character"];
            Character character = CharacterNodeHandler.GetCharacter(characterData.AsString, context);

            // The fallback applies only to Kitty: it scans plannedEvents in list order and takes
            // the location of the first TownInspection whose client ID is Kitty's.
            if(character == GameWorld.GameState.kitty) {
                for (int i = 0; i < GameWorld.GameState.plannedEvents.Count; i++) {
                    PlannedEvent pe = GameWorld.GameState.plannedEvents[i];

                    if (pe.clientCharacterID == GameWorld.GameState.kitty.GetCharacterID() && pe.eventType == PlannedEventType.TownInspection) {
                        currentLocation = pe.locationKey;
                        break;
                    }
                }
            }
        }

        // A location is written and the stack popped only when either the activity or the
        // town-inspection fallback gave a non-empty key.
        if (!string.IsNullOrEmpty(currentLocation)) {
            StoryVariableHelper.MakeNodeOutputVariable(nodeData, "key", StoryVariableHelper.stringString, new fsData(currentLocation));
            context.PopCallStack();
        }
    }


    /// <summary>
    /// Returns null when the name does not resolve or the character has no schedule. A missing
    /// schedule is logged as an error, except for Kitty, where it is only logged as info.
    /// </summary>
    ScheduleActivity GetActivity(StoryContext context, fsData nodeData, string characterVarName) {
        fsData characterData = nodeData.AsDictionary["data"].AsDictionary[characterVarName];
        Character character = CharacterNodeHandler.GetCharacter(characterData.AsString, context);

        if (character == null) {
            return null;
        }

        if (character.schedule == null) {
            if (character != GameWorld.GameState.kitty) {
                context.LogError("Asking for an activity from a character who doesn't have a schedule", true);
            }
            else {
                context.LogInfo("Asked for schedule info from Kitty. This may be intentional.", true);
            }

            return null;
        }

        // The activity is chosen from today's schedule by GameWorld.GameTime.CurrentHour, so the
        // same node can give different results as game time advances.
        return character.schedule.Today.GetScheduleActivityForHour(GameWorld.GameTime.CurrentHour);
    }
}
