/*
 * Defines a SQLite table row that pairs an integer type code with a string payload.
 */
using System;
using UnityEngine;

using SQLite4Unity3d;
using Random = UnityEngine.Random;

using Object = UnityEngine.Object;

public class DBNode
{
	public DBNode () 
	{
	}

	public DBNode (int objectType, string data) 
	{
		ObjectType = objectType;
		Data = data;
	}

	/// <summary>
	/// Casts the enum to its int value and delegates to the int constructor.
	/// </summary>
	public DBNode (DBObjectType objectType, string data) : this ((int) objectType, data)
	{
	}

	/// <summary>
	/// SQLite assigns Id on insert.
	/// </summary>
	[PrimaryKey, AutoIncrement]
	public int Id { get; set; }
	public int ObjectType { get; set; }
	public string Data { get; set; }
}
