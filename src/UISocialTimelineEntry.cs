/*
 * Base for every timeline entry. Subclasses cache the CanvasGroup in Populate, which FadeIn needs,
 * and call base.UpdateTimeText so attached comments refresh along with the entry's own time.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class UISocialTimelineEntry : MonoBehaviour
{
    protected CanvasGroup canvasGroup;

    public UISocialTimelineCommentControl commentControl;

    public virtual void UpdateTimeText(DateTime currentGameTime)
    {
        if (commentControl != null)
        {
            commentControl.UpdateCommentTimesText(currentGameTime);
        }
    }

    public void FadeIn()
    {
        canvasGroup.alpha = 0;
        // Fades from fully transparent to opaque over one second.
        TweenHelper.TweenAlpha(canvasGroup, 0, 1, 1.0f);
    }

    public void RemoveAllComments()
    {
        if (commentControl != null)
        {
            commentControl.RemoveAllComments();
            SceneToolbox.SetActive(commentControl.gameObject, false);
        }
    }
}
