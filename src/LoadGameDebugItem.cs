/*
 * One row in the load list: it shows a file name and, when selected, passes that name up to the
 * nearest LoadGameDebug parent.
 */
using System;
using UnityEngine;
using TMPro;

public class LoadGameDebugItem : MonoBehaviour
{
    public TextMeshProUGUI nameText;

    [NonSerialized]
    public string saveGameName;

    public void Populate(string saveName)
    {
        saveGameName = saveName;
        nameText.text = saveName;
    }

    public void Selected()
    {
        LoadGameDebug componentInParent = GetComponentInParent<LoadGameDebug>();
        componentInParent.ItemSelected(saveGameName);
    }
}
