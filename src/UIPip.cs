/*
 * Sets a badge label, either a count shown as digits with anything above nine capped at "9+", or
 * arbitrary text.
 */
using System;
using UnityEngine;
using TMPro;

public class UIPip : MonoBehaviour
{
    // Exposed Components
    public TextMeshProUGUI text = null;

    public void SetPipCount(int count)
    {
        string str = String.Empty + count;
        if (count > 9) {
            str = "9+";
        }
        text.text = str;
    }

    public void SetPipText(string str)
    {
        text.text = str;
    }
}
