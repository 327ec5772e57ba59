using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a character's portrait over a backing tinted from their favourite color, plus a mood face
/// picked from their love score.
/// </summary>
public class UIProfilePicture : MonoBehaviour {

	public Image backingImage;
	public Image characterImage;
	public UIImage emoticonImage;

	private int characterID;

	public void Populate(int characterID) 
	{
		// Only a change of character forces a new portrait; repopulating the same ID keeps the
		// current sprite.
		bool forceUpdate = this.characterID != characterID;

		this.characterID = characterID;

		RefreshImage(forceUpdate);
	}

	private void UpdateBackingImage(Character character) 
	{
		Color baseColor = CharacterPersonalityHelper.GetFavouriteColor(character);
		
		// convert base color to HSV and change S and V values to make it a more or less constant background color

		float h = 0.0f, s = 0.0f, v = 0.0f;

		// Only the brightness is raised, to at least 0.8; hue and saturation are kept, so dark
		// favourite colors still give a light backing.
		ToolBox.RGBToHSV(baseColor.r, baseColor.g, baseColor.b, ref h, ref s, ref v);

		// adjust S and V values (0 black - 1 white)
		if(v < 0.8f) 
		{
			v = 0.8f;
		}
		
		// convert back to Color32
		backingImage.color = ToolBox.HSVToColor(h, s, v);
	}

	private void RefreshImage(bool forceUpdate) 
	{
		Character character = GameWorld.GameState.GetCharacterByID(characterID);

		if(character != null) 
		{
			if(characterImage != null)
			{
				// A portrait may not be ready yet; a null sprite is retried on every refresh and
				// from Update.
				if(characterImage.sprite == null || forceUpdate)
				{
					characterImage.sprite = CharacterPictureMaker.GetCharacterUIPortrait(character.GetCharacterID());
				}
			}

			UpdateBackingImage(character);

			if(emoticonImage != null)
			{
				if(character.Relationships != null)
				{
					UpdateEmoticon(character.Relationships.loveScore);
				}
				else
				{
					// Characters without relationship data show no mood face rather than a stale
					// one.
					SceneToolbox.SetActive(emoticonImage.gameObject, false);
				}
			}
		} 
		else 
		{
			if(characterImage != null)
			{
				characterImage.sprite = null;
			}
		}
	}

	/// <summary>
	/// Checked from the highest threshold down, so each score gets the first band it reaches;
	/// anything below the bad threshold shows the angriest face.
	/// </summary>
	private void UpdateEmoticon(float value)
	{
		SceneToolbox.SetActive(emoticonImage.gameObject, true);

		if(value >= Thresholds.VeryGoodLoveScore()) 
		{
			emoticonImage.ChangeSprite("happy_2");
		} else if (value >= Thresholds.GoodLoveScore()) 
		{
			emoticonImage.ChangeSprite("happy_1");
		} else if (value >= Thresholds.NormalLoveScore()) 
		{
			emoticonImage.ChangeSprite("neutral");
		} else if (value >= Thresholds.BadLoveScore()) 
		{
			emoticonImage.ChangeSprite("angry_1");
		}
		else 
		{
			emoticonImage.ChangeSprite("angry_2");
		}
	}

	/// <summary>
	/// Polls every frame while the sprite is null, so a portrait that finishes loading late still
	/// appears.
	/// </summary>
	void Update() // used to reload the png after the import finished, if it has finished later
	{
		if(characterImage != null && characterImage.sprite == null) 
		{
			RefreshImage(false);
		}
	}

	void OnEnable()
	{
		RefreshImage(false);
	}
}
