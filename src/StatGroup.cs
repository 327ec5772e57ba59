/*
 * Keeps a serialized map from stat ID to a boxed int or float and lets callers add to or read
 * those numbers by type. The overload used for a stat's first UpdateStat fixes its type. Later
 * updates or reads of the other type log an error and either leave the value unchanged or return
 * zero.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using FullSerializer;

public class StatGroup
{
	[fsProperty]
	private Dictionary<string, object> statDict = new Dictionary<string, object>();
	
	public void UpdateStat(string statID, int amount)
	{
		// Example: UpdateStat("x", 2) then UpdateStat("x", 3) stores 5; a later float UpdateStat
		// on "x" logs an error and keeps 5.
		if(!statDict.ContainsKey(statID))
		{
			statDict.Add(statID, amount);
		}
		else
		{
			Type valueType = GetStatValueType(statDict[statID]);
			if(valueType == typeof(int))
			{
				int currentValue = (int)statDict[statID];
				currentValue += amount;
				statDict[statID] = currentValue;
			}
			else
			{
				Debug.LogError("Trying to update int stat with incorrect value. Type is " + valueType.ToString());
			}
		}
	}
	
	public void UpdateStat(string statID, float amount)
	{
		if(!statDict.ContainsKey(statID))
		{
			statDict.Add(statID, amount);
		}
		else
		{
			Type valueType = GetStatValueType(statDict[statID]);
			if(valueType == typeof(float))
			{
				float currentValue = (float)statDict[statID];
				currentValue += amount;
				statDict[statID] = currentValue;
			}
			else
			{
				Debug.LogError("Trying to update float stat with incorrect value. Type is " + valueType.ToString());
			}
		}
	}
	
	public int GetIntStat(string statID)
	{
		if(statDict.ContainsKey(statID))
		{
			Type valueType = GetStatValueType(statDict[statID]);
			if(valueType == typeof(int))
			{
				return (int)statDict[statID];	
			}
			else
			{
				Debug.LogError("Trying to get int stat of the wrong type. Type is " + valueType.ToString());
			}
		}
		// A missing stat and a type mismatch both read as zero, so callers cannot tell either
		// apart from a real zero.
		return 0;
	}
	
	public float GetFloatStat(string statID)
	{
		if(statDict.ContainsKey(statID))
		{
			Type valueType = GetStatValueType(statDict[statID]);
			if(valueType == typeof(float))
			{
				return (float)statDict[statID];	
			}
			else
			{
				Debug.LogError("Trying to get float stat of the wrong type. Type is " + valueType.ToString());
			}
		}
		return 0f;
	}
	
	public void Clear()
	{
		statDict.Clear();
	}
	
	private Type GetStatValueType(object value)
	{
		if(value is int)
		{
			return typeof(int);
		}
		
		if(value is float)
		{
			return typeof(float);
		}
		// Any boxed type other than int or float yields null.
		return null;
	}
}
