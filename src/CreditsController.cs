/*
 * Builds and plays a sideways-scrolling credits sequence from the JSON resource Data/credits.
 * Populate loads the entry list and the character definitions and chooses the scroll speed.
 * StartAnimation then runs a timed intro, after which StartNextItem walks the list. Each entry's
 * handler calls StartNextItem again, either at once, after a delay, from an intro callback, or
 * once a credit has room to scroll. Credit entries become pooled scroll items tracked in
 * activeObjectsList, which CreditsScrollItem empties as items leave. When the list runs out,
 * onLastCredit fires at once and onCreditsFinished fires once every active item is gone.
 */
using UnityEngine;
using FullSerializer;
using DarkTonic.MasterAudio;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;

public class CreditsController : MonoBehaviour
{
	public System.Action onCreditsFinished;
	public System.Action onLastCredit;
	public RectTransform creditsRootRT;
	public GameObject scrollItemPrefab;
	public GameObject sectionHeaderPrefab;
	public GameObject sectionHeaderSmallPrefab;
	public GameObject namePrefab;
	public GameObject personExtraInfoPrefab;
	public float textScrollSpeedRegular = 10f;
	public float textScrollSpeedEndOfGame = 10f;
	public float defaultDistanceBetweenCredits = 1200f;
	public CreditsScrollItem logosScrollItem;
	public CanvasGroup valteLinCanvasGroup;
	public UnityEngine.UI.Image gameLogo;
	public TextMeshProUGUI thanksForPlayingText;
	public AnimationCollection characterAnimationCollection;
	public CharacterVisuals[] characterVisualsArray;
	public float startPositionX;
	public float endPositionX;

	/// <summary>
	/// True outside the end-of-game run. In that case showCharacter, delay and intro entries are
	/// skipped, and only credit entries take time.
	/// </summary>
	private bool useSimpleActionsOnly = false;
	private float scrollSpeed;
	/// <summary>
	/// The top-level "items" array of the credits JSON. itemIndex is the next entry that
	/// StartNextItem will read.
	/// </summary>
	private fsData itemsData;
	private int itemIndex;
	/// <summary>
	/// Credit scroll items still on screen. WaitForEndOfCreditsCoroutine waits until this list is
	/// empty.
	/// </summary>
	private BetterList<GameObject> activeObjectsList = new BetterList<GameObject> ();
	/// <summary>
	/// Filled from Data/credit_characters, keyed by each entry's "key". showCharacter entries look
	/// characters up here.
	/// </summary>
	private Dictionary<string, Character> characterDict = new Dictionary<string, Character> ();
	/// <summary>
	/// The credit most recently set scrolling, used to space the next credit. It stays null until
	/// the first credit starts.
	/// </summary>
	private RectTransform lastScrollItemRT = null;

	/// <summary>
	/// Must run before StartAnimation, because it fills itemsData, characterDict and scrollSpeed.
	/// </summary>
	public void Populate ()
	{
		TextAsset textAsset = (TextAsset)Resources.Load ("Data/credits");
		fsData json = fsJsonParser.Parse (textAsset.text);
		itemsData = json.AsDictionary ["items"];

		fsSerializer serializer = new fsSerializer ();
		
		textAsset = (TextAsset)Resources.Load ("Data/credit_characters");
		fsData charJson = fsJsonParser.Parse (textAsset.text);
		for (int i = 0; i < charJson.AsList.Count; i++) {
			fsData itemData = charJson.AsList [i];
			string key = itemData.GetDictionaryString ("key");
			fsData data = itemData.AsDictionary ["data"];
			Character character = new Character ();
			// Entries that fail to deserialize are left out of characterDict. Keys must be unique,
			// because Dictionary.Add throws on a duplicate.
			if (serializer.TryDeserialize<Character> (data, ref character).Succeeded) {
				characterDict.Add (key, character);
			}
		}

		// Hides every visuals slot and gives each one the shared clips, so ShowCharacter can take
		// any inactive slot and play a clip by name.
		for (int i = 0; i < characterVisualsArray.Length; i++) {
			SceneToolbox.SetActive (characterVisualsArray [i].gameObject, false);
			CharacterAnimation anim = characterVisualsArray [i].GetComponentInChildren<CharacterAnimation> ();
			anim.AddAnimations (characterAnimationCollection.animationList);
		}

		// The intro elements start fully transparent so that IntroAnimation can fade them in.
		valteLinCanvasGroup.alpha = 0f;
		gameLogo.color = new Color (1f, 1f, 1f, 0f);

		SceneToolbox.SetActive (thanksForPlayingText.gameObject, false);

		CreditsSceneRoot sceneRoot = Top.Instance.sceneRoot as CreditsSceneRoot;
		// The current scene root must be a CreditsSceneRoot, because the cast result is used
		// without a check.
		if (!sceneRoot.isEndOfGame) {
			thanksForPlayingText.text = "Thanks for watching the credits!";
			scrollSpeed = textScrollSpeedRegular;
		} else {
			scrollSpeed = textScrollSpeedEndOfGame;
		}

		useSimpleActionsOnly = !sceneRoot.isEndOfGame;
	}

	/// <summary>
	/// Called by CreditsScrollItem when an item passes its end point. Objects not in the list are
	/// ignored.
	/// </summary>
	public void RemoveActiveItem (GameObject go)
	{
		if (activeObjectsList.Contains (go)) {
			activeObjectsList.Remove (go);
		}
	}

	public void StartAnimation ()
	{
		StartCoroutine (IntroAnimation ());
	}

	/// <summary>
	/// Timeline: 0.25 s wait; 0.5 s canvas fade plus a 1 s hold; 0.5 s logo fade plus a 1 s hold;
	/// then the logos item scrolls, and 2 s later the first list entry starts, about 5.25 s in.
	/// </summary>
	private IEnumerator IntroAnimation ()
	{
		yield return new WaitForSeconds (0.25f);
		LTDescr tween = TweenHelper.TweenAlpha (valteLinCanvasGroup, 0f, 1f, 0.5f);
		yield return new WaitForSeconds (tween.time + 1f);

		tween = LeanTween.alpha (gameLogo.rectTransform, 1f, 0.5f);
		yield return new WaitForSeconds (tween.time + 1f);

		// This end value is passed as is, while StartItem converts its end point to world space
		// before calling Scroll.
		logosScrollItem.Scroll (scrollSpeed, endPositionX - 900f);
		yield return new WaitForSeconds (2f);

		StartNextItem ();
	}

	/// <summary>
	/// itemIndex advances before the entry is handled, so each entry runs once. Past the end,
	/// onLastCredit fires straight away, while credits may still be on screen.
	/// </summary>
	private void StartNextItem ()
	{
		if (itemIndex < itemsData.AsList.Count) {
			SetupItemData (itemsData.AsList [itemIndex++]);
		} else {
			EndCredits ();
			if (onLastCredit != null) {
				onLastCredit ();
			}
		}
	}

	/// <summary>
	/// Dispatches on "type". A credit continues only once StartItem has made room for it.
	/// showCharacter continues at once while the character plays in parallel. delay and intro
	/// continue later in the full run. A type matching none of these calls nothing further, so no
	/// later entry runs.
	/// </summary>
	private void SetupItemData (fsData itemData)
	{
		string type = itemData.GetDictionaryString ("type");

		if (ToolBox.StringCompare (type, "credit")) {
			GameObject scrollItemGO = ObjectPool.Instantiate (scrollItemPrefab.gameObject, creditsRootRT);
			activeObjectsList.Add (scrollItemGO);
		
			// This local shadows the itemsData field and holds this credit's text lines.
			fsData itemsData = itemData.AsDictionary ["items"];
			for (int i = 0; i < itemsData.AsList.Count; i++) {
				SetupTextCreditObjectFromData (itemsData.AsList [i], scrollItemGO);
			}
			
			// distanceToLast overrides the gap this credit keeps from the previous one; for
			// example, 600 instead of the default 1200.
			float distanceToNextCredit = defaultDistanceBetweenCredits;
			if (itemData.AsDictionary.ContainsKey ("distanceToLast")) {
				fsData distanceData = itemData.AsDictionary ["distanceToLast"];
				distanceToNextCredit = GetNumberAsFloat (distanceData);
			}

			StartCoroutine (StartItem (scrollItemGO, distanceToNextCredit));
		} else if (ToolBox.StringCompare (type, "showCharacter")) {
			if (!useSimpleActionsOnly) {
				string key = itemData.GetDictionaryString ("key");
				float delay = GetNumberAsFloat (itemData.AsDictionary ["delay"]);
				float duration = GetNumberAsFloat (itemData.AsDictionary ["duration"]);
				string position = string.Empty;
				if (itemData.AsDictionary.ContainsKey ("position")) {
					position = itemData.GetDictionaryString ("position");
				}

				StartCoroutine (ShowCharacter (key, delay, duration,
				                               itemData.GetDictionaryString ("expression"),
				                               itemData.GetDictionaryString ("animation"),
				                               position));
			}
			// Runs whether or not the character is shown, so a skipped entry costs no time.
			StartNextItem ();
		} else if (ToolBox.StringCompare (type, "delay")) {
			if (!useSimpleActionsOnly) {
				float delay = GetNumberAsFloat (itemData.AsDictionary ["delay"]);
				// The next entry is triggered by the callback once the delay has passed.
				CoroutineUtils.AfterGameSecondsCoroutine (delay, StartNextItem);
			} else {
				StartNextItem ();
			}
		} else if (ToolBox.StringCompare (type, "intro")) {
			if (!useSimpleActionsOnly) {
				CreditsSceneRoot sceneRoot = Top.Instance.sceneRoot as CreditsSceneRoot;
				// The next entry starts only when the background intro calls back.
				sceneRoot.creditsBackground.DoIntro (StartNextItem);
			} else {
				StartNextItem ();
			}
		}
	}

	/// <summary>
	/// Unrecognised types create no object, and their text is ignored.
	/// </summary>
	private void SetupTextCreditObjectFromData (fsData itemData, GameObject parent)
	{
		string type = itemData.GetDictionaryString ("type");

		GameObject objGO = null;

		if (ToolBox.StringCompare (type, "name")) {
			objGO = ObjectPool.Instantiate (namePrefab.gameObject, parent.transform);
		} else if (ToolBox.StringCompare (type, "header")) {
			objGO = ObjectPool.Instantiate (sectionHeaderPrefab.gameObject, parent.transform);
		} else if (ToolBox.StringCompare (type, "headerSmall")) {
			objGO = ObjectPool.Instantiate (sectionHeaderSmallPrefab.gameObject, parent.transform);
		} else if (ToolBox.StringCompare (type, "extraInfo")) {
			objGO = ObjectPool.Instantiate (personExtraInfoPrefab.gameObject, parent.transform);
		}
		
		// Set text
		if (objGO != null) {
			TextMeshProUGUI text = objGO.GetComponent<TextMeshProUGUI> ();
		
			string textStr = itemData.GetDictionaryString ("text");
			text.text = textStr;
		}
	}

	/// <summary>
	/// Parks the item far outside the view and waits two fixed-update steps before reading its rect
	/// width, so the new child texts have been in place for those steps before sizing.
	/// </summary>
	private IEnumerator StartItem (GameObject scrollItemGO, float distanceToNextCredit)
	{
		scrollItemGO.transform.localPosition = new Vector3 (10000f, 10000f, 0f);
		yield return new WaitForFixedUpdate ();
		yield return new WaitForFixedUpdate ();
		
		RectTransform itemRT = scrollItemGO.GetComponent<RectTransform> ();
		
		// The left edge starts 10 units right of startPositionX; for example, width 400 and
		// startPositionX 1000 put the centre at 1210. The end point puts the right edge at
		// endPositionX and is converted to world space, because CreditsScrollItem compares world
		// x.
		scrollItemGO.transform.localPosition = new Vector3 (startPositionX + itemRT.rect.width / 2f + 10f, 0f, 0f);
		Vector3 endPos = new Vector3 (endPositionX - itemRT.rect.width / 2f, 0f, 0f);
		Vector3 endPosWorld = creditsRootRT.localToWorldMatrix.MultiplyPoint (endPos);

		CreditsScrollItem scrollItem = scrollItemGO.GetComponent<CreditsScrollItem> ();
		
		// Wait until there is room to scroll it in
		if (lastScrollItemRT != null) {
			// The gap is this item's left edge minus the previous item's right edge. The previous
			// item keeps moving while this polls every 0.1 s. For example, with the left edge at
			// 1010 and a needed gap of 1200, it waits until the previous right edge reaches -190.
			float distanceBetweenItems = itemRT.localPosition.x - itemRT.rect.width / 2f -
				(lastScrollItemRT.localPosition.x + lastScrollItemRT.rect.width / 2f);
			// distanceToNextCredit is defined on the item (could be distanceToLast)
			while (distanceBetweenItems < distanceToNextCredit) {
				yield return new WaitForSeconds (0.1f);
				distanceBetweenItems = itemRT.localPosition.x - itemRT.rect.width / 2f -
				(lastScrollItemRT.localPosition.x + lastScrollItemRT.rect.width / 2f);
			}
		}

		scrollItem.Scroll (scrollSpeed, endPosWorld.x);
		lastScrollItemRT = itemRT;

		// The next entry starts only after this credit begins scrolling, so credits launch one at
		// a time.
		StartNextItem ();
	}

	/// <summary>
	/// Runs alongside the list. After the delay it fills a free slot, pops it in over 0.5 s, plays
	/// characterAnim_ plus anim for duration seconds, then shrinks it over 0.5 s and hides it,
	/// which frees the slot again.
	/// </summary>
	private IEnumerator ShowCharacter (string key, float delay, float duration, string expression, string anim, string position)
	{
		yield return new WaitForSeconds (delay);
		
		Character character = characterDict [key];
		CharacterVisuals visuals = characterVisualsArray [GetFreeCharacterVisualsIndex ()];
		visuals.gameObject.transform.localScale = Vector3.one;
		SceneToolbox.SetActive (visuals.gameObject, true);

		visuals.character = character;
		visuals.GenerateCharacter ();

		// A value other than left or right keeps the slot's previous local position, while an
		// empty value centres it.
		if (!string.IsNullOrEmpty (position)) {
			if (ToolBox.StringCompare (position, "left")) {
				visuals.transform.localPosition = new Vector3 (-2.45f, 0f);
			} else if (ToolBox.StringCompare (position, "right")) {
				visuals.transform.localPosition = new Vector3 (2.45f, 0f);
			}
		} else {
			visuals.transform.localPosition = Vector3.zero;
		}
		
		CharacterAnimation charAnimation = visuals.GetComponentInChildren<CharacterAnimation> ();
		charAnimation.ExpressionChange (expression);

		// Scale is one while the character is generated, then zeroed so the pop-in tween grows
		// from nothing.
		visuals.gameObject.transform.localScale = Vector3.zero;
		LTDescr tween = LeanTween.scale (visuals.gameObject, Vector3.one, 0.5f);
		tween.setEaseOutBack ();

		yield return new WaitForSeconds (0.5f);

		if (charAnimation.Animation.isPlaying) {
			charAnimation.Animation.Stop ();
		}
		
		string fullAnimName = "characterAnim_" + anim;
		charAnimation.Animation.Play (fullAnimName);

		yield return new WaitForSeconds (duration);
		
		tween = LeanTween.scale (visuals.gameObject, Vector3.zero, 0.5f);
		tween.setEaseInBack ();

		yield return new WaitForSeconds (0.5f);
		SceneToolbox.SetActive (visuals.gameObject, false);
	}

	private void EndCredits ()
	{
		StartCoroutine (WaitForEndOfCreditsCoroutine ());
	}

	/// <summary>
	/// Polls every 0.1 s until all credit items have scrolled away.
	/// </summary>
	private IEnumerator WaitForEndOfCreditsCoroutine ()
	{
		while (activeObjectsList.Count > 0) {
			yield return new WaitForSeconds (0.1f);
		}
		
		SceneToolbox.SetActive (thanksForPlayingText.gameObject, true);
		TweenHelper.TweenAlpha (thanksForPlayingText, 0f, 1f, 0.5f);

		if (onCreditsFinished != null) {
			onCreditsFinished ();
		}
	}

	/// <summary>
	/// JSON whole numbers arrive as Int64, so both number forms are accepted; 1200 and 1200.0 both
	/// give 1200f.
	/// </summary>
	private float GetNumberAsFloat (fsData numberData)
	{
		if (numberData.IsDouble) {
			return (float)numberData.AsDouble;
		} else {
			return numberData.AsInt64;
		}
	}

	/// <summary>
	/// Returns the first inactive slot. When all slots are busy it falls back to slot 0, which the
	/// new character then takes over.
	/// </summary>
	private int GetFreeCharacterVisualsIndex ()
	{
		for (int i = 0; i < characterVisualsArray.Length; i++) {
			if (!characterVisualsArray [i].gameObject.activeSelf) {
				return i;
			}
		}
		return 0;
	}
}
