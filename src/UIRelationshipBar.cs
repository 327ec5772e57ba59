/*
 * Drives a scrollbar that shows a love score toward another character, beside that character's
 * profile picture. When the portrait sprite is not ready yet, it subscribes to the sprite maker's
 * SpritesAddedEvent and repopulates the picture once the sprite exists, then unsubscribes.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Scrollbar))]
public class UIRelationshipBar : MonoBehaviour {

	/// <summary>
	/// Set by InitWithCharacterAndOther; until then SpritesAddedEvent returns at once, so the
	/// OnEnable call is harmless before init.
	/// </summary>
	private Character otherCharacter;

	private Scrollbar scrollbar;

	[SerializeField] private UIProfilePicture profilePic;

	private void Awake() 
	{
		if (scrollbar == null) 
		{
			scrollbar = GetComponent<Scrollbar>();
		}
	}

	public void InitWithCharacterAndOther(Character character, Character otherCharacter) 
	{
		this.otherCharacter = otherCharacter;

		float defaultLovescore = 0.0f;

		UpdateValue(defaultLovescore);

		Sprite image = CharacterPictureMaker.GetCharacterUIPortrait(otherCharacter.GetCharacterID());

		profilePic.Populate(otherCharacter.GetCharacterID());

		if (image == null) 
		{
			// Removing before adding keeps exactly one subscription even if the bar is initialised
			// again.
			Top.Instance.spriteMaker.SpritesAddedEvent -= SpritesAddedEvent;
			Top.Instance.spriteMaker.SpritesAddedEvent += SpritesAddedEvent;
		}
	}

	public void UpdateValue(float value) 
	{
		if (scrollbar == null) 
		{
			scrollbar = GetComponent<Scrollbar>();
		}
			
		// Clamped, then truncated toward zero by the int cast, so 12.7 is normalised as 12.
		value = Mathf.Clamp(value, Thresholds.VeryBadLoveScore(), Thresholds.PerfectLoveScore());

		float normalizedValue = Thresholds.NormalizeLoveScore((int) value);

		scrollbar.value = normalizedValue;
	}

	public Vector3 GetIndicatorPosition()
	{
		return profilePic.transform.position;
	}

	void OnEnable()
	{
		// Rechecks on each enable, in case sprites were added while the bar was inactive.
		SpritesAddedEvent();
	}

	void OnDestroy()
	{
		if (Top.Instance != null)
		{
			Top.Instance.spriteMaker.SpritesAddedEvent -= SpritesAddedEvent;
		}
	}

	private void SpritesAddedEvent() 
	{ 

		if (otherCharacter == null) return;

		// check whether sprites aren't ready anyway

		Sprite image = CharacterPictureMaker.GetCharacterUIPortrait(otherCharacter.GetCharacterID());

		if (image != null) 
		{
			// don't require any more calls

			profilePic.Populate(otherCharacter.GetCharacterID());
			Top.Instance.spriteMaker.SpritesAddedEvent -= SpritesAddedEvent;
		}

	}
}
