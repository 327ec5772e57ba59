/*
 * Popup for viewing and editing one story value of type bool, string, integer or number, after
 * which the node is run again. Setup shows a toggle for bools and a validated text field for the
 * other types. ContinueClicked writes the edited value back into the same fsData object it was
 * given and calls HandleNode on the stored node, so the node's handler sees the new value.
 */
using FullSerializer;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UISetStoryValuePopup : MonoBehaviour
{
    public TextMeshProUGUI nodeTypeText;
    public TextMeshProUGUI infoText;

    public TMP_InputField inputField;
    public Toggle boolToggle;

    StoryContext storyContext;
    fsData nodeData;
    fsData currentValue;

    public void Setup(string nodeType, string info, fsData currentValue, StoryContext context, fsData nodeData)
    {
        SceneToolbox.SetActive(this.gameObject, true);

        storyContext = context;
        this.nodeData = nodeData;
        this.currentValue = currentValue;

        nodeTypeText.text = "Node Type: " + nodeType;
        infoText.text = info;

        SceneToolbox.SetActive(boolToggle.gameObject, currentValue.IsBool);
        SceneToolbox.SetActive(inputField.gameObject, !currentValue.IsBool);

        // A value of none of these four kinds shows the text field with whatever text and
        // validation it last had.
        if (currentValue.IsBool)
        {
            boolToggle.isOn = currentValue.AsBool;
        }
        else if(currentValue.IsString)
        {
            inputField.text = currentValue.AsString;
            inputField.characterValidation = TMP_InputField.CharacterValidation.Alphanumeric;
        }
        else if (currentValue.IsInt64)
        {
            inputField.text = currentValue.AsInt64.ToString();
            inputField.characterValidation = TMP_InputField.CharacterValidation.Integer;
        }
        else if (currentValue.IsDouble)
        {
            inputField.text = currentValue.AsDouble.ToString();
            inputField.characterValidation = TMP_InputField.CharacterValidation.Decimal;
        }
    }

    public void ContinueClicked()
    {
        if (currentValue.IsBool)
        {
            // Each Set changes the object the caller passed, such as the 'value' entry of a story
            // variable passed by GetVariableHandler.
            currentValue.Set(boolToggle.isOn);
        }
        else if (currentValue.IsString)
        {
            currentValue.Set(inputField.text);
        }
        else if (currentValue.IsInt64)
        {
            // An empty or lone '-' entry is not a number, so the value is kept as it was.
            long longValue;
            if (long.TryParse(inputField.text, out longValue))
            {
                currentValue.Set(longValue);
            }
        }
        else if (currentValue.IsDouble)
        {
            double doubleValue;
            // Input that ToolBox.TryParseDouble rejects leaves the old number in place.
            if (ToolBox.TryParseDouble(inputField.text, out doubleValue))
            {
                currentValue.Set(doubleValue);
            }
        }

        SceneToolbox.SetActive(this.gameObject, false);

        // Have story pass out the value
        storyContext.HandleNode(nodeData);
    }
}
