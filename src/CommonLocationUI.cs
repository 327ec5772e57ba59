/*
 * Shows the current game time as a timed caption when a location scene's common UI starts, and
 * hides the wheel of fortune and scenario scoring bar. Init reads the game clock once, formats it
 * into the date label through SetDateAndTime, and starts DateTimeManagement. That coroutine fades
 * the caption in, holds it, fades it out and then deactivates it; the label is not refreshed
 * afterwards.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CommonLocationUI : MonoBehaviour
{
    public UIMoodRelationshipBar moodBarClient;
    public UIMoodRelationshipBar moodBarPartner;
    public SceneLoveScoreController loveScoreController;
    public UIPersonalityIcons clientPersonalityIcons;
    public UIPersonalityIcons candidatePersonalityIcons;
    public WheelOfFortune wheelOfFortune;
    public UIScenarioScoringBar scenarioScoringBar;

    private bool clientBarOnscreen;
    private bool candidateBarOnscreen;

    public GameObject dateTimeObject;
    public TextMeshProUGUI date;
    public GameObject dateBacking;
    private System.DateTime dateTime;
    private LTDescr backingFadeTween;
    private LTDescr dateFadeTween;
    /// <summary>
    /// Length in seconds of each fade tween; the coroutine reads this duration back from the tween
    /// to know how long to wait.
    /// </summary>
    private float fadeTime = 1.2f;

    public void Init()
    {
        // When the client has no UI portrait yet, all character UI portraits are built before the
        // rest of the UI is set up.
        if (!CharacterPictureMaker.GetCharacterUIPortrait(GameWorld.GameState.client.GetCharacterID()))
        {
			Top.Instance.characterPictureMaker.MakeCharacterUIPortraits();
        }
        this.clientPersonalityIcons.TurnOffBackings();
        this.candidatePersonalityIcons.TurnOffBackings();
        SceneToolbox.SetActive(this.wheelOfFortune.gameObject, false);
        SceneToolbox.SetActive(this.scenarioScoringBar.gameObject, false);

        // Read once here, so the caption keeps this time even as the game clock moves on.
        dateTime = GameWorld.GameState.gameTime.CurrentDateTime;
        SetDateAndTime();
        SceneToolbox.SetActive(dateTimeObject, true);
        StartCoroutine(DateTimeManagement());
    }

    private void SetDateAndTime()
    {
        // Builds text such as "14:05 - FRIDAY 22ND MARCH": 24-hour time, a dash, then weekday, day
        // with suffix and month, all in capitals.
        date.text = dateTime.ToString("HH:mm");
        date.text = date.text + " - ";
        string daySuffix;
        string month = string.Empty;

        // The 1st, 2nd and 3rd of each ten get their own suffixes; the 11th to the 13th take "TH".
        switch (dateTime.Day / 10 == 1 ? 0 : dateTime.Day % 10)
        {
            case 1:
                daySuffix = "ST";
                break;
            case 2:
                daySuffix = "ND";
                break;
            case 3:
                daySuffix = "RD";
                break;
            default:
                daySuffix = "TH";
                break;
        }
        switch (dateTime.Month)
        {
            case 1:
                month = "JANUARY";
                break;
            case 2:
                month = "FEBRUARY";
                break;
            case 3:
                month = "MARCH";
                break;
            case 4:
                month = "APRIL";
                break;
            case 5:
                month = "MAY";
                break;
            case 6:
                month = "JUNE";
                break;
            case 7:
                month = "JULY";
                break;
            case 8:
                month = "AUGUST";
                break;
            case 9:
                month = "SEPTEMBER";
                break;
            case 10:
                month = "OCTOBER";
                break;
            case 11:
                month = "NOVEMBER";
                break;
            case 12:
                month = "DECEMBER";
                break;
        }
        // DayOfWeek.ToString gives the English enum name, so the weekday is not localised. As a
        // worked case, day 22 gives 22 % 10 = 2 and so "22ND", while day 12 gives "12TH" because
        // its tens digit is 1.
        date.text += dateTime.DayOfWeek.ToString().ToUpper() + " " + dateTime.Day + daySuffix + " " + month;
    }

    /// <summary>
    /// Timeline: the caption shows as placed for 4 s, both parts fade to their semi-visible colours
    /// over fadeTime, hold for 3 s, then fade to alpha 0 and the object is deactivated. That is
    /// about 9.4 s in all with the default 1.2 s fade.
    /// </summary>
    private IEnumerator DateTimeManagement()
    {
        yield return new WaitForSeconds(4.0f);

        // Each tween starts from the component's present colour and writes every step back through
        // the update callback; the backing ends half-transparent dark purple and the text 70%
        // opaque white.
        backingFadeTween = LeanTween.value(dateBacking, dateBacking.GetComponent<Image>().color, new Color(0.15f, 0.02f, 0.25f, 0.5f), fadeTime).setOnUpdate((Color val) =>
        {
            dateBacking.GetComponent<Image>().color = val;
        });

        dateFadeTween = LeanTween.value(date.gameObject, date.color, new Color(1f, 1f, 1f, 0.7f), fadeTime).setOnUpdate((Color val) =>
        {
            date.color = val;
        });
        // Both tweens use fadeTime, so waiting for the backing tween also covers the text fade
        // before the 3 s hold.
        yield return new WaitForSeconds(backingFadeTween.time);
        yield return new WaitForSeconds(3f);

        backingFadeTween = LeanTween.value(dateBacking, dateBacking.GetComponent<Image>().color, new Color(0.15f, 0.02f, 0.25f, 0f), fadeTime).setOnUpdate((Color val) =>
        {
            dateBacking.GetComponent<Image>().color = val;
        });

        dateFadeTween = LeanTween.value(date.gameObject, date.color, new Color(1f, 1f, 1f, 0f), fadeTime).setOnUpdate((Color val) =>
        {
            date.color = val;
        });
        yield return new WaitForSeconds(backingFadeTween.time);

        // Deactivated only after the fade-out has had its full time, so the caption reaches alpha
        // 0 instead of vanishing mid-fade.
        SceneToolbox.SetActive(dateTimeObject, false);
    }
}
