/*
 * Loads a story's JSON from Resources and counts its nodes or resources by name. LoadButtonPressed
 * passes the typed name to LoadStory, which reads Stories/<name>/<name>, parses it with
 * FullSerializer and keeps the "nodes" and "resources" dictionaries. FindTypeButtonPressed then
 * searches one of them. The stats and action panels stay hidden until a story loads, and an empty
 * name hides them again.
 */
using FullSerializer;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class StoryHelperScene : MonoBehaviour
{
    const string STORY_PATH_ROOT = "Stories/";

    public RectTransform storyStatsRT;
    public RectTransform storyActionsRT;
    public TextMeshProUGUI storyNameText;
    public TMP_InputField storyInputField;
    public TextMeshProUGUI findCountText;
    public TMP_InputField findInputField;
    public Toggle findResourcesToggle;
    public Toggle findNodesToggle;

    fsData rootData;
    fsData nodesData;
    fsData resourcesData;

    BetterList<fsData> findDataList = new BetterList<fsData>();

    void Awake()
    {
        SceneToolbox.SetActive(storyStatsRT.gameObject, false);
        SceneToolbox.SetActive(storyActionsRT.gameObject, false);
    }

    public void LoadButtonPressed()
    {
        string storyName = storyInputField.text;
        LoadStory(storyName);
    }

    void LoadStory(string storyName)
    {
        if (!string.IsNullOrEmpty(storyName))
        {
            string json;
            string resourcePath = STORY_PATH_ROOT + storyName + "/" + storyName;
            TextAsset textAsset = (TextAsset)Resources.Load(resourcePath);
            // A missing asset leaves the panels and any previously loaded data as they were.
            if (textAsset != null)
            {
                SceneToolbox.SetActive(storyStatsRT.gameObject, true);
                SceneToolbox.SetActive(storyActionsRT.gameObject, true);
                ResetUI();

                json = textAsset.text;
                rootData = fsJsonParser.Parse(json);

                nodesData = rootData.AsDictionary["nodes"];
                resourcesData = rootData.AsDictionary["resources"];

                storyNameText.text = storyName;
            }
        }
        else
        {
            SceneToolbox.SetActive(storyStatsRT.gameObject, false);
            SceneToolbox.SetActive(storyActionsRT.gameObject, false);
        }
    }

    void ResetUI()
    {
        findCountText.text = "Count = n/a";
    }

    /// <summary>
    /// Requires a loaded story, because resourcesData and nodesData stay null until one loads. The
    /// nodes toggle selects nodes, and otherwise resources are searched. Each entry is read for a
    /// 'name' string, and matches fill findDataList, replacing the results of the last search.
    /// </summary>
    public void FindTypeButtonPressed()
    {
        findDataList.Clear();

        string findType = findInputField.text;

        fsData workignData = resourcesData;
        if (findNodesToggle.isOn)
        {
            workignData = nodesData;
        }

        foreach(var data in workignData.AsDictionary)
        {
            string name = data.Value.AsDictionary["name"].AsString;
            if(ToolBox.StringCompare(name, findType))
            {
                findDataList.Add(data.Value);
            }
        }

        findCountText.text = "Count = " + findDataList.Count;
    }
}
