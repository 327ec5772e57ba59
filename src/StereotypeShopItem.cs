/*
 * Renders one shop tile whose background uses a per-item copy of a pixelate material, and tweens
 * that material's shader values between locked and unlocked looks. StereotypeShop calls
 * SetUnlocked or SetDefault on each tile. A press pulses the icon and hands this item to the
 * parent shop.
 */
using UnityEngine;
using UnityEngine.UI;
using Stopwatch = System.Diagnostics.Stopwatch;

public class StereotypeShopItem : MonoBehaviour 
{
	public StereoType stereoType;
	public Image backgroundImage;
	public GameObject typeIcon;
	public Material sharedPixelateMaterial;
	private Material pixelateMaterial;
	private Button button;

	public Color bgOverlayColor = Color.white;
	public Color bgColor = Color.white;
	public Color labelColor = Color.white;
	public Color textColor = Color.white;
	public Color iconBGColor = Color.white;
	public Color exampleBGColor = Color.white;
	
	private void Awake()
	{
		button = GetComponentInChildren<Button>();
		
		// Each item gets its own material copy, so tweening one tile's shader values leaves the
		// shared material and the other tiles untouched.
		pixelateMaterial = new Material(sharedPixelateMaterial);
		Color exampleBGColorClone = exampleBGColor;
		float h = 0.0f;
		float s = 0.0f;
		float v = 0.0f;
		ToolBox.RGBToHSV(exampleBGColorClone.r, exampleBGColorClone.g, exampleBGColorClone.b, ref h, ref s, ref v);
		
		float newSaturation = 0.35f;
		
		// Keeps hue and value but forces saturation to 0.35, so the tint is a muted version of
		// exampleBGColor.
		exampleBGColorClone = ToolBox.HSVToColor(h, newSaturation, v);
		pixelateMaterial.SetColor("_Color", exampleBGColorClone);

		backgroundImage.material = pixelateMaterial;
	}

	public void Flash()
	{
		// Ping-pongs to white and back once.
		LeanTween.color(backgroundImage.rectTransform, new Color(1, 1, 1, 1), 0.15f).setLoopPingPong(1);
	}

	public void SetUnlocked(bool canClick, float time = 0.4f)
	{
		backgroundImage.material = pixelateMaterial;
		SetDesaturateLevel(1.0f, time);
		SetContrastLevel(1.0f, time);
		SetPixelSize(0.01f, time);

		LeanTween.cancel(typeIcon);
		typeIcon.transform.localScale = Vector3.one;
		button.interactable = true;
	}

	/// <summary>
	/// canClick picks brighter levels (0.5 desaturate, 0.6 contrast) over dimmer ones (0.3, 0.3)
	/// and sets whether the button responds. A pixel size of 15 gives the blocky locked look.
	/// </summary>
	public void SetDefault(bool canClick)
	{
		backgroundImage.material = pixelateMaterial;
		if(canClick)
		{
			SetDesaturateLevel(0.5f, 0.4f);
			SetContrastLevel(0.6f, 0.4f);
		}
		else
		{
			SetDesaturateLevel(0.3f, 0.4f);
			SetContrastLevel(0.3f, 0.4f);
		}

		SetPixelSize(15.0f);

		LeanTween.cancel(typeIcon);
		typeIcon.transform.localScale = Vector3.one;
		button.interactable = canClick;
	}

	public void Pressed ()
	{
		LeanTween.cancel(typeIcon);
		typeIcon.transform.localScale = Vector3.one;
		LeanTween.scale(typeIcon, new Vector3(0.9f, 0.9f, 1.0f), 0.4f).setLoopPingPong();

		// Expects a StereotypeShop among this object's parents.
		StereotypeShop owner = GetComponentInParent<StereotypeShop>();
		owner.SetSelectedItem(this);
	}

	private void SetPixelSize(float size, float time = 0.4f)
	{
		// Tweens start from the material's current values, so an interrupted transition continues
		// from where it stopped.
		LeanTween.value(gameObject, backgroundImage.material.GetFloat("_PixelCountU"), size, time).setEase(LeanTweenType.easeInQuad).setOnUpdate (
			(float f) => 
			{
				backgroundImage.material.SetFloat("_PixelCountU", f);
			}
			);

		LeanTween.value(gameObject, backgroundImage.material.GetFloat("_PixelCountV"), size, time).setEase(LeanTweenType.easeInQuad).setOnUpdate (
			(float f) => 
			{
				backgroundImage.material.SetFloat("_PixelCountV", f);
			}
			);
	}

	private void SetContrastLevel(float level, float time = 0.4f)
	{
        LeanTween.value(gameObject, backgroundImage.material.GetFloat("_Contrast"), level, time).setEase(LeanTweenType.easeInQuad).setOnUpdate (
            (float f) => 
            {
                backgroundImage.material.SetFloat("_Contrast", f);
            }
        );
	}

	private void SetDesaturateLevel(float level, float time = 0.4f)
	{
		// Cancels every tween on this object, including earlier pixel and contrast tweens.
		// SetUnlocked and SetDefault call this first, so the contrast and pixel tweens they start
		// next survive.
		LeanTween.cancel(gameObject);
		LeanTween.value(gameObject, backgroundImage.material.GetFloat("_Desaturate"), level, time).setEase(LeanTweenType.easeInQuad).setOnUpdate (
			(float f) => 
			{
				backgroundImage.material.SetFloat("_Desaturate", f);
			}
			);
		}
}
