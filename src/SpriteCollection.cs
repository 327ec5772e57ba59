using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Holds a reference to many sprites, useful for building out-of-scene collections.
/// </summary>
public class SpriteCollection : MonoBehaviour 
{	
	/// <summary>
	/// Init is called both from Awake and lazily from lookup, so it must run at most once per
	/// instance.
	/// </summary>
	[System.NonSerialized]
	bool init;

	public Sprite[] sprites;

	readonly Dictionary<string, Sprite> spriteMap = new Dictionary<string, Sprite>();
	
	void Awake()
	{
		Init();
	}


	/// <summary>
	/// Returns null when no sprite has that name. Lookup is case-sensitive.
	/// </summary>
	public Sprite GetSpriteByName(string name)
	{
		Init();

		Sprite sprite = null;

		if(spriteMap.TryGetValue(name, out sprite))
		{
			return sprite;
		}

		return null;
	}


	//fills the sprite dictionary
	void Init()
	{
		if(!init)
		{
			for(int i = 0; i < sprites.Length; i++)
			{
				// Dictionary.Add throws on duplicate sprite names, and a null entry in sprites
				// throws as well.
				spriteMap.Add(sprites[i].name, sprites[i]);
			}

			init = true;
		}
	}

}
