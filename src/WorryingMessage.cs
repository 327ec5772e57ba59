/*
 * Builds a sender's worried message: a randomly chosen worry line, plus a second line when an
 * event was cancelled, with the player's first name filled in. The text is built on the first
 * GetText call and cached.
 */
using System;
using System.Text;
using UnityEngine;
using FullSerializer;

public class WorryingMessage : PrivateMessage
{
	bool cancelledEvent;

	public WorryingMessage ()
	{
	}

	public void Create (Character sender, bool cancelledEvent, DateTime dateTime)
	{
		senderCharacterID = sender.GetCharacterID ();
		messageSendDateTime = dateTime;
		this.cancelledEvent = cancelledEvent;
	}

	public override string GetText ()
	{
		if (cachedText == null) {
			MakeMessageText ();
		}
		return cachedText;
	}

	void MakeMessageText ()
	{
		Character sender = GameWorld.GameState.GetCharacterByID (senderCharacterID);

		StringBuilder sb = new StringBuilder ();

		// Range(0, 8) excludes 8, so the key runs from "#worryingMessage01" to
		// "#worryingMessage08".
		string worryingSentenceKey = "#worryingMessage0" + (UnityEngine.Random.Range (0, 8) + 1);

		sb.AppendLine (DialogueHelper.GetStringForVoiceType (worryingSentenceKey, sender.speechVoice));

		if (cancelledEvent) {
			string cancelledEventSentenceKey = 
				"#cancelledEvent0" + (UnityEngine.Random.Range (0, 0) + 1);

			sb.AppendLine (DialogueHelper.GetStringForVoiceType (cancelledEventSentenceKey, sender.speechVoice));
		}

		ReplaceText (sb, sender);

		cachedText = sb.ToString ();
	}

	/// <summary>
	/// Only the player's first name placeholder is filled; other placeholders stay as written.
	/// </summary>
	void ReplaceText (StringBuilder sb, Character sender)
	{
		sb.Replace ("@playerFirstName", GameWorld.GameState.player.firstName);
	}
}
