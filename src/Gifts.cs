/*
 * Counts how many of each gift the player owns, keyed by gift string.
 */
using System.Collections.Generic;
using UnityEngine;

public class Gifts  {

	public Dictionary<string, int> ownedGiftsDict = new Dictionary<string, int>();

	public Gifts(){}

	public void AddGift (string key) {

		if (ownedGiftsDict.ContainsKey (key)) {

			ownedGiftsDict [key] += 1;
		} else {

			ownedGiftsDict.Add (key, 1);
		}
	}

	public bool RemoveGift (string key) {

		// Fails without changing anything when the key is absent or its count is already zero; a
		// count that drops to zero keeps its entry.
		if (ownedGiftsDict.ContainsKey (key) && ownedGiftsDict [key] > 0) {

			ownedGiftsDict [key] -= 1;

			return true;
		} 

		return false;
	}
}
