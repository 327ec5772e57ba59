/*
 * One option button: Setup shows the output's name, and a click passes that name to the
 * UIChooseStoryOutput above it.
 */
using FullSerializer;
using TMPro;
using UnityEngine;

public class UIChooseStoryOutputItem : MonoBehaviour
{
    public TextMeshProUGUI nameText;

    string outputName;

    public void Setup(fsData outputData)
    {
        outputName = outputData.AsDictionary["name"].AsString;
        nameText.text = outputName;
    }

    public void Clicked()
    {
        UIChooseStoryOutput parentScreen = this.GetComponentInParent<UIChooseStoryOutput>();
        parentScreen.SelectOutput(outputName);
    }
}
