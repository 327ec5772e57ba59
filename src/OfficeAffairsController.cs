/*
 * Runs the office affair conversation as a child story nested inside a parent story. Populate
 * saves the parent's context and node, loads the "office affair convo" story, binds the character
 * variables and starts it. While it runs, PrototypeNodeHandler serves its "prototype" nodes by
 * name, reading or changing the client's affair state in the global game state. Query nodes write
 * a bool "value" output and pop the call stack, while action nodes change state and follow the
 * default output. OnStoryEnded hides the information overlay and resumes the parent, so Populate
 * must have run first to save that parent position.
 */
using System;
using FullSerializer;
using UnityEngine;

public class OfficeAffairsController : MonoBehaviour
{
    /// <summary>
    /// Cached interview controller from this object's parents, filled on the first read of
    /// ParentController.
    /// </summary>
    CharacterInterviewController parentController;

    /// <summary>
    /// Parent story position saved by Populate and resumed by OnStoryEnded; both stay null until
    /// Populate is called.
    /// </summary>
    StoryContext contextToResumeOnEnd;
    fsData nodeDataToResumeOnEnd;
    
    public OfficeAffairsController()
    {
    }
    
    /// <summary>
    /// Searches the parent hierarchy only while the cache is null, so a failed search is repeated
    /// on every later read.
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
        
        var storyContext = new StoryContext();
        storyContext.LoadStory("office affair convo", Top.Instance.StoryManager);
        // The end callback, node handler and variables are all set before Start, so the story
        // begins with them in place.
        storyContext.StoryEnded = OnStoryEnded;
        storyContext.SetProcessNodeHandler("prototype", PrototypeNodeHandler);
        
        SetupScriptingVariables(storyContext);

        storyContext.Start();
    }

    void SetupScriptingVariables(StoryContext storyContext)
    {
        var client = GameWorld.GameState.client;
        // The affair partner comes from the client's affairID and is exposed to the story as
        // "affairPartner", next to "client" and "player".
        var affairCharacter = GameWorld.GameState.GetCharacterByID(client.Relationships.affairID);

        StoryVariableHelper.SetCharacterVariableValue(storyContext, "client", client);
        StoryVariableHelper.SetCharacterVariableValue(storyContext, "player", GameWorld.GameState.player.avatar);
        StoryVariableHelper.SetCharacterVariableValue(
            storyContext,
            "affairPartner",
            affairCharacter);
    }

    /// <summary>
    /// Dispatches on the "node name" string in the node's data dictionary; a name matching no
    /// branch is ignored, so the story is neither popped nor advanced.
    /// </summary>
    void PrototypeNodeHandler(StoryContext context, fsData nodeData, fsData inputData)
    {
        var nodeName = nodeData.AsDictionary["data"].GetDictionaryString("node name");

        // Reports the client's revealedAffair flag as the bool "value" output, then pops the call
        // stack instead of following an output.
        if (ToolBox.StringCompare(nodeName, "Affair Is Revealed")) {
            StoryVariableHelper.MakeNodeOutputVariable(
                nodeData,
                "value",
                StoryVariableHelper.boolString,
                new fsData(GameWorld.GameState.client.Relationships.revealedAffair));
            
            context.PopCallStack();
        }
        else if (ToolBox.StringCompare(nodeName, "Show Information UI")) {
            
            // Fills the information overlay for the client, then points its character changer at
            // the client and the affair partner.
            var affairPartner = GameWorld.GameState.GetCharacterByID(GameWorld.GameState.client.Relationships.affairID);
            ParentController.informationOverlay.Populate(GameWorld.GameState.client);
            ParentController.informationOverlay.characterChanger.Populate(GameWorld.GameState.client, affairPartner);
            
            context.GoToDefaultOutput(nodeData);
        }
        else if (ToolBox.StringCompare(nodeName, "Affair Resolution Planned")) {
            
            // now find affair confrontation events that are planned for the client 
            PlannedEvent plannedEvent = null;
            // Stops at the first planned event whose client ID matches the client and whose type
            // is AffairResolution, e.g. one match among ten events gives true, none gives false.
            for (var i = 0; i < GameWorld.GameState.plannedEvents.Count; i++)
            {
                if (GameWorld.GameState.plannedEvents[i].clientCharacterID == GameWorld.GameState.client.GetCharacterID() &&
                    GameWorld.GameState.plannedEvents[i].eventType == PlannedEventType.AffairResolution) {
                    plannedEvent = GameWorld.GameState.plannedEvents[i];
                    break;
                }
            }

            StoryVariableHelper.MakeNodeOutputVariable(
                nodeData,
                "value",
                StoryVariableHelper.boolString,
                new fsData(plannedEvent != null));
            
            context.PopCallStack();
        }
        else if (ToolBox.StringCompare(nodeName, "Reveal Affair")) {
            
            // Marks the affair revealed on both sides: the client and the affair partner each get
            // revealedAffair set.
            GameWorld.GameState.client.Relationships.revealedAffair = true;

            var affairCharacter = GameWorld.GameState.GetCharacterByID(GameWorld.GameState.client.Relationships.affairID);
            affairCharacter.Relationships.revealedAffair = true;
            
            context.GoToDefaultOutput(nodeData);
        }
        else if (ToolBox.StringCompare(nodeName, "Town Has POI")) {
            // True when at least one activity location is counted in town, e.g. a count of 0 gives
            // false.
            var numberOfPOILocations = LocationHelper.GetNumberOfActivityLocationsInTown(false, true);
            var townHasPOILocation = numberOfPOILocations > 0;

            StoryVariableHelper.MakeNodeOutputVariable(
                nodeData,
                "value",
                StoryVariableHelper.boolString,
                new fsData(townHasPOILocation));
            
            context.PopCallStack();
        }
        else if (ToolBox.StringCompare(nodeName, "Schedule Affair Resolution")) {
            
            // The "datetime" input holds a DateTime in the 64-bit form read by
            // DateTime.FromBinary; "locationKey" is stored unchanged on the event.
            var chosenDate = DateTime.FromBinary(inputData.AsDictionary["datetime"].AsInt64);
            var locationKey = inputData.AsDictionary["locationKey"].AsString;
            
            CreateAffairResolutionEvent(chosenDate, locationKey);
            
            context.GoToDefaultOutput(nodeData);
        }
    }
    
    /// <summary>
    /// Builds an AffairResolution event between the client and the affair partner at the given date
    /// and location, and hands it to the parent controller's schedule with both characters. If the
    /// client has an affair problem, it also records a SpeakWithOtherCharacter action, passing the
    /// client's love score, the level of the relationship with the partner and the current game
    /// time.
    /// </summary>
    void CreateAffairResolutionEvent(DateTime plannedDateTime, string locationKey)
    {
        var plannedEvent = new PlannedEvent();
        plannedEvent.clientCharacterID = GameWorld.GameState.client.GetCharacterID();
        plannedEvent.otherCharacterID = GameWorld.GameState.client.Relationships.affairID;
        plannedEvent.specificDate = plannedDateTime;
        plannedEvent.locationKey = locationKey;
        plannedEvent.eventType = PlannedEventType.AffairResolution;
        ParentController.AddPlannedEventToSchedule(
            plannedEvent,
            GameWorld.GameState.GetCharacterByID(plannedEvent.clientCharacterID),
            GameWorld.GameState.GetCharacterByID(plannedEvent.otherCharacterID));
        
        var affairProblem = GameWorld.GameState.client.Relationships.problems.GetProblemForOpinionType(
            OpinionType.Affair,
            false);
        if (affairProblem != null)
        {
            var partnerRelationship = GameWorld.GameState.client.Relationships.GetRelationshipWithCharacter(
                GameWorld.GameState.client.Relationships.partnerID);
            
            affairProblem.ActionTaken(
                CharacterProblem.ProblemActionType.SpeakWithOtherCharacter,
                GameWorld.GameState.client.Relationships.loveScore,
                partnerRelationship.level,
                GameWorld.GameTime.CurrentDateTime);
        }
    }
    
    /// <summary>
    /// Called when the child story ends: hides the overlay filled by "Show Information UI" and
    /// moves the saved parent story on along its default output.
    /// </summary>
    void OnStoryEnded(StoryContext context)
    {
        ParentController.informationOverlay.Hide();

        contextToResumeOnEnd.GoToDefaultOutput(nodeDataToResumeOnEnd);
    }
}
