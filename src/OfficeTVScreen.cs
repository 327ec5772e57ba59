/*
 * Drives an office TV that shows one of eight sprites, named "screen1" to "screen8", at random.
 * Awake decides once whether the TV is on. OnEnable and OnDisable start and stop a coroutine that
 * changes the picture every 5 to 10 seconds, with a half-second black gap between pictures. A
 * short history of shown screens keeps recent ones from repeating.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
public class OfficeTVScreen : MonoBehaviour
{
	private const int numberOfScreens = 8;
	public SpriteRenderer screenSprite;
	public SpriteCollection screenSpriteCollection;
	private Coroutine coroutine;
	private BetterList<int> screensAlreadyShown = new BetterList<int>();
	private bool screenIsOn = true;

	private void Awake()
	{
		// When ProbabilityCheck(1, 4) succeeds, the TV stays off and its object is deactivated;
		// OnEnable then never starts the coroutine.
		screenIsOn = !ToolBox.ProbabilityCheck(1, 4);
		if (screenIsOn)
		{
			SceneToolbox.SetActive(base.gameObject, true);
		}
		else
		{
			SceneToolbox.SetActive(base.gameObject, false);
		}
	}

	private IEnumerator ShowTVCoroutine()
	{
		ShowRandomScreen();
		while (true)
		{
			yield return new WaitForSeconds(UnityEngine.Random.Range(5f, 10f));
			screenSprite.color = Color.black;
			yield return new WaitForSeconds(0.5f);
			ShowRandomScreen();
			// Clearing after more than four entries means the history holds at most five screens,
			// so only the last few pictures are avoided.
			if (screensAlreadyShown.Count > 4)
			{
				screensAlreadyShown.Clear();
			}
		}
	}

	private void ShowRandomScreen()
	{
		// Range(0, numberOfScreens) yields 0 to 7, so screenNumber is 1 to 8.
		int screenNumber = UnityEngine.Random.Range(0, numberOfScreens) + 1;
		// Clearing once all eight have been seen keeps the reroll loop below from running forever.
		if (screensAlreadyShown.Count >= numberOfScreens)
		{
			screensAlreadyShown.Clear();
		}
		while (screensAlreadyShown.Contains(screenNumber))
		{
			screenNumber = UnityEngine.Random.Range(0, numberOfScreens) + 1;
		}
		string name = "screen" + screenNumber;
		screenSprite.sprite = screenSpriteCollection.GetSpriteByName(name);
		screenSprite.color = Color.white;
		screensAlreadyShown.Add(screenNumber);
	}

	private void OnDisable()
	{
		if (coroutine != null)
		{
			StopCoroutine(coroutine);
			coroutine = null;
		}
	}

	private void OnEnable()
	{
		if (screenIsOn)
		{
			coroutine = StartCoroutine(ShowTVCoroutine());
		}
	}
}
