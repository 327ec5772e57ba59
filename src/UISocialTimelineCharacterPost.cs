/*
 * A timeline post written by a character: it fills the shared post fields, shows the poster's
 * picture and keeps the poster's ID plus an optional tagged character ID, where 0 means no tag.
 * Taps on the post, on its text or on a link with ID tag1 all lead to ShowCharacterActionScreen,
 * which opens the character overview for a selectable resident.
 */
using DarkTonic.MasterAudio;
using System;
using UnityEngine;
using UnityEngine.UI;

public class UISocialTimelineCharacterPost : UISocialTimelinePost
{
    public UIProfilePicture profilePic;

    [NonSerialized]
    public int characterID;

    [NonSerialized]
    public int taggedCharacterID;

    public void Populate
    (
        UISocialTimeline timeline,
        int characterID,
        string characterName,
        DateTime dateTime,
        string text
    )
    {
        PopulatePost(timeline, characterName, dateTime, text);

        this.characterID = characterID;
        // Each Populate clears the tag, so SetTaggedCharacter has to be called after it.
        this.taggedCharacterID = 0;

        profilePic.Populate(characterID);
    }

    public void SetTaggedCharacter(int characterID)
    {
        this.taggedCharacterID = characterID;
    }

    public void PostButtonPressed()
    {
        ShowCharacterActionScreen(characterID);
    }

    public void ContentTextPressed()
    {
        if (taggedCharacterID != 0)
        {
            ShowCharacterActionScreen(taggedCharacterID);
        }
    }

    public void ShowCharacterActionScreen(int characterID)
    {
        var character = GameWorld.GameState.GetCharacterByID(characterID);
        // With no timeline set, every resident counts as selectable; otherwise the timeline
        // filters by database ID. A resident that cannot be found is not selectable.
        if (socialTimeline == null || (character != null && socialTimeline.IsSelectableCharacter(character.GetDatabaseID())))
        {

            // client is set before the flow change. The sound and the CharacterOverview flow need
            // a KittyvilleSceneRoot above this object, but client is assigned even if none is
            // found.
            if (GameWorld.GameState.DoesCharacterLiveInTown(characterID))
            {
                GameWorld.GameState.client = character;

                var rootScene = GetComponentInParent<KittyvilleSceneRoot>();
                if (rootScene != null)
                {
                    MasterAudio.PlaySoundAndForget("gui_generic_select");
                    rootScene.Flow(KittyvilleSceneFlow.CharacterOverview);
                }
            }
        }
    }

    private void OnLinkTextSelected(string id)
    {
        if (ToolBox.StringCompare(id, "tag1"))
        {
            ShowCharacterActionScreen(taggedCharacterID);
        }
    }
}
