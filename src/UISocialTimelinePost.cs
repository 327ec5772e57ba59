/*
 * Shared base for character and location posts. PopulatePost fills in the name, the
 * emoticon-converted text and the font size, stores the post time and timeline, and clears
 * comments. UpdateTimeText shows the time since posting.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public abstract class UISocialTimelinePost : UISocialTimelineEntry
{
    /// <summary>
    /// Not serialized, so it stays null until PopulatePost assigns it.
    /// </summary>
    [NonSerialized]
    public UISocialTimeline socialTimeline;

    public TextMeshProUGUI nameText;

    public TextMeshProUGUI timeText;

    public TextMeshProUGUI mainText;

    private System.DateTime postDateTime;

    protected void PopulatePost
    (
        UISocialTimeline timeline,
        string displayName,
        System.DateTime dateTime,
        string text
    )
    {
        if (canvasGroup == null)
        {
            canvasGroup = GetComponent<CanvasGroup>();
        }

        nameText.text = displayName;

        this.mainText.text = EmoticonHelper.ReplaceSymbolsWithSprites(text);
        if (GameWorld.GameView.largeTextMode == true)
            mainText.fontSize = GameWorld.GameView.largeTextSize;
        else
            mainText.fontSize = GameWorld.GameView.defaultTextSize;


        this.postDateTime = dateTime;
        this.socialTimeline = timeline;

        // Comments are cleared on every fill, so comments for this post must be added after
        // PopulatePost.
        RemoveAllComments();
    }

    public override void UpdateTimeText(DateTime currentGameTime)
    {
        base.UpdateTimeText(currentGameTime);

        this.timeText.text = UISocialTimeline.GetTimeString(currentGameTime, postDateTime);
    }
}
