/*
 * Fills a row of date buttons with consecutive days and reports the day the player picks through
 * DateSelectedDelegate. The buttons call PickDate when pressed, and Populate resets the
 * used-button counter before filling.
 */
using UnityEngine;

public class UIDatePicker : MonoBehaviour
{
    public delegate void DateSelectedHandler(System.DateTime dateTime);

    public UIDatePicker.DateSelectedHandler DateSelectedDelegate;

    public UIDatePickerButton[] datePickerButtonArray;

    private int buttonsUsed;

    public void Populate(System.DateTime buttonsStartTime, System.DateTime originTime, int numberOfDays)
    {
        // More days than buttons are cut down to the button count.
        if (numberOfDays > this.datePickerButtonArray.Length)
        {
            numberOfDays = this.datePickerButtonArray.Length;
        }
        for (int i = 0; i < this.datePickerButtonArray.Length; i++)
        {
            // Every button is hidden first; each button that gets filled turns itself back on.
            SceneToolbox.SetActive(this.datePickerButtonArray[i].gameObject, false);
        }
        this.buttonsUsed = 0;
        for (int i = 0; i < numberOfDays; i++)
        {
            // Days count from midnight of buttonsStartTime and are labelled against originTime's
            // date. With the origin on the 10th and the start on the 11th, three days give "(+1
            // day)", "(+2 days)" and "(+3 days)"; a day on or before the origin reads "Today".
            System.DateTime dateTime = buttonsStartTime.Date + System.TimeSpan.FromDays((double)i);
            System.TimeSpan dayDiff = dateTime - originTime.Date;
            string timeToDisplay = "Today";
            if (dayDiff.Days == 1)
            {
                timeToDisplay = "(+1 day)";
            }
            else
            {
                if (dayDiff.Days > 1)
                {
                    timeToDisplay = string.Format("(+{0} days)", dayDiff.Days);
                }
            }
            SetupDateTimeButton(dateTime, timeToDisplay);
        }
    }

    public void PickDate(System.DateTime dateTime)
    {
        if (this.DateSelectedDelegate != null)
        {
            this.DateSelectedDelegate(dateTime);
        }
    }

    public void SetupDateTimeButton(System.DateTime dateTime, string timeToDisplay)
    {
        // Calls beyond the last button are ignored.
        if (this.buttonsUsed < this.datePickerButtonArray.Length)
        {
            this.datePickerButtonArray[this.buttonsUsed].Populate(dateTime, timeToDisplay);
            this.buttonsUsed++;
        }
    }
}
