/*
 * Shows one console line as its text plus a spinner that cycles through four characters every 0.1
 * seconds. Once marked complete, it swaps to the text plus a completion word.
 */
using TMPro;
using UnityEngine;

public class LoadingScreenConsoleLine : MonoBehaviour {

    public GameObject inProgressObject;
    public GameObject completeObject;

    public TextMeshProUGUI inprogressText;
    public TextMeshProUGUI completeText;

    /// <summary>
    /// The spinner position carries over between Populate calls instead of resetting.
    /// </summary>
    private int index = 0;
    private float timer = 0f;

    private string textStr = string.Empty;
    private string[] progressIndicators = new string[] { "/", "--", "\\", "|" };

    private string completeTextStr = string.Empty;

    private bool inProgress = true;

    public void Populate(string text, string completeTextStr)
    {
        textStr = text;
        this.completeTextStr = completeTextStr;
        inprogressText.text = text + progressIndicators[index];
        // For example, Populate("locating client...", "FOUND") gives the finished text "locating
        // client...FOUND". Each Populate call returns the line to its in-progress state.
        completeText.text = text + completeTextStr;
        SetComplete(false);
    }

    public void SetComplete(bool complete)
    {
        inProgress = !complete;
        SceneToolbox.SetActive(inProgressObject, !complete);
        SceneToolbox.SetActive(completeObject, complete);
    }

    private void Update()
    {
        if (inProgress)
        {
            timer += Time.deltaTime;
            if (timer > 0.1f)
            {
                timer = 0f;
                index++;
                if (index >= progressIndicators.Length)
                    index = 0;
                inprogressText.text = textStr + progressIndicators[index];
            }
        }
    }
}
