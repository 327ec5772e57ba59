/*
 * Character portraits for the UI are rendered into the sprite maker's atlas, one sprite per
 * character ID, and fetched back by that ID. MakeCharacterUIPortraits gathers the IDs of couples,
 * old couples, temporary characters and place-of-interest characters. It then has the sprite maker
 * render one shared CharacterVisuals instance under each ID, with
 * ConfigureCharacterUIPortraitForNextCharacter as the callback that rebuilds it for each named
 * character.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterPictureMaker : MonoBehaviour
{
	public CharacterVisuals characterPortraitPrefab;
	public GameObject characterParentGO;
	public Sprite kittyProfileImage;
	public SpriteMakerCropRect cropRect;

	int characterIndex;
	CharacterVisuals characterPortraitInstance;

	public CharacterPictureMaker()
	{
	}

	public static Sprite GetCharacterUIPortrait(int characterID)
	{
		// The kitty uses a fixed sprite instead of an atlas entry.
		if (characterID == GameWorld.GameState.kitty.GetCharacterID())
		{
			return Top.Instance.characterPictureMaker.kittyProfileImage;
		}

		// Sprites are named by the decimal character ID, matching the names passed to the atlas
		// build.
		return Top.Instance.spriteMaker.GetSpriteByName(characterID.ToString());
	}

	public void MakeCharacterUIPortraits()
	{
		characterIndex = 0;
		// The array is sized exactly for the four groups: each couple fills two slots and every
		// other character fills one.
		string[] names = new string[GameWorld.GameState.couples.size * 2 + GameWorld.GameState.oldCouples.size * 2 + GameWorld.GameState.temporaryCharacters.size + GameWorld.GameState.placeOfInterestCharacters.Count];

		int n = 0;
		for (int r = 0; r < GameWorld.GameState.couples.size; r++)
		{
			names[n++] = GameWorld.GameState.couples[r].character1.GetCharacterID().ToString();
			names[n++] = GameWorld.GameState.couples[r].character2.GetCharacterID().ToString();
		}
		for (int r = 0; r < GameWorld.GameState.oldCouples.size; r++)
		{
			names[n++] = GameWorld.GameState.oldCouples[r].character1.GetCharacterID().ToString();
			names[n++] = GameWorld.GameState.oldCouples[r].character2.GetCharacterID().ToString();
		}
		for (int i = 0; i < GameWorld.GameState.temporaryCharacters.size; i++)
		{
			names[n++] = GameWorld.GameState.temporaryCharacters[i].GetCharacterID().ToString();
		}
		foreach (KeyValuePair<string, Character> c in GameWorld.GameState.placeOfInterestCharacters)
		{
			names[n++] = c.Value.GetCharacterID().ToString();
		}

		// One portrait instance is created on the first call and reused on later calls. The crop
		// rect is moved under it so that it follows the portrait.
		if (characterPortraitInstance == null)
		{
			GameObject portraitObject = GameObject.Instantiate(characterPortraitPrefab.gameObject);
			portraitObject.SetParent(characterParentGO, false);
			portraitObject.SetActive(true);
			portraitObject.transform.localPosition = Vector3.zero;
			portraitObject.transform.localScale = Vector3.one;
			characterPortraitInstance = portraitObject.GetComponent<CharacterVisuals>();
			cropRect.gameObject.SetParent(portraitObject, false);
		}


		Top.Instance.spriteMaker.DoReset();
		Top.Instance.spriteMaker.AddObjectToAtlasWithMultipleConfigurations(characterPortraitInstance.gameObject, names, true, 0.35f, ConfigureCharacterUIPortraitForNextCharacter);
	}

	void ConfigureCharacterUIPortraitForNextCharacter(GameObject go, string assetName)
	{
		// The asset name is the ID string built in MakeCharacterUIPortraits, so parsing it back
		// yields the character to draw.
		int characterID = int.Parse(assetName);
		Character c = GameWorld.GameState.GetCharacterByID(characterID);

		CharacterVisuals cv = go.GetComponent<CharacterVisuals>();
		cv.character = c;
		cv.GenerateCharacter();

		characterIndex++;
	}
}
