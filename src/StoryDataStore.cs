using System.Collections.Generic;
using FullSerializer;
using UnityEngine;

public class StoryDataStore
{
    /// <summary>
    /// This is for the container that is owned by the player to keep track
    /// of states while playing. So I can decide to turn on or off a story node
    /// based on what the player has done or not on another story.
    /// </summary>
    [fsProperty]
    StoryDataStoreContainer mainContainer = new StoryDataStoreContainer();

    public StoryDataStoreContainer MainContainer { get { return mainContainer; } }

    [fsProperty]
    Dictionary<string, StoryDataStoreContainer> characterContainers = new Dictionary<string, StoryDataStoreContainer>();

    /// <summary>
    /// Creates and stores an empty container for an id on first request, so the result is never
    /// null.
    /// </summary>
    public StoryDataStoreContainer GetCharacterContainer(string characterID)
    {
        StoryDataStoreContainer container = null;

        if (characterContainers.ContainsKey(characterID))
        {
            container = characterContainers[characterID];
        }
        else
        {
            container = new StoryDataStoreContainer();
            characterContainers.Add(characterID, container);
        }

        return container;
    }

    public void RemoveCharacterContainer(string characterID)
    {
        if(characterContainers.ContainsKey(characterID))
        {
            characterContainers.Remove(characterID);
        }
    }
}
