/*
 * Holds one game ID in a class that Unity can serialize.
 */
using UnityEngine;
using System;

[System.Serializable]
public class DBUserData
{
	public int gameID;

	public DBUserData()
	{
	}
}
