/*
 * Shows a week as a row of pips, colouring the days up to and including the current day
 * differently from the days still to come, and keeps a pulsing marker over the current day's pip.
 * Init must run first, because it fills the per-pip LayoutElement and inner Image arrays that
 * SetCurrentDay indexes by day.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIGameClockWeekPips : MonoBehaviour {
    public GameObject[] pips;
    public Image currentDayMarkerImage;

    private LayoutElement[] pipLayoutElementArray;
    private Image[] pipInnerImageArray;

    public Color inactiveColor = Color.white;
    public Color activeColor1 = Color.white;
    public Color activeColor2 = Color.white;
    public Color previousDayColor = Color.white;

    /// <summary>
    /// -1 means no day has been set yet, so the first SetCurrentDay call always runs and skips
    /// cancelling a marker tween that was never started.
    /// </summary>
    private int currentDay = -1;
	private Coroutine coroutine;

	// Use this for initialization
	public void Init () {
        pipLayoutElementArray = new LayoutElement[pips.Length];
        pipInnerImageArray = new Image[pips.Length];

        for(int i = 0; i < pips.Length; i++)
        {
            pipLayoutElementArray[i] = pips[i].GetComponent<LayoutElement>();
            // Each pip's first child must carry the Image that gets recoloured and that the marker
            // lines up with.
            pipInnerImageArray[i] = pips[i].transform.GetChild(0).GetComponent<Image>();
        }
	}

    public void SetCurrentDay(int day)
    {
        if(day != currentDay)
        {
            if(currentDay >= 0)
                LeanTween.cancel(currentDayMarkerImage.gameObject);

            // Days are 1-based: day 3 gives index 2, so pips 0–2 take previousDayColor and the
            // rest take inactiveColor.
            int index = day - 1;

            for(int i = 0; i < pips.Length; i++)
            {
                if(i <= index)
                {
                    SetToDefaultSize(pipLayoutElementArray[i]);
					pipInnerImageArray[i].color = previousDayColor;
                }
                else if(i > index)
                {
                    SetToDefaultSize(pipLayoutElementArray[i]);
                    pipInnerImageArray[i].color = inactiveColor;
                }
            }

            HorizontalLayoutGroup group = GetComponent<HorizontalLayoutGroup>();

            // Lays the row out again now, so pip positions reflect the reset sizes before the
            // marker is moved.
            group.SetLayoutHorizontal();

			if(coroutine != null)
			{
				CoroutineUtils.instance.StopCoroutine(coroutine);
				coroutine = null;
			}

			// The coroutine runs on CoroutineUtils rather than on this object, so it can be
			// started while this object is inactive.
			coroutine = CoroutineUtils.instance.StartCoroutine(this.UpdateMarkerPosition(index));

            currentDayMarkerImage.color = activeColor1;
            // Starting from activeColor1, the marker pulses to activeColor2 and back, 1.25 seconds
            // each way, until the next day change cancels it.
            var tweener = LeanTween.color(currentDayMarkerImage.rectTransform, activeColor2, 1.25f);
            tweener.setLoopPingPong();

            currentDay = day;
        }
	}

    void SetToDefaultSize(LayoutElement element)
    {
        element.preferredWidth = 14f;
        element.preferredHeight = 15f;
    }

    void SetToHighlightSize(LayoutElement element)
    {
        element.preferredWidth = 16f;
        element.preferredHeight = 17f;
    }

	private IEnumerator UpdateMarkerPosition(int index){
		// Waits until the pip row is active, then one extra frame so layout has placed the pips
		// before their positions are read.
		while(!gameObject.activeInHierarchy || !gameObject.activeSelf) {
			yield return null;
		}

		yield return null;
		currentDayMarkerImage.transform.position = new Vector3(pipInnerImageArray[index].transform.position.x, currentDayMarkerImage.transform.position.y, 0);
	}

	/// <summary>
	/// The coroutine lives on another object, so it has to be stopped here or it could touch this
	/// object's components after destruction.
	/// </summary>
	private void OnDestroy(){
		if(coroutine != null)
		{
			CoroutineUtils.instance.StopCoroutine(coroutine);
			coroutine = null;
		}
	}
}
