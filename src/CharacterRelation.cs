/*
 * Stores a named relative of a character, such as a mum, with its own generated ID, a random first
 * name, the related character's last name and a random timeline image seed. Create is the only way
 * to build one, because the constructor is private.
 */
using UnityEngine;

public class CharacterRelation
{
	/// <summary>
	/// fsProperty lets FullSerializer save these private fields.
	/// </summary>
	[FullSerializer.fsProperty]
	private int id;
	/// <summary>
	/// -1 marks a relation with no database entry, and GetDatabaseID warns on it.
	/// </summary>
	[FullSerializer.fsProperty]
	private int databaseId = -1;

	public string firstName;
	public string lastName;
	public int relatedCharacterID;
	public CharacterRelationType relationType;

	public int timelineImageSeed;

	CharacterRelation()
	{
	}
	public static CharacterRelation Create()
	{
		CharacterRelation c = new CharacterRelation();
		
		// Without a game world the id stays 0, which GetCharacterID later reports as unassigned.
		if (GameWorld.GameState != null)
		{
			c.id = GameWorld.GameState.GenerateID();
		}
		else
		{
			c.id = 0;
		}
		
		return c;
	}

	public void MakeRelatedCharacter(Character relatedCharacter, CharacterRelationType relationType)
	{
		this.relationType 		= relationType;
		relatedCharacterID 	= relatedCharacter.GetCharacterID();
		firstName 			= MakeFirstName(relationType);
		lastName 			= relatedCharacter.lastName;
		timelineImageSeed 	= MakeTimelineImageSeed();
	}

	public string GetDisplayName()
	{
		return firstName + " " + lastName;
	}

	public int GetCharacterID()
	{
		if (id == 0)
		{
			Debug.LogWarning(string.Format("CharacterRelation id is 0 which means it hasn't been assigned to a game world ({0})", GetDisplayName()));
		}
		return id;
	}
	public void SetDatabaseID(int id)
	{
		databaseId = id;
	}
	public int GetDatabaseID()
	{
		if (databaseId == -1)
		{
			Debug.LogWarning(string.Format("CharacterRelation database id is -1 which means it either isn't in the database or has not been setup for this game ({0})", GetDisplayName()));
		}
		return databaseId;
	}

	string MakeFirstName(CharacterRelationType relationType)
	{
		SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("first_names");
		
		// Integer Random.Range excludes Length, so the last row can be picked too. Column 1 is
		// used for Mum and column 0 for any other relation type.
		int index = Random.Range(1, table.arrayData.Length);//1 to skip the column names titles
		int column = 0;
		
		if(relationType == CharacterRelationType.Mum)
		{
			column = 1;
		}
		
		return table.arrayData[index][column];
	}

	int MakeTimelineImageSeed()
	{
		// The upper bound is exclusive, so seeds run from 0 to 1299.
		return Random.Range(0, 1300);
	}
}
