/*
 * Shows one of three text groups at a time and applies the slider's value as the font size to
 * every active text component under the shown group. A label shows the same value. Each Show
 * method switches the visible group, records it as current and then reapplies the size. Groups
 * that are hidden keep their old size until they are shown again.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TextTesting : MonoBehaviour
{
    public GameObject yanoneTextParent;
    public GameObject mouseMemoirsTextParent;
    public GameObject komikaTextParent;

    public TextMeshProUGUI fontSizeParent;
    public Slider textSizeSlider;
    GameObject currentTextParent;

    void Start()
    {
        // Start shows the first group, so a current group exists before any slider callback runs.
        ShowYanone();
    }

    /// <summary>
    /// The argument is ignored and the size is read from the slider itself, so this shares one path
    /// with the group switches.
    /// </summary>
    public void TestSizeSliderValueChanged(float value)
    {
        UpdateFontSize();
    }

    public void ShowYanone()
    {
        SceneToolbox.SetActive(yanoneTextParent.gameObject, true);
        SceneToolbox.SetActive(mouseMemoirsTextParent.gameObject, false);
        SceneToolbox.SetActive(komikaTextParent.gameObject, false);

        // UpdateFontSize reads this field, so it has to be set before that call.
        currentTextParent = yanoneTextParent;

        UpdateFontSize();
    }

    public void ShowMouseMemoirs()
    {
        SceneToolbox.SetActive(yanoneTextParent.gameObject, false);
        SceneToolbox.SetActive(mouseMemoirsTextParent.gameObject, true);
        SceneToolbox.SetActive(komikaTextParent.gameObject, false);

        currentTextParent = mouseMemoirsTextParent;

        UpdateFontSize();
    }

    public void ShowKomika()
    {
        SceneToolbox.SetActive(yanoneTextParent.gameObject, false);
        SceneToolbox.SetActive(mouseMemoirsTextParent.gameObject, false);
        SceneToolbox.SetActive(komikaTextParent.gameObject, true);

        currentTextParent = komikaTextParent;

        UpdateFontSize();
    }

    void UpdateFontSize()
    {
        // Get all text components

        TextMeshProUGUI[] textComponents = currentTextParent.GetComponentsInChildren<TextMeshProUGUI>();

        foreach (TextMeshProUGUI text in textComponents)
        {
            text.fontSize = textSizeSlider.value;

        }

        // The raw float is shown, so 24 prints as "24" and 24.5 as "24.5".
        fontSizeParent.text = textSizeSlider.value.ToString();
    }
}
