/*
 * Keeps the in-game clock as a date (internalDate) plus a float seconds counter measured from that
 * date's midnight, and derives currentDateTime from the two on every change. Update advances the
 * clock by scaled frame time, while StepHour and StepMinutes jump within the current day.
 * UpdateDateTime rolls the date forward at midnight and raises HourChanged when the hour moves
 * forward or the day changes. Only seconds and internalDate carry fsProperty, so GameTimeProcessor
 * calls Update(0) after loading to rebuild currentDateTime.
 */
using System;
using FullSerializer;

[fsObject(Processor = typeof(GameTimeProcessor))]
public class GameTime
{
    public static readonly float SECONDS_IN_DAY = 24 * 60 * 60;
    public static readonly float SECONDS_PER_HOUR = 60 * 60;
    public static readonly float SECONDS_PER_MINUTE = 60;
    public static readonly int HOURS_PER_DAY = 24;

    /// <summary>
    /// Reads the cached currentDateTime, so it only reflects seconds after UpdateDateTime, Init or
    /// SetupTimeFromBinary has run.
    /// </summary>
    public int CurrentHour
    {
        get
        {
            return currentDateTime.Hour;
        }
    }

    public delegate void HourChangedHandler(int hour);
    public event HourChangedHandler HourChanged;

    [fsProperty]
    private float seconds;  // This should be thought of as seconds since current midnight.  It can be cast to an integer for just total 
                            // seconds i.e. seconds since midnight.

    public float Seconds
    {
        get
        {
            return seconds;
        }
    }

    [fsProperty]
    private DateTime internalDate;  // This is just the date, not the time.

    private DateTime currentDateTime;

    public DateTime CurrentDateTime
    {
        get
        {
            return currentDateTime;
        }
    }

    /// <summary>
    /// Holds the last scaled frame delta passed to Update.
    /// </summary>
    private float deltaTime;

    public float DeltaTime
    {
        get
        {
            return deltaTime;
        }
    }

    /// <summary>
    /// Multiplies every Update delta; for example, 2 makes the clock run twice as fast.
    /// </summary>
    [NonSerialized]
    public float timeScale = 1f;

    public void StepHour()
    {
        int currentHour = CurrentHour;
        int nextHour = currentHour + 1;
        // Jumps to the start of the next hour and drops any minutes: 13:45 becomes 14 * 3600 =
        // 50400 seconds, or 14:00. From 23:xx this gives 86400 seconds, which UpdateDateTime rolls
        // into midnight of the next day.
        seconds = nextHour * SECONDS_PER_HOUR;

        UpdateDateTime();
    }

    public void StepMinutes(int minutes)
    {
        // Sets the minutes within the current hour rather than adding them, so StepMinutes(10) at
        // 13:45 gives 13:10. Values of 60 or more spill into later hours.
        seconds = CurrentHour * SECONDS_PER_HOUR + minutes * SECONDS_PER_MINUTE;
        UpdateDateTime();
    }

    public void Init(int startingHour)
    {
        if (startingHour < 0)
        {
            startingHour = 0;
        }
        else if (startingHour > 23)
        {
            startingHour = 23;
        }

        DateTime now = DateTime.UtcNow;
        int daysSinceMonday = DateHelper.DayOfWeekAsInt(now.DayOfWeek);
        internalDate = now.Date.AddDays(-(daysSinceMonday - 1));
        currentDateTime = internalDate + TimeSpan.FromHours(startingHour);
        // The hour is clamped first, so Init(30) gives hour 23 and seconds of 82800. Init does not
        // go through UpdateDateTime, so HourChanged is not raised.
        seconds = currentDateTime.Hour * SECONDS_PER_HOUR;
    }

    public void Update(float deltaTime)
    {
        this.deltaTime = deltaTime * timeScale;
        // With a deltaTime of 0.5 and a timeScale of 2, seconds grows by 1.
        seconds += this.deltaTime;

        UpdateDateTime();
    }

    public void SetupTimeFromBinary(long binary)
    {
        DateTime now = DateTime.FromBinary(binary);
        currentDateTime = now;
        internalDate = new DateTime(currentDateTime.Year, currentDateTime.Month, currentDateTime.Day);
        // Any fraction of a second is dropped, and HourChanged is not raised here.
        seconds = CurrentHour * SECONDS_PER_HOUR + currentDateTime.Minute * 60 + currentDateTime.Second;
    }

    public void ClearEventHandlers()
    {
        HourChanged = null;
    }

    private void UpdateDateTime()
    {
        // Captures the hour before recomputing the time so the two can be compared.
        int currentHour = CurrentHour;

        currentDateTime = internalDate + TimeSpan.FromSeconds(seconds);

        // For example, if internalDate is day D and seconds is 86410, currentDateTime becomes D+1
        // at 00:00:10, after which internalDate becomes D+1 and seconds becomes 10.
        if (currentDateTime.Date > internalDate)
        {
            // Crossed midnight boundary
            internalDate = new DateTime(currentDateTime.Year, currentDateTime.Month, currentDateTime.Day);

            // The seconds counter carries over the time past midnight on the new date, and
            // HourChanged reports the new hour.
            seconds = (float)currentDateTime.TimeOfDay.TotalSeconds;

            if (HourChanged != null)
            {
                HourChanged(CurrentHour);
            }
        }
        else if (currentDateTime.Hour > currentHour)
        {
            if (HourChanged != null)
            {
                HourChanged(CurrentHour);
            }
        }
    }
}

public class GameTimeProcessor : fsObjectProcessor
{
    public override void OnAfterDeserialize(Type storageType, object instance)
    {
        base.OnAfterDeserialize(storageType, instance);

        GameTime gameTime = instance as GameTime;

        // Give it 0 delta, so it will call our callback as needed to update the new currentTime
        gameTime.Update(0);
    }
}
