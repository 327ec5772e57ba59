using UnityEngine;
using System.Collections;

/// <summary>
/// Renders objects through renderCamera into currentRTex, then packs cropped pieces into one atlas
/// row by row from the top-left, one item per frame pair.
/// </summary>
public class SpriteMaker : MonoBehaviour 
{
	public delegate void ConfigurationHandler(GameObject go, string assetName);

	public delegate void EventHandler();

	public event EventHandler SpritesAddedEvent;

	public Transform worldTransformParent;
	public Canvas canvasParent;

	public Texture2D atlasTexture;

	int nextPositionY = 0;
	int currentRowHeight = 0;
	
	public Camera renderCamera;
	public RenderTexture currentRTex;
	public Texture2D currentRTexAsTex2D;

	int textureSize = 1024;

	BetterList<Sprite> spriteList = new BetterList<Sprite>();
	
	int nextPositionX = 1;
	int spacing = 5;

	public void DoReset()
	{
		DoReset(textureSize);
	}

	/// <summary>
	/// Destroys every sprite made so far. The atlas is kept only if its width already matches the
	/// new size.
	/// </summary>
	public void DoReset(int textureSize)
	{
		this.textureSize = textureSize;

		for(int i = spriteList.size - 1; i >= 0; i--)
		{
			Destroy(spriteList[i]);
		}
		spriteList.Clear();

		if(atlasTexture != null && atlasTexture.width != textureSize)
		{
			RemoveAtlasTexture();
		}
		if(atlasTexture == null)
		{
			atlasTexture = new Texture2D(textureSize, textureSize, TextureFormat.ARGB32, false);
			atlasTexture.name = "Sprite Maker Atlas";
			ClearAtlasTexture();
		}

		if(currentRTexAsTex2D == null)
		{
			// currentRTex must be assigned before the first reset because the readback texture
			// copies its size.
			currentRTexAsTex2D = new Texture2D(currentRTex.width, currentRTex.height, TextureFormat.ARGB32, false);
			currentRTexAsTex2D.name = "Sprite Maker Render Tex";
		}


		// Layout restarts at spacing on both axes. Row wraps restart at x 0.
		nextPositionX = spacing;
		nextPositionY = spacing;
		currentRowHeight = 0;
	}

	public void RemoveAtlasTexture()
	{
		if(atlasTexture != null)
		{
			Destroy(atlasTexture);
			atlasTexture = null;
		}
	}

	public void RemoveRenderTexture()
	{
		if(currentRTexAsTex2D != null)
		{
			Destroy(currentRTexAsTex2D);
			currentRTexAsTex2D = null;
		}
	}

	public void UpdateAtlasTexture()
	{
		atlasTexture.Apply();
	}

	/// <summary>
	/// Fills the atlas in 64-pixel blocks, so textureSize must be a multiple of 64 or the last
	/// block goes past the edge.
	/// </summary>
	public void ClearAtlasTexture()
	{
	 	Color32 fillColor = new Color32(0, 0, 0, 0);
	 	
	 	byte blockSize = 64;
	 	
	 	Color32[] colors = new Color32[blockSize * blockSize]; 
	 	for(int i = 0; i < colors.Length; i++)
	 	{ 
	 		colors[i] = fillColor; 
	 	}
	 	for (int y = 0; y < textureSize; y += blockSize)
	 	{
	 		for (int x = 0; x < textureSize; x += blockSize)
	 		{
	 			atlasTexture.SetPixels32(x, y, blockSize, blockSize, colors);	
	 		}
	 	}
	}





	/// <summary>
	/// objectArray and assetNames are paired by index, so assetNames must be at least as long.
	/// </summary>
	public void AddObjectsToAtlas(GameObject[] objectArray, string[] assetNames, bool autoUpdateTexture = false, float scale = 1)
	{
		SceneToolbox.SetActive(gameObject, true);

		//wait until all the previous sprite making is done, then clear the parents
		StopAllCoroutines();
		ClearChildObjectsFromParents();
		
		//then start the new sprite making routine
		StartCoroutine(RunLoop(objectArray, assetNames, autoUpdateTexture, scale));
	}

	public void AddObjectToAtlasWithMultipleConfigurations(GameObject go, 
		string[] assetNames, 
		bool autoUpdateTexture = false, 
		float scale = 1, 
		ConfigurationHandler handler = null)
	{
		SceneToolbox.SetActive(gameObject, true);

		//wait until all the previous sprite making is done, then clear the parents
		StopAllCoroutines();
		ClearChildObjectsFromParents();
		
		//then start the new sprite making routine
		StartCoroutine(RunLoopForSingleObjectWithConfigurations(go, assetNames, autoUpdateTexture, scale, handler));
	}

	public Sprite GetSpriteByName(string name)
	{
		for(int i = 0; i < spriteList.size; i++)
		{

			if(ToolBox.StringCompare(name, spriteList[i].name))
			{
				return spriteList[i];
			}
		}
		return null;
	}

	IEnumerator RunLoop(GameObject[] objectArray, string[] assetNames, bool autoUpdateTexture, float scale)
	{
		for(int i = 0; i < objectArray.Length; i++)
		{
			// Each clone is rendered, captured and destroyed before the next clone is made, so
			// only one is on screen per capture.
			GameObject cloneGO = CreateCopyOfObject(objectArray[i], scale);
			
			//wait to display the prefab object at the new scale, then wait for end of frame, then create the sprite
			yield return StartCoroutine(AddObjectToAtlas(assetNames[i], cloneGO));
			
			SceneToolbox.Destroy(cloneGO);
		}

		StartCoroutine(FinishLoop(autoUpdateTexture));
	}

	IEnumerator RunLoopForSingleObjectWithConfigurations(GameObject go, 
		string[] assetNames, 
		bool autoUpdateTexture, 
		float scale,
		ConfigurationHandler handler)
	{
		GameObject cloneGO = CreateCopyOfObject(go, scale);

		// One clone is reused for every name. The handler reconfigures it before each capture.
		for(int i = 0; i < assetNames.Length; i++)
		{
			if(handler != null)
			{
				handler(cloneGO, assetNames[i]);
			}

			//wait to display the prefab object at the new scale, then wait for end of frame, then create the sprite
			yield return StartCoroutine(AddObjectToAtlas(assetNames[i], cloneGO));
		}

		SceneToolbox.Destroy(cloneGO);

		StartCoroutine(FinishLoop(autoUpdateTexture));
	}

	IEnumerator FinishLoop(bool autoUpdateTexture)
	{
		// SpritesAddedEvent fires a frame after the last capture, and after Apply when
		// autoUpdateTexture is set.
		yield return new WaitForEndOfFrame();
		
		//update the atlas once all the images have been written to it
		if(autoUpdateTexture) UpdateAtlasTexture();

		if(SpritesAddedEvent != null) SpritesAddedEvent();
	}



	GameObject CreateCopyOfObject(GameObject go, float scale)
	{
		GameObject cloneGO = (GameObject)Instantiate(go);

		//parent to front or back parent depending on if its ui or not
		GameObject parentGO = cloneGO.GetComponent<RectTransform>() != null ? canvasParent.gameObject : worldTransformParent.gameObject;

		SceneToolbox.SetParent(cloneGO, parentGO, false);

		//update its scale so it fits bigger, and it will get center-cropped in renderer
		cloneGO.transform.localScale = new Vector3(scale, scale, 1);
		Vector3 newPos = Vector3.zero;
		cloneGO.transform.localPosition = newPos;
		SceneToolbox.SetActive(cloneGO, true);

		return cloneGO;
	}



	IEnumerator AddObjectToAtlas(string assetName, GameObject go)
	{
		//wait for end of frame to make sure the renderer drew the camera output to this texture 
		yield return new WaitForEndOfFrame();
		RenderTexture.active = currentRTex;
		

		//write the render texture into the current atlas texture
		currentRTexAsTex2D.ReadPixels(new Rect(0, 0, currentRTex.width, currentRTex.height), 0, 0);
		currentRTexAsTex2D.Apply();

		//wait for end of frame, created the sprite from the texture
		yield return new WaitForEndOfFrame();
		


		//get the image crop rect
		Rect cropRect = GetCropRect(go);


		//width to height
		int imageWidth = (int)cropRect.width;
		int imageHeight = (int)cropRect.height;


		if(UpdateStartPositionForImage(imageWidth, imageHeight))
		{
			int xPos = nextPositionX;
			// Atlas texture y runs bottom-up while the layout runs top-down. Example: size 1024,
			// height 100, nextPositionY 5 gives y 919.
			int yPos = textureSize - imageHeight - nextPositionY;

			Color[] colors = currentRTexAsTex2D.GetPixels((int)cropRect.xMin, (int)cropRect.yMin, imageWidth, imageHeight);

			//write that spritemaker rect into the current atlas, at the required point
			atlasTexture.SetPixels(xPos, yPos, imageWidth, imageHeight, colors);
			
			if(imageHeight > currentRowHeight)
			{
				currentRowHeight = imageHeight;
			}

			// This must run before nextPositionX advances because the sprite rect reads the
			// current position.
			AddImageDataToAtlas(assetName, imageWidth, imageHeight);

			nextPositionX += imageWidth + spacing;
		}
		else
		{
			// On failure nothing is written and no sprite is created for this name.
			Debug.LogWarning("The portrait atlas is full");
		}
	}
	


	//makes a rect out of a hero or enemy
	Rect GetCropRect(GameObject go)
	{
		//if theres a defined crop rect, use that, otherwise measure a bounding box

		Vector3 bottomLeft = new Vector2(float.MaxValue, float.MaxValue);
		// These start at the extremes so the first bounds seen replace them. If nothing is
		// measured, the rect is meaningless.
		Vector3 topRight = new Vector2(float.MinValue, float.MinValue);

		SpriteMakerCropRect spriteMakerCropRect = SceneToolbox.GetComponentInChildren<SpriteMakerCropRect>(go);

		if(spriteMakerCropRect != null)
		{
			Bounds bounds = spriteMakerCropRect.GetBounds();

			bottomLeft = bounds.min;
			topRight = bounds.max;
		}
		else if(go.transform.parent == worldTransformParent)
		{
			SpriteRenderer[] srArray = go.GetComponentsInChildren<SpriteRenderer>();
		
			for(int i = 0; i < srArray.Length; i++)
			{
				if(srArray[i].sprite != null)
				{
					Bounds bounds = srArray[i].bounds;
					
					// Both min and max are tested on each axis, so the loop works whichever corner
					// is larger.
					if(bounds.min.x < bottomLeft.x) bottomLeft.x = bounds.min.x;
					if(bounds.min.x > topRight.x) topRight.x = bounds.min.x;
					if(bounds.max.x < bottomLeft.x) bottomLeft.x = bounds.max.x;
					if(bounds.max.x > topRight.x) topRight.x = bounds.max.x;
					
					if(bounds.min.y < bottomLeft.y) bottomLeft.y = bounds.min.y;
					if(bounds.min.y > topRight.y) topRight.y = bounds.min.y;
					if(bounds.max.y < bottomLeft.y) bottomLeft.y = bounds.max.y;
					if(bounds.max.y > topRight.y) topRight.y = bounds.max.y;
				}
			}			
		}
		else
		{
			RectTransform[] rArray = go.GetComponentsInChildren<RectTransform>();
		
			for(int i = 0; i < rArray.Length; i++)
			{
				// Each child's corners are taken in world space before being passed to
				// WorldToScreenPoint.
				Vector3[] corners = new Vector3[4];
				rArray[i].GetWorldCorners(corners);
				Rect rect = Rect.MinMaxRect(corners[0].x, corners[0].y, corners[2].x, corners[2].y);
					
				if(rect.min.x < bottomLeft.x) bottomLeft.x = rect.min.x;
				if(rect.min.x > topRight.x) topRight.x = rect.min.x;
				if(rect.max.x < bottomLeft.x) bottomLeft.x = rect.max.x;
				if(rect.max.x > topRight.x) topRight.x = rect.max.x;
					
				if(rect.min.y < bottomLeft.y) bottomLeft.y = rect.min.y;
				if(rect.min.y > topRight.y) topRight.y = rect.min.y;
				if(rect.max.y < bottomLeft.y) bottomLeft.y = rect.max.y;
				if(rect.max.y > topRight.y) topRight.y = rect.max.y;
			}	
		}

		Vector3 bottomLeftPx = renderCamera.WorldToScreenPoint(bottomLeft);
		Vector3 topRightPx = renderCamera.WorldToScreenPoint(topRight);
		
		Rect rectToReturn = new Rect(bottomLeftPx.x, bottomLeftPx.y, topRightPx.x - bottomLeftPx.x, topRightPx.y - bottomLeftPx.y);

		// The crop is clamped to the render texture on both axes. Example: y of -12 becomes 0 and
		// the height shrinks by 12.
		if(rectToReturn.x < 0)
		{
			int diff = (int)Mathf.Abs(rectToReturn.x);

			rectToReturn.x = 0;
			rectToReturn.width -= diff;
		}

		if(rectToReturn.xMax > currentRTex.width)
		{
			int diff = (int)rectToReturn.xMax - currentRTex.width;

			rectToReturn.width -= diff;
		}

		if(rectToReturn.y < 0)
		{
			int diff = (int)Mathf.Abs(rectToReturn.y);

			rectToReturn.y = 0;
			rectToReturn.height -= diff;
		}

		if(rectToReturn.yMax > currentRTex.height)
		{
			int diff = (int)rectToReturn.yMax - currentRTex.height;

			rectToReturn.height -= diff;
		}
		
		return rectToReturn;
	}

	//returns true if there is space for this part based on the nextposition data
	bool UpdateStartPositionForImage(int width, int height)
	{
		
		// The strict less-than keeps one pixel free at the right and bottom edges.
		if(nextPositionX + width < textureSize
			&& nextPositionY + height < textureSize)
		{
			//we have enough room
			return true;
		}
		else
		{

			// On wrap, x resets to 0 rather than to spacing, and the new row begins below the
			// tallest image of the previous row.
			nextPositionX = 0;
			nextPositionY += currentRowHeight + spacing;
			currentRowHeight = 0;

			if(nextPositionX + width < textureSize
				&& nextPositionY + height < textureSize)
			{
				//we have enough room
				return true;
			}
		}

		return false;
		
	}

	void AddImageDataToAtlas(string spriteName, int imageWidth, int imageHeight )
	{
		//make sure the sprite name doesnt already exist
		string uniqueName = spriteName;
		bool foundUniqueName = false;
		
		int safetyCount = 1;
		
		while(!foundUniqueName)
		{
			bool gotDupe = false;
			
			for(int i = 0; i < spriteList.size;i++)
			{
				if(spriteList[i].name == uniqueName)
				{
					// Duplicates get two-digit suffixes. Example: "hero", "hero-01", "hero-02".
					// The counter keeps rising across retries.
					uniqueName = spriteName + string.Format("-{0:00}", safetyCount);
					safetyCount++;
					gotDupe = true;
					break;
				}
			}
			
			if(!gotDupe) foundUniqueName = true;
		}
		
		//image uiv starts at bottom left
		Rect spriteRect = new Rect(
			nextPositionX,
			atlasTexture.height - imageHeight - nextPositionY,
			imageWidth,
			imageHeight);
		Vector2 pivot = new Vector2(0.5f, .5f);
		
		// 100 pixels per unit with a centered pivot.
		Sprite sprite = Sprite.Create(atlasTexture, spriteRect, pivot, 100);
		sprite.name = uniqueName;
		
		spriteList.Add(sprite);
	}


	void ClearChildObjectsFromParents()
	{
		// Iterating in reverse keeps child indices valid while destroying.
		for(int c = worldTransformParent.childCount - 1; c >= 0; c--)
		{
			SceneToolbox.Destroy(worldTransformParent.GetChild(c).gameObject);
		}

		for (int c = canvasParent.transform.childCount - 1; c >= 0; c--)
		{
			SceneToolbox.Destroy(canvasParent.transform.GetChild(c).gameObject); 
		}
	}

}
