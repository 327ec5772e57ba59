/*
 * Holds the comment objects of one timeline entry. AddComment parents a comment here and shows
 * both the comment and the container. RemoveAllComments resets and deactivates every child
 * comment, then hides the container. UpdateCommentTimesText refreshes each child's time.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UISocialTimelineCommentControl : MonoBehaviour
{
    public void AddComment(UISocialTimelineComment comment)
    {
        if (gameObject.activeSelf == false)
        {
            SceneToolbox.SetActive(gameObject, true);
        }

        SceneToolbox.SetParent(comment.gameObject, gameObject, false);
        SceneToolbox.SetActive(comment.gameObject, true);
    }

    public void RemoveAllComments()
    {
        for (int i = gameObject.transform.childCount - 1; i >= 0; i--)
        {
            GameObject child = gameObject.transform.GetChild(i).gameObject;
            var childComment = child.GetComponent<UISocialTimelineComment>();
            if (childComment != null)
            {
                childComment.Reset();
                // Removed comments stay parented here and only become inactive, so later calls
                // still visit them.
                SceneToolbox.SetActive(child, false);
            }
        }

        SceneToolbox.SetActive(gameObject, false);
    }

    public void UpdateCommentTimesText(System.DateTime currentDateTime)
    {
        for (int i = gameObject.transform.childCount - 1; i >= 0; i--)
        {
            // GetChild also returns inactive children, so hidden comments get their time text
            // updated too.
            GameObject child = gameObject.transform.GetChild(i).gameObject;
            var childComment = child.GetComponent<UISocialTimelineComment>();
            if (childComment != null)
            {
                childComment.UpdateTimeText(currentDateTime);
            }
        }
    }
}
