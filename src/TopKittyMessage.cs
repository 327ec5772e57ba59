/*
 * Shows the kitty speech bubble (message text, optional title and expression) and manages its
 * lifecycle. Every show path ends in ShowMessageAndTitle, which fills currentInfo, stores the UI
 * settings and calls Setup to build the visuals and pop the panel in. Setup can start a timed
 * coroutine that enables tap-to-continue. Continue then either advances a multipart or tutorial
 * sequence or hides the panel, marks the tutorial seen and fires the single pending finish
 * callback. Text passes through placeholder replacement and an optional ProcessString hook before
 * display.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class TopKittyMessage : MonoBehaviour
{
	public delegate string ProcessedStringHandler(string inputString);
	public delegate void MessageEventHandler();

    public enum MessageType
    {
        UI,
        Message
    }

	/// <summary>
	/// Local positions for kittyParentRT, chosen by SetPosition from the UI's screen-position
	/// setting.
	/// </summary>
	public static readonly Vector3 TopCenterPosition = new Vector3(0.0f, 222.0f, 0.0f);
	public static readonly Vector3 TopLeftPosition = new Vector3(-200.0f, 222.0f, 0.0f);
	public static readonly Vector3 TopLeftBelowPausePosition = new Vector3(-200.0f, 165.0f, 0.0f);
	public static readonly Vector3 MiddleCenterPosition = new Vector3(0.0f, 20.0f, 0.0f);
	public static readonly Vector3 BottomCenterPosition = new Vector3(0.0f, -180.0f, 0.0f);
	public static readonly Vector3 BottomLeftPosition = new Vector3(-200.0f, -220.0f, 0.0f);

	public static readonly float DefaultTextWidth = 500.0f;

	//Handlers
	public MessageEventHandler MessageFinishedDelegate;
	/// <summary>
	/// Optional hook run after the built-in placeholder replacement, and only on non-empty text.
	/// </summary>
	public ProcessedStringHandler ProcessString;
	/// <summary>
	/// Raised by SendMessageAction with the given name; nothing is sent when unset.
	/// </summary>
	public System.Action<string> onMessageAction;

	public RectTransform kittyParentRT;
	public KittyMessage regularMessage;
    public KittyMessage verticalMessage;
	public KittyMessageGlitzyBubble glitzyBubble;
    public Button backgroundButton;

    /// <summary>
    /// Set only when a tutorial actually starts; Continue marks it seen on the player's tutorial
    /// state and then clears it.
    /// </summary>
    public string CurrentTutorialKey
    {
        get;
        private set;
    }

	private KittyMessageUI currentUI;
	/// <summary>
	/// Key passed to PlayVoice; the keyed ShowMessageAndTitle overload sets it before delegating,
	/// so the inner call must not clear it.
	/// </summary>
	private string voiceOverKey;

    /// <summary>
    /// True only after CanTapTimeout has run; it gates ContinueButtonPressed so early taps are
    /// ignored.
    /// </summary>
    bool canTap = false;

    public HorizontalLayoutGroup layoutGroup;

	private KittyMultipartMessage multipartMessage = new KittyMultipartMessage();
	private KittyMessageInfo currentInfo = new KittyMessageInfo();

	////////////
	//   API  //
	////////////
	public void Hide()
	{
		Hide(false);
	}

	/// <summary>
	/// Drops the pending callback and starts fresh multipart and info objects, abandoning any
	/// sequence in progress.
	/// </summary>
	public void Reset()
	{
		MessageFinishedDelegate = null;
		multipartMessage = new KittyMultipartMessage();
		currentInfo = new KittyMessageInfo();
	}

	//
	// Hide the message
	//
	public void Hide(bool animate)
	{
        // Blocks taps immediately, even while the animated hide is still running.
        canTap = false;

		if (animate)
		{
			// Shrinks the panel to zero over 0.35 s; OnHideComplete deactivates the objects once
			// the tween ends.
			LTDescr tweenDescr = LeanTween.scale(kittyParentRT.gameObject, Vector3.zero, 0.35f);
			tweenDescr.setEase( LeanTweenType.easeInBack );
			tweenDescr.setOnComplete(OnHideComplete);
		}
		else
		{
			SceneToolbox.SetActive(regularMessage.gameObject, false);
			SceneToolbox.SetActive(verticalMessage.gameObject, false);
			
			SceneToolbox.SetActive(gameObject, false);
		}
	}

	public void ShowMessage(string messageText, string expression, KittyMessageUI ui)
	{
		ShowMessageAndTitle( messageText, null, expression, ui, false );
	}

	public void ShowMessage(string key, string messageText, string expression, KittyMessageUI ui)
	{
		ShowMessageAndTitle(key, messageText, null, expression, ui, false);
	}

	public void ShowMessage(string messageText, string expression, KittyMessageUI ui, MessageEventHandler messageFinishedCallback)
	{
		ShowMessageAndTitle( messageText, null, expression, ui, false );
		// The callback is stored after the show, and the show path itself never clears
		// MessageFinishedDelegate.
		MessageFinishedDelegate = messageFinishedCallback;
	}

	public void ShowMessage(string key, string messageText, string expression, KittyMessageUI ui, MessageEventHandler messageFinishedCallback)
	{
		ShowMessageAndTitle(key, messageText, null, expression, ui, false);
		MessageFinishedDelegate = messageFinishedCallback;
	}

	public void ShowTitle(string titleText, string expression, KittyMessageUI ui, bool shouldBeGlitzy = true)
	{
		ShowMessageAndTitle( null, titleText, expression, ui, shouldBeGlitzy );
	}

	public void ShowTitle(string key, string titleText, string expression, KittyMessageUI ui, bool shouldBeGlitzy = true)
	{
        ShowMessageAndTitle( key, null, titleText, expression, ui, shouldBeGlitzy );
    }

    public void ShowTitle(string key, KittyMessageUI ui, MessageType messageType = MessageType.UI, bool shouldBeGlitzy = true)
    {
        string title = GameText.GetString(key);  // So that we hit the cache
        string expression = string.Empty;

        if(messageType == MessageType.UI)
        {
            expression = KittyUIHelper.GetKittyFaceForUIKey( key );
        }
        else if (messageType == MessageType.Message)
        {
            expression = KittyUIHelper.GetKittyFaceForMessageKey( key );
        }

        ShowMessageAndTitle( key, null, title, expression, ui, shouldBeGlitzy );
    }

	public void ShowMessageAndTitle(string messageText, string titleText, string expression, KittyMessageUI ui, bool shouldBeGlitzy = true, bool resetVOKey = true)
	{
        // The keyed overload passes false so the voice key it just set survives into Setup.
        if (resetVOKey)
        {
            voiceOverKey = string.Empty;
        }

		// Clears the previous message's fields so none carry over into this one.
		currentInfo.Reset();
		currentInfo.messageText = messageText;
		currentInfo.expression = expression;
		currentInfo.titleText = titleText;
		currentUI = ui;

		Setup();

        if (shouldBeGlitzy)
        {
            MakeCurrentMessageGlitzy();
        }
	}

	public void ShowMessageAndTitle(string key, string messageText, string titleText, string expression, KittyMessageUI ui, bool shouldBeGlitzy = true)
	{
		voiceOverKey = key;
		ShowMessageAndTitle( messageText, titleText, expression, ui, shouldBeGlitzy, false );
	}

	/// <summary>
	/// Looks up the key in the kitty_comments table and returns whether a comment was shown. A
	/// missing row hides it. Column 1 may hold a visibility rule such as "1/3", which is passed to
	/// ToolBox.ProbabilityCheck as two integers. A value without exactly one slash leaves the
	/// comment visible, and the parts must parse as integers. When nothing is shown, the callback
	/// runs at once so callers can carry on.
	/// </summary>
	public bool ShowComment(string key, KittyMessageUI ui, MessageEventHandler messageFinishedCallback)
	{
		bool visible = true;

		SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("kitty_comments");
		SpreadsheetTableRow row = table.GetRowByKey(key);
		if (row == null)
			visible = false;
		else
		{
			//Visibility perhaps
			string visibilityString = row.GetValueFromColumnIndex(1);
			string[] parts = visibilityString.Split( '/' );

			if (parts.Length == 2)
			{
				if (!ToolBox.ProbabilityCheck( int.Parse(parts[0]), int.Parse(parts[1]) ))
				{
					visible = false;
				}
			}
		}

		if (visible)
		{
			// Column 2 holds the expression; the comment is shown without a title and without the
			// glitzy bubble.
			string expression = row.GetValueFromColumnIndex(2);

			string textKey;
			string voiceKey;

			//Random part
			GetRandomCommentKey( key, out textKey, out voiceKey );

			print( textKey + "  |  " + voiceKey );
			ShowMessageAndTitle(voiceKey, GameText.GetString(textKey), null, expression, ui, false);
			MessageFinishedDelegate = messageFinishedCallback;
		}
		else if (messageFinishedCallback != null)
		{
			messageFinishedCallback();
		}

		return visible;
	}

	public bool ShowComment(string key, KittyMessageUI ui)
	{
		return ShowComment(key, ui, null);
	}

	public void ShowTutorial(string key)
	{
		ShowTutorial(key, null);
	}

	public void ShowTutorial(string key, MessageEventHandler messageFinishedCallback)
	{
		// If the multipart helper does not report InProgress after starting, the callback runs at
		// once and CurrentTutorialKey is left as it was.
		multipartMessage.StartTutorialMessage(key, this);
		if (multipartMessage.InProgress)
		{
			MessageFinishedDelegate = messageFinishedCallback;
            CurrentTutorialKey = key;
		}
		else if (messageFinishedCallback != null)
		{
			messageFinishedCallback.Invoke();
		}
	}

	public void ShowMultipartMessage(string key, string tableName, MessageEventHandler messageFinishedCallback)
	{
		multipartMessage.StartMultipartMessage(key, this, tableName);
		if (multipartMessage.InProgress)
		{
			MessageFinishedDelegate = messageFinishedCallback;
		}
		else if (messageFinishedCallback != null)
		{
			messageFinishedCallback.Invoke();
		}
	}

	public void SendMessageAction(string name)
	{
		if (onMessageAction != null)
		{
			onMessageAction(name);
		}
	}

	/// <summary>
	/// Widens spacing and right padding from Setup's defaults of -10 and 10 to 10 and 30, so the
	/// bubble has room for the glitzy frame attached with the given offsets.
	/// </summary>
	public void MakeCurrentMessageGlitzy()
	{
		layoutGroup.spacing = 10;
		
		layoutGroup.padding.right = 30;

		KittyMessage message = GetKittyMessage();
		glitzyBubble.AttachToSpeechBubble( message.bubbleImageRT, -15.0f, -15.0f, -12.0f, -12.0f );
	}

	//////////////////////
	//   INTERNAL CODE  //
	//////////////////////
	public void Continue()
	{
		// Stop any playing VO on the character (if there was any)
		var voiceOver = Top.Instance.sceneRoot.VocalTools;
		if (voiceOver != null)
		{
			voiceOver.StopKittySFX();
		}
		
		// A true result from ContinueTutorialMessage means the next part has been shown, so the
		// panel stays up and the finish callback waits.
		if (multipartMessage.InProgress && multipartMessage.ContinueTutorialMessage(this))
		{
			return;
		}

		Hide( true );

        if (!string.IsNullOrEmpty( CurrentTutorialKey ))
        {
            GameWorld.GameState.player.tutorial.SetMessageSeen( CurrentTutorialKey );
        }

        CurrentTutorialKey = string.Empty;

		if (MessageFinishedDelegate != null)
		{
			// The callback may start a new message that sets a new callback, so the field is
			// cleared before the call to keep that new one.
			MessageEventHandler finishDelegateCopy = MessageFinishedDelegate;
			MessageFinishedDelegate = null; // Clear prior to the delegate being invoked to prevent cyclical call stacks/recursion
			finishDelegateCopy();
		}
	}

	public void CancelTapToContinue()
	{
		// Stops a pending CanTapTimeout so it cannot turn tapping back on after this cancel.
		StopAllCoroutines();
		
		canTap = false;
		
		KittyMessage currentMessage = GetKittyMessage();
		currentMessage.SetTapToContinueVisible(false);
		
		SceneToolbox.SetActive(backgroundButton.gameObject, false);
	}

	public void ContinueButtonPressed()
	{
		if (canTap)
		{
			Continue();
		}
	}

	public void SetScale(float scale)
	{
		regularMessage.transform.localScale = new Vector3(scale, scale, 1.0f);
		verticalMessage.transform.localScale = new Vector3(scale, scale, 1.0f);
	}

	//
	// Set up all the visuals depending on the contents of currentInfo and currentUI
	//
	private void Setup()
	{
		// Rebuilds the panel from currentInfo and currentUI. currentUI.textWidth is read here, so
		// the UI argument must not be null. Only one of the regular and vertical variants stays
		// active.
		SceneToolbox.SetActive(gameObject, true);

		SetScale( 1.0f );

		KittyMessage currentMessage = GetKittyMessage();

		SceneToolbox.SetActive(regularMessage.gameObject, currentMessage == regularMessage);
		SceneToolbox.SetActive(verticalMessage.gameObject, currentMessage == verticalMessage);

		canTap = false;

		currentMessage.ResetText();
		// Clears any glitzy frame and layout from the previous message; MakeCurrentMessageGlitzy
		// adds them back after Setup when requested.
		glitzyBubble.Detach();
		SceneToolbox.SetActive(glitzyBubble.gameObject, false);
		
		layoutGroup.spacing = -10;

		layoutGroup.padding.right = 10;

		bool speechInBox = currentMessage.ShowSpeechAndTitle(DoStringProcessing(currentInfo.messageText), currentInfo.titleText, currentInfo.expression, currentUI.textWidth);

		// The rest, from the pop-in to the sound, happens only when ShowSpeechAndTitle returns
		// true.
		if ( speechInBox )
		{
			// Cancels a running hide tween, whose completion would otherwise deactivate the panel
			// just shown, before scaling up from zero over 0.55 s.
			LeanTween.cancel( kittyParentRT.gameObject );
			kittyParentRT.transform.localScale = SceneToolbox.UIVec3Zero();
			LTDescr tweenDescr = LeanTween.scale(kittyParentRT.gameObject, SceneToolbox.UIVec3One(), 0.55f);
			tweenDescr.setEase( LeanTweenType.easeOutBack );

			SetPosition(currentUI.position);

			currentMessage.SetTapToContinueVisible(false);
			if (currentUI.tapToContinue)
			{
				// Tapping becomes possible 0.75 s later; the background button is enabled now as
				// the tap target.
				StartCoroutine(CanTapTimeout());
				
				SceneToolbox.SetActive(backgroundButton.gameObject, true);
			}
			else
			{
				SceneToolbox.SetActive(backgroundButton.gameObject, false);
			}

			if (currentUI.hideKitty)
			{
				currentMessage.HideKitty();
			}

			PlayVoice(voiceOverKey, currentInfo.expression);

			DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("gui_kitty_popup");
		}
	}

    void OnTextWidthUpdated()
    {
        // Reapplies the glitzy layout and frame whether or not the current message was shown as
        // glitzy.
        MakeCurrentMessageGlitzy();
    }

	/// <summary>
	/// Random.Range with ints excludes the upper bound, so the roll is 0 to 5. A roll of 0 keeps
	/// the key and 1 to 5 append "a" to "e"; for example, key "intro" with roll 3 gives "introc".
	/// </summary>
	public static string GetRandomCommentKey( string originalKey )
	{
		//Random part
		int randomKeyPart = Random.Range(0, 6);
		string textKey;
		switch (randomKeyPart)
		{
		case 0:
		default:
			textKey = originalKey;
			break;
		case 1:
			textKey = originalKey + "a";
			break;
		case 2:
			textKey = originalKey + "b";
			break;
		case 3:
			textKey = originalKey + "c";
			break;
		case 4:
			textKey = originalKey + "d";
			break;
		case 5:
			textKey = originalKey + "e";
			break;
		}

		return textKey;
	}

	/// <summary>
	/// Same roll, but the voice key is always one letter ahead of the text key. Roll 0 gives text
	/// "intro" and voice "introa"; roll 5 gives "introe" and "introf".
	/// </summary>
	public static void GetRandomCommentKey( string originalKey, out string textKey, out string voiceKey )
	{
		//Random part
		int randomKeyPart = Random.Range(0, 6);
		switch (randomKeyPart)
		{
		case 1:
			textKey = originalKey + "a";
			voiceKey = originalKey + "b";
			break;
		case 2:
			textKey = originalKey + "b";
			voiceKey = originalKey + "c";
			break;
		case 3:
			textKey = originalKey + "c";
			voiceKey = originalKey + "d";
			break;
		case 4:
			textKey = originalKey + "d";
			voiceKey = originalKey + "e";
			break;
		case 5:
			textKey = originalKey + "e";
			voiceKey = originalKey + "f";
			break;
		case 0:
		default:
			textKey = originalKey;
			voiceKey = originalKey + "a";
			break;
		}
	}

	/// <summary>
	/// Enum values not listed here leave the panel where it was. Explicit takes x and y from the UI
	/// and sets z to 0.
	/// </summary>
	private void SetPosition( KittyMessageScreenPosition position )
	{
		switch (position)
		{
		case KittyMessageScreenPosition.TopCenter:
			kittyParentRT.localPosition = TopCenterPosition;
			break;
		case KittyMessageScreenPosition.TopLeft:
			kittyParentRT.localPosition = TopLeftPosition;
			break;
		case KittyMessageScreenPosition.TopLeftBelowPause:
			kittyParentRT.localPosition = TopLeftBelowPausePosition;
			break;
		case KittyMessageScreenPosition.MiddleCenter:
			kittyParentRT.localPosition = MiddleCenterPosition;
			break;
		case KittyMessageScreenPosition.BottomCenter:
			kittyParentRT.localPosition = BottomCenterPosition;
			break;
		case KittyMessageScreenPosition.BottomLeft:
			kittyParentRT.localPosition = BottomLeftPosition;
			break;
		case KittyMessageScreenPosition.Explicit:
			kittyParentRT.localPosition = new Vector3( currentUI.explicitPosition.x, currentUI.explicitPosition.y, 0.0f );
			break;
		}
	}

	/// <summary>
	/// Delay before accepting taps; it also shows the tap-to-continue indicator at the same moment.
	/// </summary>
	private IEnumerator CanTapTimeout()
	{
		yield return new WaitForSeconds(0.75f);
		
		canTap = true;
		
		KittyMessage currentMessage = GetKittyMessage();
		currentMessage.SetTapToContinueVisible(true);
	}

	private void OnHideComplete()
	{
		SceneToolbox.SetActive(regularMessage.gameObject, false);
		SceneToolbox.SetActive(verticalMessage.gameObject, false);
		
		SceneToolbox.SetActive(gameObject, false);
	}

	private KittyMessage GetKittyMessage()
	{
		// With no UI set, the regular, horizontal variant is used.
		if ( currentUI != null && !currentUI.horizontalLayout)
		{
			return verticalMessage;
		}
		
		return regularMessage;
	}

	/// <summary>
	/// Built-in placeholders are replaced first, so the ProcessString hook sees text with those
	/// names already filled in.
	/// </summary>
	private string DoStringProcessing( string text )
	{
		text = ReplaceBasicSymbols( text );

		if (!string.IsNullOrEmpty( text ) && ProcessString != null)
		{
			text = ProcessString( text );
		}

		return text;
	}

	private string ReplaceBasicSymbols( string text )
	{
		// Each placeholder group runs only when its character exists in the game state;
		// placeholders for absent characters stay in the text.
		if (!string.IsNullOrEmpty(text))
		{
			if (GameWorld.GameState.player != null)
			{
				if (!string.IsNullOrEmpty(GameWorld.GameState.player.firstName))
				{
					text = text.Replace("@playerFirstName", GameWorld.GameState.player.firstName);
				}
				else
				{
					// An empty player first name is replaced by the fixed fallback instead.
					text = text.Replace("@playerFirstName", "Player1");
				}
			}
			if (GameWorld.GameState.client != null)
			{
				text = text.Replace("@clientFirstName", GameWorld.GameState.client.firstName);
				// A non-zero genderNumber picks the she/her strings and zero picks he/his/him; the
				// words come from GameText so they are localised.
				text = text.Replace("@clientHeShe", GameWorld.GameState.client.genderNumber != 0 ? GameText.GetString("#shePronoun") : GameText.GetString("#hePronoun"));
				text = text.Replace("@clientHisHer", GameWorld.GameState.client.genderNumber != 0 ? GameText.GetString("#herPronoun") : GameText.GetString("#hisPronoun"));
				text = text.Replace("@clientHimHer", GameWorld.GameState.client.genderNumber != 0 ? GameText.GetString("#herPronoun") : GameText.GetString("#himPronoun"));
			}
			if (GameWorld.GameState.otherCharacter != null)
			{
				text = text.Replace("@friendFirstName", GameWorld.GameState.otherCharacter.firstName);
				text = text.Replace("@friendHeShe", GameWorld.GameState.otherCharacter.genderNumber != 0 ? GameText.GetString("#shePronoun") : GameText.GetString("#hePronoun"));
				text = text.Replace("@friendHisHer", GameWorld.GameState.otherCharacter.genderNumber != 0 ? GameText.GetString("#herPronoun") : GameText.GetString("#hisPronoun"));
				text = text.Replace("@friendHimHer", GameWorld.GameState.otherCharacter.genderNumber != 0 ? GameText.GetString("#herPronoun") : GameText.GetString("#himPronoun"));
			}
			
			text = text.Replace("@townName", GameWorld.GameState.townName);
            // The click/tap wording is replaced last, after all the character placeholders.
            text = KittyUIHelper.ReplaceClickTapStrings(text);

		}
		
		return text;
	}

	private void PlayVoice(string key, string expression)
	{
		// Play VO on the character (or a SFX if that is all that is available)
		if (Top.Instance.sceneRoot != null)
		{
			var voiceOver = Top.Instance.sceneRoot.VocalTools;
			if (voiceOver != null)
			{
				voiceOver.PlayKittyVoice(expression, key);
			}
		}
	}
}
