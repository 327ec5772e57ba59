/*
 * Base for conversations with the character at a place of interest. Init resolves the character at
 * the client's scheduled location for the current hour, makes it the game state's other character
 * and loads voice lines when a KittyVOLoader is present. SetupScriptingVariables exposes the
 * client, the client's partner found by partner ID, and that NPC to the story as character
 * variables.
 */
using UnityEngine;

public abstract class NPCPanicConversationController : PanicConversationController
{
    public bool playerCanEarnGift;

    /// <summary>
    /// Set in Init and read in SetupScriptingVariables, so Init has to run first.
    /// </summary>
    private Character npcCharacter;

    public override void Init()
    {
        base.Init();

        ScheduleActivity sc = GameWorld.GameState.client.schedule.Today.GetScheduleActivityForHour(GameWorld.GameTime.CurrentHour);
        npcCharacter = GameWorld.GameState.GetPlaceOfInterestCharacter(sc.location);
        // Subclasses and other systems reading otherCharacter see this NPC after Init.
        GameWorld.GameState.otherCharacter = npcCharacter;

        KittyVOLoader kittyVO = GetComponent<KittyVOLoader>();
        if (kittyVO != null)
        {
            kittyVO.LoadVO();
        }
    }

    protected override void SetupScriptingVariables(StoryContext storyContext, Character client, Character friend)
    {
        base.SetupScriptingVariables(storyContext, client, friend);
        StoryVariableHelper.SetCharacterVariableValue(storyContext, "client", client);
        // The partner is looked up through the client's partnerID at the moment the variables are
        // set up.
        StoryVariableHelper.SetCharacterVariableValue(storyContext, "partner", GameWorld.GameState.GetCharacterByID(client.Relationships.partnerID));
        StoryVariableHelper.SetCharacterVariableValue(storyContext, "npc", npcCharacter);
    }

    protected override void OnStoryEnded(StoryContext context)
    {
        base.OnStoryEnded(context);
    }
}
