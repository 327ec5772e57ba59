/*
 * Holds named StatGroups and raises change events after each update. A "master" group is created
 * in the constructor and used whenever no group name is given. Update calls create a missing group
 * on demand, while reads of an unknown group return zero without creating it. Changes to the
 * master group fire onMasterGroupStatChanged; changes to any other group fire onGroupStatChanged
 * with the group name.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using FullSerializer;

public class Stats 
{
	[fsProperty]
	private Dictionary<string, StatGroup> statGroupDict = new Dictionary<string, StatGroup>();
	/// <summary>
	/// Filled lazily from the "master" dictionary entry the first time MasterStatGroup is read.
	/// </summary>
	private StatGroup masterStatGroup;
	
	public Action<StatGroup, string> onMasterGroupStatChanged;
	public Action<string, StatGroup, string> onGroupStatChanged;
	
	public Stats()
	{
		statGroupDict.Add("master", new StatGroup());
	}
	
	private StatGroup MasterStatGroup
	{
		get 
		{ 
			if(masterStatGroup == null)
			{
				masterStatGroup = statGroupDict["master"];
			}
			return masterStatGroup; 
		}
	}
	
	public void UpdateStat(string statID, string groupName = null)
	{
		UpdateStat(statID, 1, groupName);
	}
	
	public void UpdateStat(string statID, int amount, string groupName = null)
	{
		StatGroup group = GetStatGroup(groupName);
		
		group.UpdateStat(statID, amount);
		
		// This is a reference comparison. A null or empty groupName resolves to the master group,
		// so the master event fires and the group event does not.
		if(group == MasterStatGroup)
		{
			if(onMasterGroupStatChanged != null)
			{
				onMasterGroupStatChanged(group, statID);
			}
		}
		else
		{
			if(onGroupStatChanged != null)
			{
				onGroupStatChanged(groupName, group, statID);
			}
		}
	}

	public void UpdateStat(string statID, float amount, string groupName = null)
	{
		StatGroup group = GetStatGroup(groupName);
		
		group.UpdateStat(statID, amount);
		
		if(group == MasterStatGroup)
		{
			if(onMasterGroupStatChanged != null)
			{
				onMasterGroupStatChanged(group, statID);
			}
		}
		else
		{
			if(onGroupStatChanged != null)
			{
				onGroupStatChanged(groupName, group, statID);
			}
		}
	}

	public int GetIntStatValue(string statID, string groupName = null)
	{
		StatGroup group = MasterStatGroup;
		
		if(!string.IsNullOrEmpty(groupName))
		{
			// Unlike GetStatGroup, an unknown name here returns 0 and leaves the dictionary
			// untouched.
			if(statGroupDict.ContainsKey(groupName))
			{
				group = statGroupDict[groupName];
			}
			else
			{
				group = null;
			}
		}
		
		if(group != null)
		{
			return group.GetIntStat(statID);
		}
		return 0;
	}

	public float GetFloatStatValue(string statID, string groupName = null)
	{
		StatGroup group = MasterStatGroup;
		
		if(!string.IsNullOrEmpty(groupName))
		{
			if(statGroupDict.ContainsKey(groupName))
			{
				group = statGroupDict[groupName];
			}
			else
			{
				group = null;
			}
		}
		
		if(group != null)
		{
			return group.GetFloatStat(statID);
		}
		return 0;
	}
	
	public void ClearStatGroup(string groupName)
	{
		// Goes through GetStatGroup, so an unknown name creates an empty group and a null or empty
		// name clears the master group.
		StatGroup group = GetStatGroup(groupName);
		
		if(group != null)
		{
			group.Clear();
		}
	}
	
	public StatGroup GetStatGroup(string groupName)
	{
		StatGroup group = MasterStatGroup;
		
		if(!string.IsNullOrEmpty(groupName))
		{
			if(!statGroupDict.ContainsKey(groupName))
			{
				group = new StatGroup();
				statGroupDict.Add(groupName, group);
			}
			else
			{
				group = statGroupDict[groupName];
			}
		}
		return group;
	}
}
