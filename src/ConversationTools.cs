/*
 * Puts dialogue lines on screen as speech or thought bubbles, animates the speaking character and
 * schedules the next button. The DoLine overloads and DoText resolve a speaker name to a
 * ConversationCharacter. Keyed lines read their text through a DialogueAccessor and GameText,
 * while literal lines pass their text straight through. NextButtonPressed hides every bubble and
 * sends "NextLine" to the object given to SetTarget, which drives the following line. The first
 * displayed line raises onConversationStarted once.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ConversationTools : MonoBehaviour
{	
		public delegate string ProcessedStringHandler(string inputString);
		/// <summary>
		/// Optional hook that DialogLine applies to every displayed line; when null the text is
		/// shown unchanged.
		/// </summary>
		public ProcessedStringHandler ProcessDialogString;
		public System.Action onConversationStarted;

		public UISpeechBubble[] speechBubbles;
		public ConversationCharacter[] characters;
		
		public VocalTools vocalTools;		
		public Earpiece clientEarpiece;
		public Button nextButton;
				
		/// <summary>
		/// If no target has been set, pressing next only hides the bubbles and the button.
		/// </summary>
		private GameObject dialogTarget;
		
		private Character speakingCharacter;
		public  Character SpeakingCharacter
		{
				get {return speakingCharacter;}
		}
		
		/// <summary>
		/// Stays false until the first line is shown, and picks the longer delay in ShowNextButton.
		/// </summary>
		private bool conversationStarted;
		
		// DIALOGUE FEEDTHROUGH //
		public void SetTarget(GameObject dialogTarget)
		{
				this.dialogTarget = dialogTarget;
		}
		
		public void NextButtonPressed()
		{
				HideAll();
			
				if(dialogTarget != null)
				{
					// SendMessage uses its default options, so the target must have a NextLine
					// method or Unity logs an error.
					dialogTarget.SendMessage("NextLine");
				}
		}

		public void DoLine(DialogueAccessor accessor, string dialogueHash)
		{
			DoLine(accessor, dialogueHash, true);
		}
		
		public void DoLine(DialogueAccessor accessor, string dialogueHash, bool showNextButton)
		{
				string character 			= null;
				string animationName 		= null;
				string thought 				= null;
				string kittyHash 			= null;

				// If extraction fails, nothing is shown and the conversation does not count as
				// started.
				if(accessor.ExtractInformation(dialogueHash, ref character, ref animationName, ref thought, ref kittyHash))
				{
					DoExtractedLine(dialogueHash, character, animationName, thought, kittyHash, showNextButton);
				}				
		}
	
		public void DoLine(string text, string character, string animationName, string thought, string kittyHash, bool showNextButton)
		{		
				// Unlike the accessor overload, literal text skips the voice-key lookup and
				// GameText.
				ConversationCharacter speakingCharacter = GetCharacterForCharacterName(character);	
				
				if(speakingCharacter != null)
				{
						DoCharacterLine(speakingCharacter, text, animationName, thought, showNextButton);
				}
				else
				{
						DoLineWithoutCharacter(character, text, thought, showNextButton);
				}
		}	
		
		public void DoText(string text, string character, string animationName, bool isSpeech)
		{
			ConversationCharacter conversationCharacter = GetCharacterForCharacterName(character);
			
			// Maps the flag onto the only two values that the line methods display.
			string thought = isSpeech ? "speech" : "thought";
			
			if(conversationCharacter != null)
			{
				DoCharacterLine(conversationCharacter, text, animationName, thought, true);
			}
			else
			{
				DoLineWithoutCharacter(character, text, thought, true);
			}
		}
		
		public void HideAll()
		{
				for(int i = 0; i < speechBubbles.Length; i++)
				{
						SceneToolbox.SetActive(speechBubbles[i].gameObject, false);
				}

				HideNextButton();
		}
		
		// HIDE NEXT BUTTON //
		public void HideNextButton()
		{
				// This cancels a pending ShowNextButton, so a button scheduled for an earlier line
				// cannot reappear after hiding. It also stops every other coroutine on this
				// component.
				StopAllCoroutines();
				SceneToolbox.SetActive(nextButton.gameObject, false);
		}
		
		// PRIVATE STUFF //
		void DoExtractedLine(string dialogHash, string character, string animationName, string thought, string kittyHash, bool showNextButton)
		{				
				ConversationCharacter speakingCharacter = GetCharacterForCharacterName(character);	
				
				// get voiced (or unvoiced) version of string
				
				if(speakingCharacter != null)
				{
						// A voice-specific key is chosen only for a known speaker, and an unknown
						// speaker reads the raw hash.
						dialogHash = DialogueHelper.GetKeyForVoiceType(dialogHash, speakingCharacter.Character.speechVoice);
				}
				
				string textLine = GameText.GetString(dialogHash);

				if(speakingCharacter != null)
				{					
						DoCharacterLine(speakingCharacter, textLine, animationName, thought, showNextButton);
				}
				else
				{
						DoLineWithoutCharacter(character, textLine, thought, showNextButton);
				}
		}
				
		void DoCharacterLine(ConversationCharacter conversationCharacter, string text, string animationName, string thought, bool showNextButton)
		{						
				UISpeechBubble spBubble = GetSpeechBubbleForCharacterName(conversationCharacter.nameIdentifier);

				speakingCharacter = conversationCharacter.Character;
				
				// A thought value other than "speech" or "thought" shows no text but still
				// animates the speaker and schedules the button.
				if(thought == "speech") 		spBubble.Speech(DialogLine(text));
				else if(thought == "thought") 	spBubble.Thought(DialogLine(text));
				
				// play animation
				if(conversationCharacter != null && !string.IsNullOrEmpty(animationName))
				{
					// For example, "wave" becomes "characterAnim_wave", and the same prefixed name
					// also selects the voice clip in AnimCharacter.
					string animName = "characterAnim_" + animationName;
					AnimCharacter(conversationCharacter, animName);
				}
				
				// activate next button
				
				if(showNextButton) 
				{
					StartCoroutine(ShowNextButton());
				}

				if(conversationStarted == false)
				{
					ConversationStarted();
				}
		}
		
		void DoLineWithoutCharacter(string speakerIdentifier, string text, string thought, bool showNextButton)
		{
				UISpeechBubble speechBubble = GetSpeechBubbleForCharacterName(speakerIdentifier);

				// use first bubble if character not known (clients)

				if(speechBubble == null)
				{
						// Unknown speakers fall back to the first bubble, so speechBubbles must
						// not be empty.
						speechBubble = speechBubbles[0];
				}
		
				// set speaking character
				speakingCharacter = null;

				if(thought == "speech") 		speechBubble.Speech(DialogLine(text));
				else if(thought == "thought") 	speechBubble.Thought(DialogLine(text));
				
				// activate next button
				
				if(showNextButton) 
				{
					StartCoroutine(ShowNextButton());
				}
				
				if(conversationStarted == false)
				{
					ConversationStarted();
				}
		}
		
		/// <summary>
		/// Stops any playing clip and plays the named one. It then disables idle variation for the
		/// speaker and enables it for every other character, and finally plays the voice that
		/// matches the same animation name.
		/// </summary>
		void AnimCharacter(ConversationCharacter character, string animationName)
		{
				// stop current animation if still playing
				
				if(character.Anim.Animation.isPlaying) character.Anim.Animation.Stop();
		
				// start selected animation
				character.Anim.Animation.Play(animationName);
		
				// disable ambient vary for talking character
				character.Animator.varyIdleAnimation = false;

				// enable ambient vary for all other characters
				
				for(int i = 0; i < characters.Length; i++)
				{
						if(characters[i] != character)
						{
								characters[i].Animator.varyIdleAnimation = true;
						}
				}
				
				vocalTools.PlayCharacterVoice(character.Character, animationName);
		}

		// return processed dialog string
		
		string DialogLine(string text)
		{
				if(ProcessDialogString != null)
				{
						text = ProcessDialogString(text);
				}
				
				return text;
		}

		IEnumerator ShowNextButton()
		{
				// On the first line this check runs before ConversationStarted sets the flag,
				// because StartCoroutine runs up to the first yield right away. So the first line
				// waits 1s and later lines wait 0.25s.
				if(!conversationStarted)
				{
						yield return new WaitForSeconds(1.0f);
				}
				else
				{
						yield return new WaitForSeconds(0.25f);
				}

				SceneToolbox.SetActive(nextButton.gameObject, true);
		}
		
		UISpeechBubble GetSpeechBubbleForCharacterName(string characterName)
		{
				for(int i = 0; i < speechBubbles.Length; i++)
				{
						if(ToolBox.StringCompare(speechBubbles[i].nameIdentifier, characterName))
						{
								return speechBubbles[i];
						}
				}
				
				// error
				Debug.LogError(string.Format("No speech bubble for character - {0}", characterName));
				return null;
		}
		
		public ConversationCharacter GetCharacterForCharacterName(string characterName)
		{
				for(int i = 0; i < characters.Length; i++)
				{
						if(ToolBox.StringCompare(characters[i].nameIdentifier, characterName))
						{
								return characters[i];
						}
				}
				
				// An unmatched "player" returns null without logging, so player lines go through
				// DoLineWithoutCharacter with no SpeakingCharacter.
				if(!ToolBox.StringCompare(characterName, "player"))
				{
						Debug.LogError(string.Format("No conversation character for character - {0}", characterName));
				}
				
				return null;
		}
		
		void ConversationStarted()
		{
			if(onConversationStarted != null)
			{
				onConversationStarted();	
			}
			
			// The flag is set after the callback, so a handler that reads it still sees false.
			conversationStarted = true;
		}
}
