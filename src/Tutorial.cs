using System.Collections;
using UnityEngine;
using FullSerializer;

/// <summary>
/// Keeps a state per tutorial message key; saved through FullSerializer.
/// </summary>
public class Tutorial 
{
	/// <summary>
	/// Global switch: while set, every message reads as seen, but flags are still reported.
	/// </summary>
	public static bool supressTutorials = false;
	
	[fsProperty]
	private Hashtable hashtable = new Hashtable();
	
	public Tutorial() 
	{
	}
	
	public void Setup()
	{
		hashtable.Clear();	
	}
	
	public void SetMessageSeen (string key)
	{
		if(!hashtable.ContainsKey(key))
		{
			hashtable.Add(key, TutorialState.Seen);	
		}
		else
		{
			hashtable[key] = TutorialState.Seen;	
		}
	}
	
	/// <summary>
	/// An unknown key counts as not seen; a flagged key also counts as not seen.
	/// </summary>
	public bool HasSeenMessage(string key)
	{
		if(supressTutorials)
		{
			return true;	
		}
		
		if(hashtable.ContainsKey(key))
		{
			Debug.Log(key + " - " + (TutorialState)hashtable[key]);
			return (TutorialState)hashtable[key] == TutorialState.Seen;
		}
		return false;	
	}
	
	//This methods are associated with events that happen straight after each other. 
	//The first message will be played and flagged, the message associated with the 
	//second event will be played when the first message is dismissed.
	public void SetMessageFlagged (string key)
	{
		if(!hashtable.ContainsKey(key))
		{
			hashtable.Add(key, TutorialState.Flagged);
		}
		else
		{
			hashtable[key] = TutorialState.Flagged;	
		}
		
	}
	
	public bool IsMessageFlagged(string key)
	{
		if(hashtable.ContainsKey(key))
		{
			return (TutorialState)hashtable[key] == TutorialState.Flagged;
		}
		return false;
	}
	
	/// <summary>
	/// Gives null, not an empty list, when nothing is flagged, so callers must check for null.
	/// </summary>
	public BetterList<string> GetFlaggedMessageList()
	{
		BetterList<string> flaggedMessageList = null;
		//go through the hashtable and get all the flagged messages
		foreach(DictionaryEntry item in hashtable)
		{
			TutorialState state = (TutorialState)item.Value;
			
			if(state == TutorialState.Flagged)
			{
				if(flaggedMessageList == null)
				{
					flaggedMessageList = new BetterList<string>();	
				}
				flaggedMessageList.Add(item.Key as string);
			}
		}
		
		return flaggedMessageList;
	}
	

	
	public void Reset()
	{
		Setup();	
	}
}
