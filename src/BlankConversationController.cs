/*
 * Binds client, friend and the client's partner as story characters. It sets isPartner true when
 * the friend's ID equals the client's partnerID.
 */
using FullSerializer;
using UnityEngine;

public class BlankConversationController : LocationConversationController
{
	protected override void SetupScriptingVariables(StoryContext storyContext, Character client, Character friend)
	{
		base.SetupScriptingVariables(storyContext, client, friend);
		StoryVariableHelper.SetCharacterVariableValue(storyContext, "client", client);
		StoryVariableHelper.SetCharacterVariableValue(storyContext, "friend", friend);
		StoryVariableHelper.SetCharacterVariableValue(storyContext, "partner", GameWorld.GameState.GetCharacterByID(client.Relationships.partnerID));
		storyContext.SetVariable("isPartner", client.Relationships.partnerID == friend.GetCharacterID());
	}
}
