using System;
using UnityEngine;

using SQLite4Unity3d;
using Random = UnityEngine.Random;

using Debug = DebugUtils.Debug;
using Object = UnityEngine.Object;

/// <summary>
/// Members are stored by their integer value in DBNode.ObjectType, so reordering or inserting
/// members changes what existing rows mean.
/// </summary>
public enum DBObjectType
{
	User,
	Subject,
	Lesson,
	Section,
	Topic,
	Exercise
}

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

	public DBNode (DBObjectType objectType, string data) : this ((int) objectType, data)
	{
	}

	/// <summary>
	/// Id starts at zero and SQLite assigns it on insert.
	/// </summary>
	[PrimaryKey, AutoIncrement]
	public int Id { get; set; }
	public int ObjectType { get; set; }
	public string Data { get; set; }
}
