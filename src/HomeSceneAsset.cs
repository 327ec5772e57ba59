/*
 * Holds sprite slots for a home scene asset, each slot matched by an identifier to a renderer that
 * SetupSprite updates.
 */
using System;
using UnityEngine;

[Serializable]
public class HomeSceneAssetSpriteInfo {
	public string identifier;
	public string spriteName;
	public SpriteRenderer spriteRenderer;
}

public class HomeSceneAsset : MonoBehaviour {
	public string identifier;
	public HomeSceneAssetSpriteInfo[] spriteInfo;
	public bool dontResize = false;
	public bool useDynamicSprites = true;

	/// <summary>
	/// The first matching slot always gets the color, but the sprite only when useDynamicSprites is
	/// set.
	/// </summary>
	public void SetupSprite(string identifier, Sprite sprite, Color color) {
		for (int i = 0; i < spriteInfo.Length; i++) {
			if (ToolBox.StringCompare(spriteInfo[i].identifier, identifier)) {
				if (useDynamicSprites) {
					spriteInfo[i].spriteRenderer.sprite = sprite;
				}
				spriteInfo[i].spriteRenderer.color = color;
				break;
			}
		}
	}
}
