/*
 * Plays a one-shot shine across a masked area: a rotated shine image slides from beyond one corner
 * to beyond the opposite corner while its alpha pulses, then the object hides and
 * onAnimationComplete fires. Update also runs in the editor, where it can size the mask to its
 * parent, and on every frame it keeps the shine at -45 degrees and moves this object to the last
 * sibling so it draws over its siblings.
 */
using System;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
[RequireComponent(typeof(Image))]
[RequireComponent(typeof(Mask))]
public class UIShineWipe : MonoBehaviour
{
    public Action onAnimationComplete;

    public Image shineImage;

    public bool useParentSize = true;
    public bool rotateImage = true;

    private RectTransform rectTransform;

    /// <summary>
    /// Stays -1 until the first Play reads the shine's own alpha; later plays start from this value
    /// rather than whatever alpha an earlier fade left behind.
    /// </summary>
    private float cachedAlpha = -1;

    private RectTransform RectTransform
    {
        get
        {
            if (rectTransform == null)
            {
                rectTransform = this.GetComponent<RectTransform>();
            }
            return rectTransform;
        }
    }

    private void Update()
    {
        // Matching the parent's size only runs outside play mode, so at runtime the size set in
        // the editor is kept.
        if (!Application.isPlaying && useParentSize)
        {
            RectTransform parentRect = null;
            if (this.RectTransform.parent != null)
            {
                parentRect = this.RectTransform.parent.gameObject.GetComponent<RectTransform>();
            }
            if (parentRect != null)
            {
                RectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, parentRect.sizeDelta.x);
                RectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, parentRect.sizeDelta.y);
            }
        }
        if (shineImage != null && rotateImage)
        {
            shineImage.transform.rotation = Quaternion.Euler(0, 0, -45);
        }
        this.RectTransform.SetAsLastSibling();
    }

    public void Play(float duration)
    {
        if (shineImage != null)
        {
            if (cachedAlpha < 0)
            {
                cachedAlpha = shineImage.color.a;
            }

            SceneToolbox.SetActive(this.gameObject, true);

            float myWidth = RectTransform.rect.width;
            float myHeight = RectTransform.rect.height;
            float myLargestDimension = Mathf.Max(myWidth, myHeight);

            float shineWidth = shineImage.rectTransform.rect.width;
            float shineHeight = shineImage.rectTransform.rect.height;
            float shineLargestDimension = Mathf.Max(shineWidth, shineHeight);

            // The start point is half the mask plus half the shine on each axis, so the shine
            // begins just outside the top-right corner. Example: a mask of 200 by 100 with a shine
            // of 40 by 300 starts at (120, 200) and moves to (-120, -200).
            Vector2 shineStartPos = new Vector2(myWidth/2 + shineWidth/2, myHeight/2 + shineHeight/2);

            shineImage.transform.localPosition = shineStartPos;
            LTDescr move = LeanTween.moveLocal(shineImage.gameObject, -shineStartPos, duration);
            move.setOnComplete(OnMoveTweenComplete);
            move.setEase(LeanTweenType.easeOutCubic);

            // Alpha starts at half the cached value and ping-pongs up to the full value and back
            // over each duration.
            shineImage.color = shineImage.color.ColorAlpha(cachedAlpha / 2);
            LTDescr fade = LeanTween.alpha(shineImage.rectTransform, cachedAlpha, duration);

            fade.setLoopPingPong();
            fade.setRepeat(2);
        }
    }

    private void OnMoveTweenComplete()
    {
        // The object is hidden before the callback, so a handler may call Play again and make it
        // visible once more.
        SceneToolbox.SetActive(this.gameObject, false);

        if (onAnimationComplete != null)
        {
            onAnimationComplete();
        }
    }
}
