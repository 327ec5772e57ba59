/*
 * Computes Monday-based week starts, day-of-week numbers, 12-hour clock labels and random times
 * within an hour. GetCurrentWeek and GetLastWeek pass the current UTC time to GetWeekFromDateTime.
 * That method uses DayOfWeekAsInt to step back to Monday, then ResetTime to drop the time of day.
 */
using System;

public static class DateHelper {
    public static DateTime GetCurrentWeek() {
        return GetWeekFromDateTime(DateTime.UtcNow);
    }

    public static DateTime GetLastWeek() {
        return GetCurrentWeek().AddDays(-7);
    }

    public static DateTime GetWeekFromDateTime(DateTime dateTime) {
        int dayOfWeek = DayOfWeekAsInt(dateTime);
        // Monday is 1 and Sunday 7, so stepping back dayOfWeek - 1 days always lands on Monday: a
        // Wednesday (3) goes back 2 days and a Sunday (7) goes back 6.
        DateTime monday = dateTime.AddDays(-dayOfWeek + 1);
        return ResetTime(monday);
    }

    public static DateTime ResetTime(DateTime dateTime) {
        // Rebuilds the value from year, month and day only, so the result is midnight with
        // DateTimeKind.Unspecified even when the input was UTC.
        return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day);
    }

    public static int DayOfWeekAsInt(DateTime dateTime) {
        return DayOfWeekAsInt(dateTime.DayOfWeek);
    }

    public static int DayOfWeekAsInt(DayOfWeek dayOfWeek) {
        int dow = (int) dayOfWeek;

        // DayOfWeek numbers Sunday as 0; moving it to 7 makes the week run from Monday 1 to Sunday
        // 7.
        if (dow == (int) DayOfWeek.Sunday) {
            dow = 7;
        }

        return dow;
    }

    public static string ToDatabaseString(DateTime dateTime) {
        return dateTime.ToString(Database.dateTimeFormat);
    }

    /// <summary>
    /// 0 and 24 give "12am", 12 gives "12pm" and 13 gives "1pm".
    /// </summary>
    public static string Convert24HourToStandardString(int hour) {
        int convertedTime = hour % 12;

        if (convertedTime == 0) {
            convertedTime = 12;
        }
        return convertedTime.ToString() + (hour % 24 < 12 ? "am" : "pm");
    }
    public static int Convert24HourToStandard(int hour) {
        int convertedTime = hour % 12;

        if (convertedTime == 0) {
            convertedTime = 12;
        }
        return convertedTime;
    }
    public static string Convert24HourToAMPM(int hour) {
        // Tests hour itself rather than hour % 24, so it matches Convert24HourToStandardString
        // only for 0 to 23; 24 gives pm here.
        return hour < 12 ? "am" : "pm";
    }

    public static DateTime GetRandomDateTimeInNextHour(DateTime currentDateTime, float minMinute, float maxMinute) {
        // The bounds are clamped to 0 and 59.9 minutes so the result stays inside the hour that
        // starts at the truncated time.
        if (minMinute < 0.0f) {
            minMinute = 0.0f;
        }
        if (maxMinute > 59.9f) {
            maxMinute = 59.9f;
        }

        // Truncate current time to the start of the hour
        if (currentDateTime.Minute != 0 || currentDateTime.Second != 0) {
            currentDateTime = currentDateTime.Date.AddHours(currentDateTime.Hour);
        }

        // Generate a random time between these two bounds
        float randomSeconds = (UnityEngine.Random.Range(minMinute, maxMinute) * GameTime.SECONDS_PER_MINUTE);
        // The cast truncates toward zero, so fractional seconds are dropped; for example a random
        // 7.5 minutes becomes 7.5 × SECONDS_PER_MINUTE seconds, cut to a whole number.
        int wholeRandomSeconds = (int) randomSeconds;

        DateTime randomTimeWithinNextHour = currentDateTime.AddSeconds(wholeRandomSeconds);

        return randomTimeWithinNextHour;
    }
}
