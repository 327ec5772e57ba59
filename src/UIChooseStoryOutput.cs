/*
 * Popup that lists a story node's flow outputs as buttons; when one is clicked, it hides itself
 * and has the StoryContext continue from that named output. Setup stores the context and node for
 * SelectOutput and reuses pooled items, resetting the pool so that earlier options are cleared.
 */
using FullSerializer;
using TMPro;
using UnityEngine;

public class UIChooseStoryOutput : MonoBehaviour
{
    public TextMeshProUGUI nodeTypeText;
    public TextMeshProUGUI infoText;

    public RectTransform optionsRT;
    public UIChooseStoryOutputItem outputOptionPrefab;

    ItemPool<UIChooseStoryOutputItem> outputOptionsPool = new ItemPool<UIChooseStoryOutputItem>();

    StoryContext storyContext;
    fsData nodeData;

    public void Setup(string nodeType, string info, StoryContext context, fsData nodeData)
    {
        SceneToolbox.SetActive(this.gameObject, true);

        outputOptionsPool.Setup(outputOptionPrefab);
        outputOptionsPool.ResetPool();

        storyContext = context;
        this.nodeData = nodeData;

        nodeTypeText.text = "Node Type: " + nodeType;
        infoText.text = info;

        fsData outputDataArray = nodeData.AsDictionary["outputs"];
        for(int i = 0; i < outputDataArray.AsList.Count; i++)
        {
            string outputType = outputDataArray.AsList[i].GetDictionaryString("type");
            // Only outputs of type 'flow' become choices; value outputs are skipped.
            if (ToolBox.StringCompare(outputType, "flow"))
            {
                // Add item to list
                UIChooseStoryOutputItem item = outputOptionsPool.GetItemFromPool();
                SceneToolbox.SetActive(item.gameObject, true);
                SceneToolbox.SetParent(item.gameObject, optionsRT.gameObject, false);
                item.Setup(outputDataArray.AsList[i]);
            }
        }
    }

    /// <summary>
    /// Relies on Setup having stored storyContext and nodeData.
    /// </summary>
    public void SelectOutput(string outputName)
    {
        SceneToolbox.SetActive(this.gameObject, false);

        // Go to output node
        storyContext.GoToNamedOutput(nodeData, outputName);
    }
}
