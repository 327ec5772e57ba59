/*
 * Animates a decorative frame laid over a UI rect: two pairs of neon border images swap on a
 * timer, and a ring of small lamp images is laid out around the rect's edges and lit in a chasing
 * pattern. Attach reparents and sizes the frame, hides every lamp, then lays lamps out through
 * SetupLightsImpl, a frame later while playing. Update drives both timers afterwards. The layout
 * and SetLightsState share lightImages and activeLightIndex; with no lamps laid out,
 * SetLightsState lights none. Detach moves the frame back to originalParent with all lamps hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class KittyMessageGlitzyBubble: MonoBehaviour
{
	/// <summary>
	/// Parent that Detach moves the frame back to.
	/// </summary>
	public RectTransform originalParent;

	public UIImage backingImage;
	public UIImage outerNeonOnImage;
	public UIImage outerNeonOffImage;
	public UIImage innerNeonOnImage;
	public UIImage innerNeonOffImage;
	public GameObject lightsParentGO;

	/// <summary>
	/// Seconds between neon swaps; lightsInterval is the seconds between chase steps.
	/// </summary>
	public float neonInterval = 1.0f;
	public float lightsInterval = 1.0f;

	/// <summary>
	/// Inset of the lamp rows and wall lamps from the rect's edges, in local units.
	/// </summary>
	public float lightMarginX = 10.0f;
	public float lightMarginY = 10.0f;

	/// <summary>
	/// When set, Awake and OnEnable attach the frame to its current parent with zero margins.
	/// </summary>
	public bool attachOnAwake;

	float neonTimer;
	float lightTimer;
	bool borderNeon;

	/// <summary>
	/// Lamp images found under lightsParentGO in hierarchy order; SetupLightsImpl relies on that
	/// order to form the ring.
	/// </summary>
	UIImage[] lightImages;
	/// <summary>
	/// Start of the lit pattern in the ring; SetLightsState lowers it by one on each call.
	/// </summary>
	int activeLightIndex;

	void Awake()
	{
		AttachOnAwake();
	}

	void OnEnable()
	{
		AttachOnAwake();
	}

	void AttachOnAwake()
	{
		if (attachOnAwake)
		{
			// Assumes the object has a parent; the attach is skipped only when that parent lacks a
			// RectTransform.
			RectTransform rectT = this.transform.parent.GetComponent<RectTransform>();
			if (rectT != null)
			{
				Attach(rectT);
			}
		}
	}
		
	void Update()
	{
		neonTimer += Time.deltaTime;
		// Each interval flips which pair is on: outer-on with inner-off, or outer-off with
		// inner-on.
		if (neonTimer >= neonInterval)
		{
			neonTimer = 0;
			borderNeon = !borderNeon;
			if (borderNeon)
			{
				SceneToolbox.SetActive(outerNeonOnImage.gameObject, true);
				SceneToolbox.SetActive(outerNeonOffImage.gameObject, false);
				SceneToolbox.SetActive(innerNeonOnImage.gameObject, false);
				SceneToolbox.SetActive(innerNeonOffImage.gameObject, true);
			}
			else
			{
				SceneToolbox.SetActive(outerNeonOnImage.gameObject, false);
				SceneToolbox.SetActive(outerNeonOffImage.gameObject, true);
				SceneToolbox.SetActive(innerNeonOnImage.gameObject, true);
				SceneToolbox.SetActive(innerNeonOffImage.gameObject, false);
			}

		}

		lightTimer += Time.deltaTime;
		if (lightTimer > lightsInterval)
		{
			lightTimer = 0;
  
			SetLightsState();
		}
	}

	public void Attach(RectTransform rectTransform)
	{
		Attach(rectTransform, 0.0f, 0.0f, 0.0f, 0.0f, true);
	}

	public void AttachToSpeechBubble(RectTransform rectTransform, float marginLeft, float marginRight, float marginTop, float marginBottom)
	{
		Attach(rectTransform, marginLeft, marginRight, marginTop, marginBottom,true);

		RectTransform thisRectT = GetComponent<RectTransform>();
		// First sibling makes the frame draw behind the bubble's other children, since Unity UI
		// draws earlier siblings first.
		thisRectT.SetAsFirstSibling();
	}

	public void Attach(RectTransform rectTransform, float marginLeft, float marginRight, float marginTop, float marginBottom, bool setupLights)
	{
		SceneToolbox.SetActive(this.gameObject, true);
		SceneToolbox.SetParent(this.gameObject, rectTransform.gameObject, false);

		RectTransform thisRectT = GetComponent<RectTransform>();
		// Insets each edge from its anchor by its margin; right and top are negated because
		// offsetMax is measured outward, so zero margins make the rect fill its anchors.
		thisRectT.offsetMin = new Vector2(marginLeft, marginBottom);
		thisRectT.offsetMax = new Vector2(-marginRight, -marginTop);

		SceneToolbox.SetActive(outerNeonOnImage.gameObject, true);
		SceneToolbox.SetActive(outerNeonOffImage.gameObject, false);
		SceneToolbox.SetActive(innerNeonOnImage.gameObject, false);
		SceneToolbox.SetActive(innerNeonOffImage.gameObject, true);
        outerNeonOnImage.maskable = false;
        outerNeonOffImage.maskable = false;
        innerNeonOnImage.maskable = false;
        innerNeonOffImage.maskable = false;

		// Every lamp is hidden first so that only the lamps placed for the new size stay active.
		HideAllLights();

		if (setupLights)
		{
			// While playing, layout waits for the end of the frame so the rect size reflects the
			// new parent and offsets; outside play mode it lays out at once.
			if (Application.isPlaying)
			{
				StartCoroutine(SetupLightsCoroutine());
			}
			else
			{
				SetupLightsImpl();
			}
		}
	}

	public void Detach()
	{
		Attach(originalParent, 0.0f, 0.0f, 0.0f, 0.0f,false);
	}

	IEnumerator SetupLightsCoroutine()
	{
		yield return new WaitForEndOfFrame();
		SetupLightsImpl();
	}

	void SetupLightsImpl()
	{
		// decide how many lights to draw, based on the size of the rect
		Rect curRect = GetComponent<RectTransform>().rect;

		// Widths of 400 or more give 13 lamps per long row, under 400 give 11, under 300 give 9,
		// under 250 give 5; heights over 150 give 3 lamps per side wall, under 100 none, otherwise
		// 1.
		int numLongWallLights = 13;
		int numShortWallMiddleLights = 1;

		if (curRect.width < 400)
		{
			numLongWallLights = 11;
		}

		if (curRect.width < 300)
		{
           numLongWallLights = 9;
		}
		if (curRect.width < 250)
		{
			numLongWallLights = 5;
		}

		if (curRect.height > 150)
		{
			numShortWallMiddleLights = 3;
		}
		if (curRect.height < 100)
		{
			numShortWallMiddleLights = 0;
		}

		// Example, width 350 and height 120 with default margins: 11 lamps per row, 1 per wall,
		// half = 5, topLineOffset = 12, spacing = (350 - 20) / 10 = 33, so 24 lamps are used;
		// lightImages needs at least that many, 32 in the largest case.
		int numLightsOneHalf = Mathf.FloorToInt(numLongWallLights/2);
		float topLineLightsY = ((curRect.height / 2) - lightMarginY);
		float bottomLineLightsY = (-curRect.height / 2) + lightMarginY;

		int bottomLineOffset = 0; 
		// Indices run as one loop around the frame: bottom row left to right, then the right-wall
		// lamps going up, then the top row right to left from topLineOffset, then the left-wall
		// lamps going down; SetLightsState's chase depends on this order.
		int topLineOffset = bottomLineOffset + numLongWallLights + numShortWallMiddleLights; 
		// position bottom row corners...
		SceneToolbox.SetActive(lightImages[bottomLineOffset + numLightsOneHalf].gameObject, true);
		SceneToolbox.SetActive(lightImages[topLineOffset + numLightsOneHalf].gameObject, true);

		lightImages[bottomLineOffset+numLightsOneHalf].transform.localPosition = new Vector3(0 , bottomLineLightsY, 0);
		lightImages[topLineOffset+numLightsOneHalf].transform.localPosition = new Vector3(0, topLineLightsY , 0);

		float lightSpacingX = (curRect.width - lightMarginX * 2.0f) / (numLongWallLights - 1);

		// Left half: bottom indices 0 up to half-1 sit from -half*spacing toward the centre lamp
		// at x = 0; the matching top lamps take the highest row indices, 22 down to 18 in the
		// example.
		for (int i = 0; i < numLightsOneHalf; i++)
		{
			// bottom
			SceneToolbox.SetActive(lightImages[bottomLineOffset + i].gameObject, true);
			lightImages[bottomLineOffset + i].transform.localPosition = 
				new Vector3((numLightsOneHalf - i) * - lightSpacingX, 
				bottomLineLightsY, 0);

			SceneToolbox.SetActive(lightImages[topLineOffset + numLongWallLights - i - 1].gameObject, true);
			lightImages[topLineOffset + numLongWallLights - i - 1].transform.localPosition = 
				new Vector3((numLightsOneHalf - i) * -lightSpacingX, 
				topLineLightsY, 0);
		}

		// Right half: bottom indices half+1 onward move outward by +spacing; top indices run from
		// topLineOffset+half-1 down to topLineOffset, so index 12 is the top-right corner.
		for (int i = 0; i < numLightsOneHalf; i++)
		{
			// bottom
			SceneToolbox.SetActive(lightImages[numLightsOneHalf + i + 1].gameObject, true);
			lightImages[numLightsOneHalf + i +1].transform.localPosition = 
				new Vector3((i+1) * lightSpacingX,
				bottomLineLightsY, 0);

			SceneToolbox.SetActive(lightImages[topLineOffset + numLightsOneHalf - i - 1].gameObject, true);
			lightImages[topLineOffset + numLightsOneHalf - i - 1].transform.localPosition = 
				new Vector3((i+1) * lightSpacingX, 
				topLineLightsY, 0);
		}

		// position middle lights
		if (numShortWallMiddleLights > 0)
		{
			float middleLightsHeight = topLineLightsY - bottomLineLightsY;
            // Wall lamps split the gap between rows evenly; with 3 lamps and a gap of 100 the
            // spacing is 25.
            float middleLightsSpacing = middleLightsHeight / (numShortWallMiddleLights + 1);
			float y1 = bottomLineLightsY + middleLightsSpacing;
			float y2 = topLineLightsY - middleLightsSpacing;

			float x1; 
			float x2; 
            // x1 is the bottom-left lamp and x2 the top-right lamp, so the bottom-offset wall
            // lamps go on the right side climbing and the top-offset ones on the left descending,
            // closing the ring.
            x1 = lightImages[bottomLineOffset].transform.localPosition.x;
			x2 = lightImages[topLineOffset].transform.localPosition.x;

			for (int i = 0; i < numShortWallMiddleLights; i++)
			{
				// bottom
				SceneToolbox.SetActive(lightImages[bottomLineOffset + numLongWallLights + i].gameObject, true);
				lightImages[bottomLineOffset + numLongWallLights + i].transform.localPosition = 
					new Vector3(x2 , y1 + (middleLightsSpacing * i), 0);

				// top
				SceneToolbox.SetActive(lightImages[topLineOffset + numLongWallLights + i].gameObject, true);
				lightImages[topLineOffset + numLongWallLights + i].transform.localPosition = 
					new Vector3(x1 , y2 - (middleLightsSpacing * i),0);
			}
		}

		// Chase starts at the bottom centre lamp; SetLightsState lowers the index before using it.
		activeLightIndex = bottomLineOffset + numLightsOneHalf;    

		SetLightsState();
	}

	void HideAllLights()
	{
		if (lightImages == null || lightImages.Length == 0)
		{		
			// Lamps are gathered once, inactive ones included, and cached for later calls.
			lightImages = lightsParentGO.GetComponentsInChildren<UIImage>(true);
		}

		for (int i = 0; i < lightImages.Length; i++)
		{
			SceneToolbox.SetActive(lightImages[i].gameObject, false);
		}
	}

    void SetLightsState()
    {

		// count ends as the number of consecutive active lamps from index 0, i.e. those the layout
		// placed, and each of them is reset to the off sprite.
		int count = lightImages.Length;
		for(int i = 0; i < lightImages.Length; ++i)
		{
			if(lightImages[i].gameObject.activeSelf)
			{
				lightImages[i].ChangeSprite("lamp_off");
				lightImages[i].SetNativeSize();
			}
			else
			{
				count = i;
				break;
			}
		}

		activeLightIndex--;

        // Wraps from 0 back to count; an index equal to count then becomes 0 through the modulo
        // below.
        if (activeLightIndex <= 0)
        {
			activeLightIndex = count; 
        }
		
		// Every third lamp is lit from activeLightIndex: with count 24 and index 4, lamps 4, 7, …
		// 22 and 25 % 24 = 1; lowering the start each step moves the pattern backward along the
		// ring.
		int one_way_lights = count / 3;

		for(int i = 0; i < one_way_lights; ++i)
		{
			int idx = activeLightIndex + (i*3);
			if(idx >= count)
			{
				idx %= count;
			}
			lightImages[idx].ChangeSprite("lamp_on");
			lightImages[idx].SetNativeSize();
		}
    }

}
