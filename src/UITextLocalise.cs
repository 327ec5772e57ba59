using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sets a legacy UI Text from GameText by key when it starts and each time it is re-enabled.
/// </summary>
[RequireComponent(typeof(Text))]
public class UITextLocalise : MonoBehaviour
{
    public string key;
    Text text;

    private void Awake()
    {
        text = GetComponent<Text>();
    }

    // Use this for initialization
    void Start()
    {
        UpdateText();
    }

    /// <summary>
    /// Re-reading on enable picks up a language change made while the object was inactive.
    /// </summary>
    void OnEnable()
    {
        UpdateText();
    }

    public void UpdateText()
    {
        // An empty key leaves whatever text was set in the editor.
        if (!string.IsNullOrEmpty(key))
        {
            // Update the text from the GameText file, so it's localised.
            text.text = GameText.GetString(key);
        }
    }
}
