/*
 * Renders a character built from fixed arguments through CharacterVisuals and bakes its object
 * into a SpriteMaker atlas under the name c1. Once SpriteMaker signals that sprites were added,
 * the resulting sprite is shown in resultImage. Pressing A repeats the cycle.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpriteMakerTesting : MonoBehaviour
{
	public CharacterVisuals characterVisuals;
	public Image resultImage;
	public Image copyImage;
	public SpriteMaker spriteMaker;

	private void Start ()
	{
		spriteMaker.DoReset();
		// Subscribed before the first character is generated, so the first atlas addition is also
		// shown.
		spriteMaker.SpritesAddedEvent += OnSpritesAdded;
		GenerateNewRandomCharacter();
	}

	private void Update ()
	{
		if (Input.GetKeyDown(KeyCode.A))
		{
			GenerateNewRandomCharacter();
		}
	}

	private void OnSpritesAdded ()
	{
		// This name must match the filename passed to AddObjectsToAtlas.
		resultImage.sprite = spriteMaker.GetSpriteByName("c1");
		resultImage.SetNativeSize();
	}

	private void GenerateNewRandomCharacter ()
	{
		Character character = Character.Create();
		character.NewSpecificCharacter(1, 0, 2, 1, 1, false);
		characterVisuals.character = character;
		characterVisuals.GenerateCharacter();

		GameObject[] gameObjects = new GameObject[] { characterVisuals.gameObject };
		string[] filenames = new string[] { "c1" };
        
        spriteMaker.AddObjectsToAtlas(gameObjects, filenames, true, 0.7f);
    }
}
