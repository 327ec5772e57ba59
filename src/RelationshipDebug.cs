/*
 * Keeps a static record of relationship changes for each character, keyed by character ID, that
 * can be packed into save data and restored. Each owner holds a list of relationships, one per
 * subject character, and each relationship holds timestamped changes. MakeSaveData first sorts
 * every change list by time, then hands the same dictionary to the save object; LoadData replaces
 * the dictionary with the loaded one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public static class RelationshipDebug
{
    public class RelationshipDebugSaveData
    {
        public Dictionary<int, DebugRelationshipCharacter> characterDict = new Dictionary<int, DebugRelationshipCharacter>();
    }

    /// <summary>
    /// Shared by reference with save data: MakeSaveData passes this instance out, and LoadData
    /// swaps in the loaded one, so anything still holding the old dictionary won't see entries
    /// added afterwards.
    /// </summary>
    public static Dictionary<int, DebugRelationshipCharacter> characterDict = new Dictionary<int, DebugRelationshipCharacter>();

    public static void OnBeforeSerialize()
    {
        SortRelationshipTimes();
    }

    public static void SortRelationshipTimes()
    {
        foreach(KeyValuePair<int, DebugRelationshipCharacter> character in characterDict)
        {
            character.Value.SortRelationshipTimes();
        }
    }

    public static void AddRelationshipChange(Character character, Character otherCharacter, DateTime dateTime)
    {
    }

    /// <summary>
    /// Returns null when the owner has no record. Otherwise it returns the matching relationship or
    /// creates a new one; a new one is appended to the owner's list when the subject is not null,
    /// so later calls find it.
    /// </summary>
    public static DebugRelationship GetRelationshipWithCharacter(Character relationshipOwner, Character relationshipSubject)
    {
        if (!characterDict.ContainsKey(relationshipOwner.GetCharacterID()))
        {
            return null;
        }

        DebugRelationshipCharacter debugCharacter = characterDict[relationshipOwner.GetCharacterID()];

        for (int i =  0; i < debugCharacter.relationships.size; i++)
        {
            if(debugCharacter.relationships[i].characterID == relationshipSubject.GetCharacterID())
            {
                return debugCharacter.relationships[i];
            }
        }

        DebugRelationship relationship = new DebugRelationship();

        if (relationshipSubject != null)
        {
            relationship.characterID = relationshipSubject.GetCharacterID();
            debugCharacter.relationships.Add(relationship);
        }

        return relationship;
    }

    public static BetterList<DebugRelationshipCharacter> GetCharacters()
    {
        BetterList<DebugRelationshipCharacter> items = new BetterList<DebugRelationshipCharacter>();

        // Skips records whose character no longer resolves in the game state or has no
        // Relationships.
        foreach (DebugRelationshipCharacter debugCharacters in characterDict.Values)
        {
            Character character = GameWorld.GameState.GetCharacterByID(debugCharacters.characterID);
            if (character != null && character.Relationships != null)
            {
                items.Add(debugCharacters);
            }
        }

        return items;
    }

    public static RelationshipDebugSaveData MakeSaveData()
    {
        OnBeforeSerialize();

        RelationshipDebugSaveData data = new RelationshipDebugSaveData()
        {
            characterDict = RelationshipDebug.characterDict,
        };

        return data;
    }

    public static void LoadData(RelationshipDebugSaveData saveData)
    {
        if (saveData != null)
        {
            RelationshipDebug.characterDict = saveData.characterDict;
        }
    }

    public static void Clear()
    {
        characterDict.Clear();
    }

}

public class DebugRelationshipCharacter
{
    public string characterName;
    public int characterID;

    public BetterList<DebugRelationship> relationships = new BetterList<DebugRelationship>();

    public void SortRelationshipTimes()
    {
        for (int i = 0; i < relationships.size; i++)
        {
            // Orders each relationship's changes oldest first by timestamp.
            relationships[i].changes.Sort((a, b) => a.dateTime.CompareTo(b.dateTime));
        }
    }
}

public class DebugRelationship
{
    public int characterID;
    public BetterList<DebugRelationshipChange> changes = new BetterList<DebugRelationshipChange>();
}


public class DebugRelationshipChange
{
    public int score;
    public int level;
    public string relationshipType;
    public DateTime dateTime;
}
