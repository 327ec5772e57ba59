/*
 * Shows one unlocked item: Populate sets its text, its sprite at native size, the UIVec3Zero scale
 * and stopped particles. AnimateIn then scales it toward UIVec3One and plays the particles once
 * the tween completes.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ProgressionUnlockItem : MonoBehaviour 
{
	public Image image;
	public TextMeshProUGUI itemText;
	public ParticleSystem particleSystem;
	
	public void Populate(Sprite sprite, string text)
	{
		this.itemText.text = text;
		
		this.image.sprite = sprite;
		
		image.SetNativeSize();
		
		this.transform.localScale = SceneToolbox.UIVec3Zero();
		
		this.particleSystem.Stop();
	}
	
	public void AnimateIn(float time)
	{
		LTDescr tween = LeanTween.scale(this.gameObject, SceneToolbox.UIVec3One(), time);
		tween.setEase(LeanTweenType.easeOutBack);
		tween.setOnComplete(()=>{this.particleSystem.Play();});
	}
}
