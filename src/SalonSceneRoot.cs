/*
 * Hosts the salon scene and applies a confirmed salon change to the player's client. On load it
 * sets the controller's confirm screen to Confirm mode, routes confirmations to
 * OnSalonScreenConfirm and populates the controller for the global client. A confirmation replaces
 * the client's appearance with the clone's and flags the partner to rebuild discussion topics. If
 * the changed look was already discussed with someone, the topic is reopened and Kitty announces
 * it. ProcessKittyChatTopicString fills that message's placeholders and stays installed until
 * OnKittyChatTopicMessagedFinished clears it.
 */
using System.Collections.Generic;
using UnityEngine;

// ======================================================================
public class SalonSceneRoot : SceneRoot
{
    // ==================================================================
    // Data
    // ==================================================================
    public SalonScreenController salonScreenController;
    public GameObject backgroundGO;
    public GameObject foregroundGO;

    // ==================================================================
    // Functions
    // ==================================================================
    /// ----------------------------------------------------------------------------------
    /// IsLoaded
    /// ----------------------------------------------------------------------------------
    public override bool IsLoaded()
    {
        // Reports ready unconditionally; this root tracks no loading state.
        return true;
    }

    /// ----------------------------------------------------------------------------------
    /// SceneLoaded
    /// ----------------------------------------------------------------------------------
    public override void SceneLoaded(int flow)
    {
        // Populate below runs with its defaults, so the controller edits GameState.client in
        // normal mode rather than a planning mannequin.
        salonScreenController.confirmScreen.Mode = SalonConfirmScreen.ScreenMode.Confirm;
        salonScreenController.confirmScreen.onConfirm = OnSalonScreenConfirm;
        salonScreenController.Populate();
    }

    /// ----------------------------------------------------------------------------------
    /// ShowScene
    /// ----------------------------------------------------------------------------------
    public void ShowScene(bool show)
    {
        SceneToolbox.SetActive(backgroundGO, show);
        SceneToolbox.SetActive(foregroundGO, show);
    }

    /// ----------------------------------------------------------------------------------
    /// PreSceneChange
    /// ----------------------------------------------------------------------------------
    public override void PreSceneChange()
    {
        // Refresh all the character's photos
        Top.Instance.characterPictureMaker.MakeCharacterUIPortraits();
    }

    /// ----------------------------------------------------------------------------------
    /// OnSalonScreenConfirm
    /// ----------------------------------------------------------------------------------
    void OnSalonScreenConfirm(Character characterClone)
    {
        // The clone holds the look the player picked; it is deep-copied into the client's
        // appearance, which is passed by ref as the copy target.
        CharacterAppearance characterAppearance = GameWorld.GameState.client.Appearance;
        Cloner.DeepCopy(characterClone.Appearance, ref characterAppearance);

        // Stored on the client so ProcessKittyChatTopicString can later pick the matching
        // appearance name.
        AppearanceStyle style = salonScreenController.confirmScreen.CurrentStyle;
        GameWorld.GameState.client.Appearance.lastChangedAppearanceStyle = style;

        // Flags the partner's side of the partner relationship so its discussion topics are
        // rebuilt.
        Character otherCharacter = GameWorld.GameState.GetCharacterByID(GameWorld.GameState.client.Relationships.partnerID);
        otherCharacter.Relationships.PartnerRelationship.rebuildDiscussionTopics = true;

        // Maps the style to its chat topic name; hair colour and any other style leave the topic
        // empty.
        string topic = string.Empty;
        switch (style)
        {
            case AppearanceStyle.Hairstyle:
                topic = "hairstyle";
                break;
            case AppearanceStyle.Facial:
                topic = "facial";
                break;
            case AppearanceStyle.Outfit:
                topic = "clothes";
                break;
        }

        // Update the visuals
        salonScreenController.UpdateCharacterVisuals(true);

        // Go to home
        salonScreenController.GoToHomeScreen();

        // Is there a conversation to be had?
        if (RemoveDiscussedAppearanceTopic(topic))
        {
            // The home screen is shown before this because GoToHomeScreen runs HideAll, which
            // hides Kitty; showing the message afterwards keeps it visible. The processor is
            // installed before ShowMessage so the text's placeholders get replaced.
            Top.Instance.Kitty.ProcessString = ProcessKittyChatTopicString;
            Top.Instance.Kitty.ShowMessage("#kittyChatAppearanceReadded", GameText.GetString("#kittyChatAppearanceReadded"), KittyUIHelper.GetKittyFaceForMessageKey("#kittyChatAppearanceReadded"), KittyMessageUI.MakeDefault(), OnKittyChatTopicMessagedFinished);
        }
    }

    /// ----------------------------------------------------------------------------------
    /// RemoveDiscussedAppearanceTopic
    /// ----------------------------------------------------------------------------------
    bool RemoveDiscussedAppearanceTopic(string topicStr)
    {
        // Client's character
        BetterList<CharacterRelationship> itRel = GameWorld.GameState.client.Relationships.GetListOfRelationships();
        // Stops at the first relationship that lists the topic, so only one pair is reopened per
        // call; returns false when none lists it.
        for (int index = 0; index < itRel.Count; index++)
        {
            if (itRel[index].topicsDiscussedInChat.Contains(topicStr))
            {
                // The topic is cleared on both sides: here from the client's record, below from
                // the other character's record of the client.
                itRel[index].topicsDiscussedInChat.Remove(topicStr);

                Character characterInRelation = GameWorld.GameState.GetCharacterByID(itRel[index].characterID);
                // If the other character can't be found, only the client's side is cleared, yet
                // the method still returns true.
                if (characterInRelation != null)
                {
                    CharacterRelationship myRelationship = characterInRelation.Relationships.GetRelationshipWithCharacter(GameWorld.GameState.client.GetCharacterID());
                    myRelationship.topicsDiscussedInChat.Remove(topicStr);
                }
                return true;
            }
        }
        return false;
    }

    /// ----------------------------------------------------------------------------------
    /// ProcessKittyChatTopicString
    /// ----------------------------------------------------------------------------------
    string ProcessKittyChatTopicString(string text)
    {
        // Process the text
        text = DialogueHelper.ReplaceStringPronouns(0, GameWorld.GameState.client, text, true);
        text = text.Replace("@clientFirstName", GameWorld.GameState.client.firstName);

        string textKey = string.Empty;
        AppearanceStyle lastChangedAppearanceStyle = GameWorld.GameState.client.Appearance.lastChangedAppearanceStyle;
        // Uses the style saved by OnSalonScreenConfirm; only hairstyle, facial and outfit map to a
        // conversation-name key.
        switch (lastChangedAppearanceStyle)
        {
            case AppearanceStyle.Hairstyle:
                textKey = "#convname02";
                break;
            case AppearanceStyle.Facial:
                textKey = "#convname01";
                break;
            case AppearanceStyle.Outfit:
                textKey = "#convname03";
                break;
        }

        // With no key, any @appearance placeholder is left in the text unchanged.
        if (string.IsNullOrEmpty(textKey) == false)
        {
            // The looked-up name is lowercased with invariant culture, so the result does not
            // depend on the device locale.
            string appearanceName = GameText.GetString(textKey);
            appearanceName = appearanceName.ToLowerInvariant();
            text = text.Replace("@appearance", appearanceName);
        }

        return text;
    }

    /// ----------------------------------------------------------------------------------
    /// OnKittyChatTopicMessagedFinished
    /// ----------------------------------------------------------------------------------
    void OnKittyChatTopicMessagedFinished()
    {
        // Runs when Kitty's message ends; clearing the processor keeps this substitution off later
        // Kitty messages.
        Top.Instance.Kitty.ProcessString = null;
    }
}
