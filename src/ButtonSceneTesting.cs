/*
 * Holds three button state controllers and three press handlers that do nothing.
 */
using UnityEngine;

public class ButtonSceneTesting : MonoBehaviour
{
    public UIButtonStateController[] buttons;

    public void Button1Pressed()
    {
    }

    public void Button2Pressed()
    {
    }

    public void Button3Pressed()
    {
    }
}
