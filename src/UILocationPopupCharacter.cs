/*
 * One row of the location popup for a single character: Populate sets the backing color from
 * whether the character is at the location, fills in the activity display and clears any alert,
 * while Pressed passes the character to onCharacterPopupClicked. ShowResolveProblemAlert shows a
 * static minor alert or a looping animated major alert.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UILocationPopupCharacter : MonoBehaviour
{
    public Character character;

    public Image alertImage;
    public Image alertExclamationImage;

    public Color minorAlertColor;
    public Color majorAlertColor;
    public Color alertBackingColor;
    public Color minorAlertBackingColor;
    public Color majorAlertBackingColor;

    public Color atLocationColor;
    public Color awayFromLocationColor;

    public Image backingImage;

    private UICharacterActivity characterActivity;

    public Action<Character> onCharacterPopupClicked;
    private bool atLocation = true;


    public enum ProblemAlert
    {
        Hide,
        MinorAlert,
        MajorAlert,
    }

    public void Populate(Character character, int hour, bool inHouse = true)
    {
        // Looked up once and cached, since a pooled row may be populated many times.
        if (characterActivity == null)
        {
            characterActivity = GetComponent<UICharacterActivity>();
        }
        this.character = character;

        atLocation = inHouse;

        if (atLocation)
        {
            backingImage.color = atLocationColor;
            characterActivity.locationText = null;
        }
        else
        {
            backingImage.color = awayFromLocationColor;
            // Away rows point locationText at activityText; at-location rows clear it.
            characterActivity.locationText = characterActivity.activityText;
        }

        characterActivity.Populate(character, hour);
        // Clear any alert left from an earlier use; the caller sets the real one afterwards.
        ShowResolveProblemAlert(UILocationPopupCharacter.ProblemAlert.Hide);
    }

    public void Pressed()
    {
        if (onCharacterPopupClicked != null)
        {
            onCharacterPopupClicked(character);
        }
    }

    public void ShowResolveProblemAlert(UILocationPopupCharacter.ProblemAlert problemAlert)
    {

        // Cancel running tweens first so repeated calls never stack looping animations.
        LeanTween.cancel(alertImage.gameObject);
        SceneToolbox.SetActive(alertImage.gameObject, problemAlert != ProblemAlert.Hide);
        if (problemAlert != ProblemAlert.Hide)
        {
            if (problemAlert == ProblemAlert.MajorAlert)
            {
                alertExclamationImage.color = majorAlertColor;
            }
            else
            {
                alertExclamationImage.color = minorAlertColor;
            }

            SetupAlert(problemAlert == ProblemAlert.MajorAlert);
        }
    }

    void SetupAlert(bool majorAlert)
    {
        // Major alerts ping-pong the color to majorAlertBackingColor and the scale from 0.9 to
        // 1.025 every 0.3 s linearly; minor alerts are a static color at unit scale.
        Color backColor = majorAlert ? majorAlertBackingColor : minorAlertBackingColor;
        float duration = majorAlert ? 0.3f : 0.5f;
        LeanTweenType easeType = majorAlert ? LeanTweenType.linear : LeanTweenType.easeOutExpo;
        Vector3 scaleEndValue = majorAlert ? new Vector3(1.025f, 1.025f, 1f) : SceneToolbox.UIVec3One();

        if (!majorAlert)
        {
            alertImage.color = backColor;
            alertImage.rectTransform.localScale = scaleEndValue;
        }
        if (majorAlert)
        {
            LTDescr tween = LeanTween.color(alertImage.rectTransform, backColor, duration);
            tween.setLoopPingPong();

            alertImage.rectTransform.localScale = new Vector3(0.9f, 0.9f, 1f);
            LTDescr scaleTween = LeanTween.scale(alertImage.gameObject, scaleEndValue, duration);
            scaleTween.setEase(easeType);
            scaleTween.setLoopPingPong();
        
        }

    }

    void OnDisable()
    {
        // A disabled row drops its handler so a reused pooled row never calls the previous owner's
        // handler.
        onCharacterPopupClicked = null;
    }

}
