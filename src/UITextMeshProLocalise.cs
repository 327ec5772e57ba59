using TMPro;
using UnityEngine;

/// <summary>
/// TextMesh Pro version of UITextLocalise: sets the text from GameText by key on start and on every
/// enable.
/// </summary>
[RequireComponent(typeof(TextMeshProUGUI))]
public class UITextMeshProLocalise : MonoBehaviour
{
    public string key;
    TextMeshProUGUI text;

    private void Awake()
    {
        text = GetComponent<TextMeshProUGUI>();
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
