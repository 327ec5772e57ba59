/*
 * Runs the office coming-out conversation as a child story nested inside a parent story. Populate
 * saves the parent's position, captures the client's InnerTypeNotRevealed problem and starts the
 * child story. PrototypeNodeHandler serves its "prototype" nodes by name: it reveals the client's
 * inner type, lets the player pick a contact through the parent's contact picker, fills the info
 * box and schedules a ComingOut event. Fields carry state between nodes, so "Reveal Inner Type"
 * must run before "Is Unknown Problem" can report true. OnStoryEnded hides the information overlay
 * and resumes the parent on its default output.
 */
using System;
using FullSerializer;
using UnityEngine;

public class OfficeComeOutController : MonoBehaviour
{
    CharacterInterviewController parentController;

    StoryContext contextToResumeOnEnd;
    fsData nodeDataToResumeOnEnd;

    Character chosenCharacter;
    /// <summary>
    /// Set by "Reveal Inner Type" when it moves an undiscovered problem to SharedWithPlayer, and
    /// reported by "Is Unknown Problem".
    /// </summary>
    bool didHaveUnknownRepressionProblem;

    /// <summary>
    /// The client's InnerTypeNotRevealed problem captured in Populate, or null when there is none;
    /// a null value skips both the status change and the ActionTaken call.
    /// </summary>
    CharacterProblem comingOutProblem;
    
    public OfficeComeOutController()
    {
    }
    
    /// <summary>
    /// Searches the parent hierarchy only while the cache is null, then returns the cached
    /// controller.
    /// </summary>
    public CharacterInterviewController ParentController {
        get {
            if (parentController == null) {
                parentController = GetComponentInParent<CharacterInterviewController>();
            }
            return parentController;
        }
    }
    
    public void Populate(StoryContext parentContext, fsData parentNodeData)
    {
        contextToResumeOnEnd = parentContext;
        nodeDataToResumeOnEnd = parentNodeData;

        // Looked up before the story starts, so every later node works on this same problem
        // object.
        comingOutProblem = GameWorld.GameState.client.Relationships.problems.GetProblemForOpinionType(
            OpinionType.InnerTypeNotRevealed,
            false);
        
        var storyContext = new StoryContext();
        storyContext.LoadStory("office come out convo", Top.Instance.StoryManager);
        storyContext.StoryEnded = OnStoryEnded;
        storyContext.SetProcessNodeHandler("prototype", PrototypeNodeHandler);
        
        SetupScriptingVariables(storyContext);

        storyContext.Start();
    }

    void SetupScriptingVariables(StoryContext storyContext)
    {
        var client = GameWorld.GameState.client;
        var partnerCharacter = GameWorld.GameState.GetCharacterByID(client.Relationships.partnerID);

        StoryVariableHelper.SetCharacterVariableValue(storyContext, "client", client);
        StoryVariableHelper.SetCharacterVariableValue(
            storyContext,
            "partner",
            partnerCharacter);
        
        StoryVariableHelper.SetCharacterVariableValue(storyContext, "player", GameWorld.GameState.player.avatar);
        // Builds a text key by appending the client's innerTypeNumber to "#stereo0", fetches that
        // string and lowercases it for use inside story text.
        storyContext.SetVariable("innerStereotype", GameText.GetString("#stereo0" + client.innerTypeNumber).ToLower());
    }

    void PrototypeNodeHandler(StoryContext context, fsData nodeData, fsData inputData)
    {
        var nodeName = nodeData.AsDictionary["data"].GetDictionaryString("node name");

        // Reads the old hasRevealedInnerTypeToPlayer value before setting it, so a first reveal
        // takes the "reveal" output and any later one takes "alreadyRevealed". The problem status
        // changes only while it is still Undiscovered.
        if (ToolBox.StringCompare(nodeName, "Reveal Inner Type")) {

            var hasAlreadyRevealed = GameWorld.GameState.client.Personality.hasRevealedInnerTypeToPlayer;
            GameWorld.GameState.client.Personality.hasRevealedInnerTypeToPlayer = true;
            if (comingOutProblem != null &&
                comingOutProblem.problemStatus == ProblemStatus.Undiscovered) {
                didHaveUnknownRepressionProblem = true;
                comingOutProblem.problemStatus = ProblemStatus.SharedWithPlayer;
            }
            
            if (hasAlreadyRevealed) {
                context.GoToNamedOutput(nodeData, "alreadyRevealed");
            }
            else {
                context.GoToNamedOutput(nodeData, "reveal");
            }
        }
        else if (ToolBox.StringCompare(nodeName, "Choose Character")) {
            
            Debug.Log("Choose Character");

            // Installs a filter that disables friends the client already came out to; both picker
            // callbacks remove it again, so it does not stay on the friends list after this
            // choice.
            ParentController.contactPicker.contactsPage.friendsList.disableFriendWhenAddedCallback = DisableAlreadyCameOutCharacters;
            ParentController.ShowContactPickerForCharacter(
                GameWorld.GameState.client.GetCharacterID(),
                false,
                true,
                false,
                (character) => {
                    ParentController.contactPicker.contactsPage.friendsList.disableFriendWhenAddedCallback = null;
                    chosenCharacter = character;
                    // The chosen ID is written as a string output typed "character", e.g. ID 42
                    // becomes "42"; the "Repressed Problem Update" node parses its
                    // "chosenCharacter" input back with int.Parse.
                    StoryVariableHelper.MakeNodeOutputVariable(
                        nodeData,
                        "chosenCharacter",
                        "character",
                        new fsData(character.GetCharacterID().ToString()));
                    context.GoToNamedOutput(nodeData, "choose");
                },
                () => {
                    ParentController.contactPicker.contactsPage.friendsList.disableFriendWhenAddedCallback = null;
                    context.GoToNamedOutput(nodeData, "cancel");
                });
        }
        else if (ToolBox.StringCompare(nodeName, "Setup Info Box")) {
            
            // Story variables inside the "display" text are replaced before the info message box
            // is filled.
            var displayText = inputData.AsDictionary["display"].AsString;
            
            displayText = context.ReplaceStoryVariablesInString(displayText);
            ParentController.infoMessageBox.Populate(displayText);
            
            context.GoToDefaultOutput(nodeData);
        }
        else if (ToolBox.StringCompare(nodeName, "Repressed Problem Update"))
        {
            Debug.Log("update repressed problem");
            // The datetime input uses DateTime.FromBinary's 64-bit form, and int.Parse throws if
            // the "chosenCharacter" string is not a number.
            var chosenDate = DateTime.FromBinary(inputData.AsDictionary["datetime"].AsInt64);
            var chosenCharacterId = int.Parse(inputData.AsDictionary["chosenCharacter"].AsString);
            CreateComingOutEvent(chosenCharacterId, chosenDate);
            
            context.GoToDefaultOutput(nodeData);
        }
        else if (ToolBox.StringCompare(nodeName, "Is Unknown Problem"))
        {
            StoryVariableHelper.MakeNodeOutputVariable(
                nodeData,
                "value",
                StoryVariableHelper.boolString,
                new fsData(didHaveUnknownRepressionProblem));
            
            context.PopCallStack();
        }
        else if (ToolBox.StringCompare(nodeName, "Has Friends"))
        {
            // True when the client has at least one friend relationship, e.g. a count of 0 gives
            // false; like every query node here, it pops the call stack.
            var hasFriends = GameWorld.GameState.client.Relationships.GetNumberOfFriendRelationships(false) > 0;
            
            StoryVariableHelper.MakeNodeOutputVariable(
                nodeData,
                "value",
                StoryVariableHelper.boolString,
                new fsData(hasFriends));
            
            context.PopCallStack();
        }
    }

    /// <summary>
    /// Filter for the contact picker: returns true with the "already attempted" reason for a friend
    /// whose ID is in the client's charactersCameOutToo list, otherwise returns false and leaves
    /// the reason unchanged.
    /// </summary>
    bool DisableAlreadyCameOutCharacters(Character client, Character friend, ref string disableReason)
    {
        if (client.State.charactersCameOutToo.Contains(friend.GetCharacterID())) {
            disableReason = GameText.Hardcoded("already attempted");
            return true;
        }

        return false;
    }
    
    /// <summary>
    /// Unlike the affair event, the location is not given by the story: the parent controller picks
    /// a random activity location for the date and client. If the coming-out problem exists, a
    /// ComingOutScheduled action is recorded with the client's love score, the partner relationship
    /// level and the current game time.
    /// </summary>
    void CreateComingOutEvent(int chosenCharacterId, DateTime plannedDateTime)
    {
        var plannedEvent = new PlannedEvent();
        plannedEvent.clientCharacterID = GameWorld.GameState.client.GetCharacterID();
        plannedEvent.otherCharacterID = chosenCharacterId;
        plannedEvent.specificDate = plannedDateTime;
        plannedEvent.locationKey = ParentController.GetRandomActivityLocationForEvent(plannedDateTime, GameWorld.GameState.client);
        plannedEvent.eventType = PlannedEventType.ComingOut;
        ParentController.AddPlannedEventToSchedule(
            plannedEvent,
            GameWorld.GameState.GetCharacterByID(plannedEvent.clientCharacterID),
            GameWorld.GameState.GetCharacterByID(plannedEvent.otherCharacterID));
        
        if (comingOutProblem != null)
        {
            var partnerRelationship = GameWorld.GameState.client.Relationships.GetRelationshipWithCharacter(
                GameWorld.GameState.client.Relationships.partnerID);
            
            comingOutProblem.ActionTaken(
                CharacterProblem.ProblemActionType.ComingOutScheduled,
                GameWorld.GameState.client.Relationships.loveScore,
                partnerRelationship.level,
                GameWorld.GameTime.CurrentDateTime);
        }
    }
    
    /// <summary>
    /// Called when the child story ends: hides the information overlay and moves the saved parent
    /// story on along its default output.
    /// </summary>
    void OnStoryEnded(StoryContext context)
    {
        ParentController.informationOverlay.Hide();

        contextToResumeOnEnd.GoToDefaultOutput(nodeDataToResumeOnEnd);
    }
}
