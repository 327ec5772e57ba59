/*
 * Shows a job advert in the timeline and lets the player apply. Populate fills in the poster, the
 * text, the shift icon, the star rating, and either a character picture or a location image.
 * UpdateTimeText then works out how long the advert stays open and sets the apply button from the
 * job's state. GetTimeLeftString sets isApplicationClosed as a side effect and the button logic
 * reads it right after, so that call order matters. JobButtonClicked hands the job and this advert
 * to the interview scheduling screen.
 */
using DarkTonic.MasterAudio;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UISocialTimelineJobAdvert : UISocialTimelineEntry
{
    [NonSerialized]
    public int posterID;
    public UISocialTimeline socialTimeline;
    public UIProfilePicture profilePic;
    public TextMeshProUGUI nameText;

    public TextMeshProUGUI timeText;
    public TextMeshProUGUI mainText;
    public TextMeshProUGUI shiftText;
    public Image[] jobStarImageArray;
    public TextMeshProUGUI vipText;
    public UIImage locationImage;
    public Image backingImage;

    public TextMeshProUGUI applicationTimeText;
    public Button applyForJobButton;
    public TextMeshProUGUI applyForJobButtonText;

    public SpriteCollection commonUISpriteCollection;

    private DateTime postDateTime;
    public Color locationBackingColor;
    private Building location;
    private Job job;
    private bool isCharacterPoster;
    private bool isApplicationClosed = true;

    public void Populate(UISocialTimeline timeline,
        int posterID,
        string posterName,
        DateTime dateTime,
        string text,
        Job job,
        string shift,
        string occupationKey,
        string locationTownKey)
    {
        if (canvasGroup == null)
        {
            canvasGroup = GetComponent<CanvasGroup>();
        }

        // A poster ID that resolves to a character means a recruiter post; otherwise the poster is
        // treated as a location.
        isCharacterPoster = (GameWorld.GameState.GetCharacterByID(posterID) != null);

        nameText.text = posterName;
        if (isCharacterPoster == true)
        {
            nameText.text = nameText.text + GameText.Hardcoded(" (recruiter)");
        }

        this.mainText.text = EmoticonHelper.ReplaceSymbolsWithSprites(text);
        if (GameWorld.GameView.largeTextMode == true)
            mainText.fontSize = GameWorld.GameView.largeTextSize;
        else
            mainText.fontSize = GameWorld.GameView.defaultTextSize;

        this.job = job;
        this.posterID = posterID;
        this.postDateTime = dateTime;

        this.socialTimeline = timeline;

        //Shift icon
        var shiftIcon = string.Empty;
        // Unknown shift values leave the sprite name empty. For example, "night" gives <sprite
        // name="shift_night_icon">, which replaces @shift in the #jobAdShift template.
        switch (shift)
        {
            case "day":
                shiftIcon = "shift_day_icon";
                break;
            case "night":
                shiftIcon = "shift_night_icon";
                break;
            case "early":
                shiftIcon = "shift_early_icon";
                break;
            case "late":
                shiftIcon = "shift_late_icon";
                break;
            case "mixed":
                shiftIcon = "shift_mixed_icon";
                break;
            default:
                break;
        }
        string icon = string.Format("<sprite name=\"{0}\">", shiftIcon);
        shiftText.text = GameText.GetString("#jobAdShift").Replace("@shift", icon);

        int occupationLevel = InterestOccupationHelper.GetOccupationLevel( occupationKey );
        FillJobStars(occupationLevel);

        // For a location poster the building must be found, since its spreadsheetKey picks the
        // location sprite.
        var building = GameWorld.GameState.map.GetBuilding(locationTownKey);
        this.location = building;

        SceneToolbox.SetActive(profilePic.characterImage.gameObject, isCharacterPoster);
        SceneToolbox.SetActive(locationImage.gameObject, !isCharacterPoster);

        if (isCharacterPoster == false)
        {
            locationImage.ChangeSprite(LocationHelper.GetSpriteNameForLocation(building.spreadsheetKey));
            UpdateBackingImage();
        }
        else
        {
            // It's a character
            profilePic.Populate(posterID);
        }
    }

    /// <summary>
    /// Fills three stars: star i (counting from 0) is full when i + 1 &lt;= level. Level 2 gives
    /// two full stars and one empty star. Level 4 gives three full stars and shows the VIP label.
    /// Level 0 or below gives no full stars. jobStarImageArray needs at least three images.
    /// </summary>
    private void FillJobStars(int successLevel)
    {
        for( int index = 0; index < 3; ++index)
        {
            if (index + 1 <= successLevel)
            {
                jobStarImageArray[index].sprite = commonUISpriteCollection.GetSpriteByName("star");
            }
            else
            {
                jobStarImageArray[index].sprite = commonUISpriteCollection.GetSpriteByName("star_empty");
            } 

        }

        SceneToolbox.SetActive(vipText.gameObject, successLevel == 4);
    }

    public void JobButtonClicked()
    {
        GameWorld.GameState.client = null;

        ScheduleEventScreen.ScheduleJobInterview(job, this);

        var sceneRoot = Top.Instance.sceneRoot as KittyvilleSceneRoot;
        sceneRoot.Flow(KittyvilleSceneFlow.ScheduleEvent);

        // Refreshes the advert so its button reflects any change made while scheduling.
        UpdateTimeText(GameWorld.GameTime.CurrentDateTime);
    }

    /// <summary>
    /// Keeps the hue and saturation of locationBackingColor but raises the brightness to at least
    /// 0.8. A colour with value 0.5 is shown at 0.8, and one at 0.9 is unchanged.
    /// </summary>
    private void UpdateBackingImage()
    {
        var col = locationBackingColor;

        float h = 0, s = 0, v = 0;
        ToolBox.RGBToHSV(col.r, col.g, col.b, ref h, ref s, ref v);

        if ( v < 0.8f )
        {
            v = 0.8f;
        }

        backingImage.color = ToolBox.HSVToColor( h, s, v );
    }

    public override void UpdateTimeText(DateTime currentGameTime)
    {
        base.UpdateTimeText(currentGameTime);

        var timeString = UISocialTimeline.GetTimeString(currentGameTime, postDateTime);
        this.timeText.text = timeString;

        var timeLeftMessage = GetTimeLeftString(currentGameTime, postDateTime);
        this.applicationTimeText.text = timeLeftMessage;

        var applicationStillOn = false;
        var otherCharacterApplied = false;
        if (job != null)
        {
            applicationStillOn = job.activated;

            // An applicant ID above -1 means another character has applied.
            otherCharacterApplied = (job.currentApplicantId > -1); 
        }

        // While the advert is open, another applicant makes the button show as disabled with the
        // applied text. Otherwise the button is visible and enabled only when the job is not yet
        // activated and the advert is still open.
        if( otherCharacterApplied == true && isApplicationClosed == false )
        {
            SceneToolbox.SetActive(applyForJobButton.gameObject, true);
            applyForJobButton.interactable = false;
            applyForJobButtonText.text = GameText.GetString("#jobAdAppliedButtonText");
        }
        else
        {
            SceneToolbox.SetActive(applyForJobButton.gameObject, applicationStillOn == false && isApplicationClosed == false);
            applyForJobButton.interactable = true;
            applyForJobButtonText.text = GameText.GetString("#jobAdButtonText");
        }
    }

    /// <summary>
    /// The advert expires activeTimeInDays after its post time. Without a job, timeLeft stays zero,
    /// and the short-circuit on minutesLeft &gt; 0 keeps job.taken from being read.
    /// </summary>
    private string GetTimeLeftString( DateTime currentGameTime, DateTime statusDateTime)
    {
        var resultString = string.Empty;

        TimeSpan timeLeft = TimeSpan.FromHours(0);

        if ( job != null )
        {
            var expireTime = statusDateTime + TimeSpan.FromDays(job.activeTimeInDays);
            timeLeft = expireTime - currentGameTime;
        }

        float minutesLeft = (float)timeLeft.TotalMinutes;

        // A taken job is reported as expired even with time left.
        if ( minutesLeft > 0 && job.taken == false)
        {
            var dayString = string.Empty;

            // Whole hours are truncated, so 1 to just under 2 hours reads "the next hour" and 5.7
            // hours reads "the next 5 hours".
            if ( timeLeft.TotalHours < 1 )
            {
                dayString = GameText.Hardcoded("less than an hour");
            }
            else if ( (int)timeLeft.TotalHours == 1)
            {
                dayString = GameText.Hardcoded("the next hour");
            }
            else if (timeLeft.TotalDays < 1)
            {
                dayString = string.Format(GameText.Hardcoded("the next {0} hours"), (int)timeLeft.TotalHours);
            }
            else
            {
                // Days round up, so 1.2 days left reads "the next 2 days".
                dayString = string.Format(GameText.Hardcoded("the next {0} days"), Mathf.CeilToInt((float)timeLeft.TotalDays));
            }

            // Activated and not-yet-activated jobs use different templates, and both take
            // @timeLeft.
            resultString = GameText.GetString( job.activated ? "#jobAdTimeLeftActive" : "#jobAdTimeLeftInactive");
            resultString = resultString.Replace("@timeLeft", dayString);

            isApplicationClosed = false;
        }
        else
        {
            resultString = GameText.GetString( "#jobAdExpired");
            isApplicationClosed = true;
        }

        return resultString;
    }

    public void PostButtonPressed()
    {
        // Not required, no button to tap
    }
}
