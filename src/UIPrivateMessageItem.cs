/*
 * Renders one private message: its text, a date with a relative-time suffix, an optional countdown
 * until the sender follows up, and a blinking background for messages still awaiting action.
 * Populate recalculates everything on each call, including font sizes for large-text mode.
 * GetTimeString builds the date line from the current game time.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIPrivateMessageItem : MonoBehaviour 
{
	public Image textBackgroundImage;
    public TextMeshProUGUI messageText;
	public TextMeshProUGUI dateText;
    public TextMeshProUGUI countdownText;

    public float defaultFontSize;
    public float largeFontSize;

    public Color regularBackgroundColor = Color.white;
    public Color urgentBackgroundColor = Color.white;

    public void Populate(PrivateMessage message)
    {
        // Any blink tween left on this object by an earlier Populate is cancelled first; otherwise
        // it would keep recolouring the background set below.
        LeanTween.cancel(textBackgroundImage.gameObject);

        dateText.text = GetTimeString(GameWorld.GameTime.CurrentDateTime, message.messageSendDateTime);

        messageText.text = message.GetText();

        textBackgroundImage.color = regularBackgroundColor;

        // Stays 0 when the sender or its occupation is not found, which clamps the countdown to 0
        // days.
        int daysForCharacterReply = 0;
        Character sender = GameWorld.GameState.GetCharacterByID(message.senderCharacterID);
        if (sender != null && sender.Occupation != null)
        {
            daysForCharacterReply = Thresholds.DaysUntilFollowingUpRelationshipMessage(GameWorld.GameState.GetCharacterByID(message.senderCharacterID).Occupation.successLevel);
        }
        // For example, 5 days allowed and 2.3 days elapsed give 2.7, rounded up to 3; the result
        // is kept within 0 to 50.
        TimeSpan difference = GameWorld.GameTime.CurrentDateTime.Subtract(message.messageSendDateTime);
        float daysRemaining = daysForCharacterReply - (float)difference.TotalDays;
        daysRemaining = Mathf.Clamp(Mathf.CeilToInt(daysRemaining), 0, 50);
        countdownText.text = "Time Remaining: " + daysRemaining + " days";

        bool showDaysRemaining = false;
        bool urgentMessage = false;
        // Only a not-started threshold message shows the countdown; a not-started inaction message
        // is urgent but shows none.
        if(message is RelationshipThresholdMessage)
        {
            showDaysRemaining = true;
            RelationshipThresholdMessage thresholdMessage = message as RelationshipThresholdMessage;
            if(thresholdMessage.actionState == ActionMessageState.NotStarted)
            {
                urgentMessage = true;
            }
            else
            {
                showDaysRemaining = false;
            }
        }
        else if (message is RelationshipInactionMessage)
        {
            RelationshipInactionMessage inactionMessage = message as RelationshipInactionMessage;
            if (inactionMessage.actionState == ActionMessageState.NotStarted)
            {
                urgentMessage = true;
            }
        }
        

        SceneToolbox.SetActive(countdownText.gameObject, showDaysRemaining);

        if(urgentMessage)
        {
            textBackgroundImage.color = urgentBackgroundColor;
            // The background starts at the urgent colour and ping-pongs to the regular one every
            // second without end, and the date gets a red bold ! prefix.
            LTDescr blinkTween = LeanTween.color(textBackgroundImage.rectTransform, regularBackgroundColor, 1f);
            blinkTween.setLoopPingPong();

            dateText.text = "<color=red><b>!</b></color> " + dateText.text;
        }

        if (GameWorld.GameView.largeTextMode)
        {
            messageText.fontSize = largeFontSize;
            // In both modes the date and countdown text are one point smaller than the message.
            dateText.fontSize = largeFontSize - 1;
            countdownText.fontSize = largeFontSize - 1;
        }
        else
        {
            messageText.fontSize = defaultFontSize;
            dateText.fontSize = defaultFontSize - 1;
            countdownText.fontSize = defaultFontSize - 1;
        }
    }

    public string GetTimeString(DateTime currentGameTime, DateTime statusDateTime)
    {
        TimeSpan timeSince = currentGameTime - statusDateTime;

        string dateString = string.Format("{0} {1}, {2}", GameText.GetString("#months" + statusDateTime.Month), statusDateTime.Day, statusDateTime.Year);
        // The relative part is wrapped in a TextMeshPro colour tag that is closed at the end.
        string timeString = " <#6C646B>(";
        // The branches run from shortest to longest elapsed time: 30 minutes gives "in the last
        // hour", 1.5 hours "1 hour ago", 30 hours "1 day ago", and 5 days in the same year "5 days
        // ago". Past one day across a year boundary it says "a long time ago". A send time after
        // the current time also lands in the first branch.
        if (timeSince.TotalHours < 1.0)
        {
            timeString += "in the last hour";
        }
        else if ((int)timeSince.TotalHours == 1)
        {
            timeString += "1 hour ago";
        }
        else if (timeSince.TotalDays < 1.0)
        {
            timeString += string.Format("{0} hours ago", (int)timeSince.TotalHours);
        }
        else if ((int)timeSince.TotalDays == 1)
        {
            timeString += "1 day ago";
        }
        else if (statusDateTime.Year == currentGameTime.Year)
        {
            timeString += string.Format("{0} days ago", (int)timeSince.TotalDays);
        }
        else
        {
            timeString += "a long time ago";
        }

        timeString += ")</color>";

        return dateString + timeString;
    }
}
