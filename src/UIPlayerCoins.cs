/*
 * Puts a caller-formatted string into the serialized TextMeshPro label.
 */
using UnityEngine;

public class UIPlayerCoins : MonoBehaviour
{
    [SerializeField]
    private TMPro.TextMeshProUGUI text;

    public void SetText(string textString)
    {
        text.text = textString;
    }
}
