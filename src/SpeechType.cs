/*
 * Picks a character's voice by weighted random choice. The character's outerTypeNumber sets five
 * counts, a pool gets that many entries of each voice index, and after a shuffle the first entry
 * becomes speechVoice. Pitch is drawn on its own.
 */
using UnityEngine;

public static class SpeechType {
	/// <summary>
	/// These counts are static and are only overwritten inside the matching branch, so an
	/// outerTypeNumber outside 0 to 9 reuses the counts from the previous call.
	/// </summary>
	static int normalProb = 0;
	static int poshProb = 0;
	static int earthyProb = 0;
	static int trendyProb = 0;
	static int nerdyProb = 0;

	/// <summary>
	/// Shared pool, cleared at the start of each call.
	/// </summary>
	static BetterList<int> possibleVoices = new BetterList<int>();

	 public static void CreateSpeechType(Character character){
	 	possibleVoices.Clear ();	
		if (character.outerTypeNumber == 0) 	//Vampire
		{
			 normalProb = 2; poshProb = 0; earthyProb = 2; trendyProb = 1; nerdyProb = 1;
		} else if (character.outerTypeNumber == 1)	//BeachBoy
		{
			 normalProb = 2; poshProb = 2; earthyProb = 1; trendyProb = 0; nerdyProb = 1;
		}
		else if (character.outerTypeNumber == 2)	//Surfer
		{
			 normalProb = 2; poshProb = 1; earthyProb = 2; trendyProb = 1; nerdyProb = 0;
		}
		else if (character.outerTypeNumber == 3)	//Jock
		{
			 normalProb = 2; poshProb = 2; earthyProb = 1; trendyProb = 0; nerdyProb = 1;
		}
		else if (character.outerTypeNumber == 4)	//Nerd
		{
			 normalProb = 2; poshProb = 2; earthyProb = 0; trendyProb = 1; nerdyProb = 1;
		}
		else if (character.outerTypeNumber == 5)	//Retro
		{
			 normalProb = 2; poshProb = 1; earthyProb = 2; trendyProb = 0; nerdyProb = 1;
		}
		else if (character.outerTypeNumber == 6)	//IndieKid
		{
			 normalProb = 2; poshProb = 2; earthyProb = 1; trendyProb = 1; nerdyProb = 0;
		}
		else if (character.outerTypeNumber == 7)	//Wastelander
		{
			 normalProb = 2; poshProb = 1; earthyProb = 1; trendyProb = 2; nerdyProb = 0;
		}
		else if (character.outerTypeNumber == 8)	//Boss
		{
			 normalProb = 2; poshProb = 0; earthyProb = 1; trendyProb = 1; nerdyProb = 2;
		}
		else if (character.outerTypeNumber == 9)	//Ibiza
		{
			 normalProb = 2; poshProb = 1; earthyProb = 0; trendyProb = 2; nerdyProb = 1;
		}

		// Each count adds that many copies of its index, so a voice's chance is its count over the
		// pool size. For outerTypeNumber 0 the pool is 0,0,2,2,3,4, and normal comes up 2 times in
		// 6.
		for (int i = 0; i < normalProb; ++i) {
			possibleVoices.Add(0);	//index 0 is normal
		}
		for (int i = 0; i < poshProb; ++i) {
			possibleVoices.Add(1);	//index 1 is posh
		}
		for (int i = 0; i < earthyProb; ++i) {
			possibleVoices.Add(2);	//index 2 is earthy
		}
		for (int i = 0; i < trendyProb; ++i) {
			possibleVoices.Add(3);	//index 3 is trendy
		}
		for (int i = 0; i < nerdyProb; ++i) {
			possibleVoices.Add(4);	//index 4 is nerdy
		}

		ToolBox.Shuffle<int> (possibleVoices);
		character.speechVoice = possibleVoices[0];
		character.speechPitch = Random.Range (1.0f, 1.15f);
	}

}
