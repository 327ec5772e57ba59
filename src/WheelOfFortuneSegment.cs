/*
 * Colours a segment's background image and, when content is supplied, reparents that content under
 * contentRT and activates it. segmentData is marked NonSerialized, so it exists only at runtime.
 */
using UnityEngine;
using UnityEngine.UI;

public class WheelOfFortuneSegment : MonoBehaviour
{
    public UIImage segmentImage;
    public RectTransform contentRT;

    [System.NonSerialized] public WheelOfFortuneSegmentData segmentData;

    public void Setup(Color color, GameObject content)
    {
        segmentImage.color = color;

        if(content != null)
        {
            SceneToolbox.SetParent(content, contentRT.gameObject, false);
            SceneToolbox.SetActive(content, true);
        }
    }
}
