/*
 * Shows an animated continue prompt that flips between two frames every intervalTime seconds while
 * enabled. OnEnable picks touch or mouse presentation, sets the base scale and restarts the loop;
 * OnDisable stops it. Touch mode alternates a raised and a lowered hand with a matching aim
 * marker. Mouse mode alternates a plain icon with a clicked icon drawn 10% larger.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIClickToContinue : MonoBehaviour
{
	private bool isTouch;
	public float intervalTime = 0.25f;
	public float tapOffsetY = 20;
	public float mouseScale = 1;
	public float touchScale = 1;
	public UIImage mainImage;
	public UIImage aimImage;

	void OnEnable()
	{
		isTouch = Application.isMobilePlatform;
		
		// In debug mode, a hidden mouse pointer forces the touch presentation even on a desktop.
		if(Top.Instance.isDebug && !Top.Instance.MousePointer.mousePointer.gameObject.activeSelf)
		{
			isTouch = true;
		}

		SceneToolbox.SetActive(aimImage.gameObject, isTouch);

		if(isTouch)
		{
			gameObject.transform.localScale = new Vector3(touchScale, touchScale, 1);
		}
		else
		{
			gameObject.transform.localScale = new Vector3(mouseScale, mouseScale, 1);
		}

		// Stopping first means re-enabling never leaves two animation loops running at once.
		StopAllCoroutines();
		StartCoroutine( AnimateCoroutine() );
	}

	void OnDisable()
	{
		StopAllCoroutines();
	}

	private IEnumerator AnimateCoroutine()
    {
		bool usingFirstSprite = true;

		while(true)
		{
			if(isTouch)
			{
				if(usingFirstSprite)
				{
					mainImage.ChangeSprite("tap_hand");
					// The up frame is lifted by tapOffsetY and the down frame sits at 0, giving
					// the tapping motion.
					mainImage.rectTransform.anchoredPosition = new Vector2(mainImage.rectTransform.anchoredPosition.x, tapOffsetY);
					aimImage.ChangeSprite("tap_aim");
				}
				else
				{
					mainImage.ChangeSprite("tap_hand_down");
					mainImage.rectTransform.anchoredPosition = new Vector2(mainImage.rectTransform.anchoredPosition.x, 0);
					aimImage.ChangeSprite("tap_aim_down");
				}

				aimImage.SetNativeSize();
			}
			else
			{
				// Clears any offset left by touch mode so the mouse icon sits at 0.
				mainImage.rectTransform.anchoredPosition = new Vector2(mainImage.rectTransform.anchoredPosition.x, 0);
				if(usingFirstSprite)
				{
					gameObject.transform.localScale = new Vector3(mouseScale, mouseScale, 1);
					mainImage.ChangeSprite("mouse");
				}
				else
				{
					// With mouseScale 1 the clicked frame is drawn at 1.1, then the next frame
					// restores 1.
					float addToScale = mouseScale * 0.1f;
					gameObject.transform.localScale = new Vector3(mouseScale + addToScale, mouseScale + addToScale, 1);
					mainImage.ChangeSprite("mouse_click");
				}
			}

			mainImage.SetNativeSize();

			yield return new WaitForSeconds(intervalTime);

			usingFirstSprite = !usingFirstSprite;
		}
    }
}
