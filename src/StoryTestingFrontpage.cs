/*
 * Shows the story picker: one item for each subdirectory of Resources/Stories under
 * Application.dataPath, plus up to five recently chosen stories kept in PlayerPrefs under keys
 * storyTestingStory1 to storyTestingStory5, with slot 1 the most recent. Clicking an item finds
 * the StoryTestingFrontpage above it and calls StoryChosen, which has storyTestingScene load the
 * story and moves its name to slot 1. Setup shows the page each time it runs; the full list is
 * built only once, while the recent list is rebuilt from PlayerPrefs on every call.
 */
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class StoryTestingFrontPageItem : MonoBehaviour
{
    public TextMeshProUGUI text;

    [HideInInspector]
    public string storyName;

    public void Populate(string storyName)
    {
        this.storyName = storyName;
        text.text = storyName;
    }

    public void Clicked()
    {
        StoryTestingFrontpage frontPage = this.GetComponentInParent<StoryTestingFrontpage>();
        frontPage.StoryChosen(storyName);
    }
}

public class StoryTestingFrontpage : MonoBehaviour
{
    public StoryTestingScene storyTestingScene;

    public RectTransform recentItemsRT;
    public ScrollRect scrollRect;
    public StoryTestingFrontPageItem itemPrefab;

    BetterList<string> storyNameList = new BetterList<string>();

    bool listSetup = false;

    string storyFolder = "/Resources/Stories/";

    public void Setup()
    {
        SceneToolbox.SetActive(this.gameObject, true);
        // The prefab is hidden so that only its clones appear; CreateItem activates each clone.
        SceneToolbox.SetActive(itemPrefab.gameObject, false);

        // The story list has to be built first, because SetupRecentItem shows only names found in
        // storyNameList.
        SetupStoryList();
        SetupRecentItems();
    }

    public void StoryChosen(string story)
    {
        storyTestingScene.LoadStory(story);

        // Removing first keeps a story from holding two slots once it is added at slot 1.
        RemoveStoryFromRecentItems(story);
        AddStoryToRecentItems(story);
    }

    void SetupStoryList()
    {
        if (!listSetup)
        {
            string path = Application.dataPath + storyFolder;
            string[] dirs = Directory.GetDirectories(path);
            foreach (string dir in dirs)
            {
                // Trimming the separator lets GetFileName return the folder's own name rather than
                // an empty string.
                string fullDir = Path.GetFullPath(dir).TrimEnd(Path.DirectorySeparatorChar);
                fullDir = Path.GetFileName(fullDir);

                StoryTestingFrontPageItem item = CreateItem(fullDir);
                SceneToolbox.SetParent(item.gameObject, scrollRect.content.gameObject, false);
                storyNameList.Add(fullDir);
            }

            listSetup = true;
        }
    }

    void SetupRecentItems()
    {
        // Clear recent items
        for (int i = recentItemsRT.childCount - 1; i >= 0; i--)
        {
            SceneToolbox.Destroy(recentItemsRT.GetChild(i).gameObject);
        }

        SetupRecentItem("storyTestingStory1");
        SetupRecentItem("storyTestingStory2");
        SetupRecentItem("storyTestingStory3");
        SetupRecentItem("storyTestingStory4");
        SetupRecentItem("storyTestingStory5");
    }

    void SetupRecentItem(string key)
    {
        if(PlayerPrefs.HasKey(key))
        {
            string storyName = PlayerPrefs.GetString(key);
            if (storyNameList.Contains(storyName))
            {
                StoryTestingFrontPageItem item = CreateItem(storyName);
                SceneToolbox.SetParent(item.gameObject, recentItemsRT.gameObject, false);
            }
            else
            {
                // A name whose folder no longer exists is dropped from PlayerPrefs instead of
                // being shown.
                RemoveStoryFromRecentItems(storyName);
            }
        }
    }

    void RemoveStoryFromRecentItems(string storyName)
    {
        // Look for the story in PlayerPrefs, if it's there remove it
        for (int i = 1; i <= 5; i++)
        {
            string key = "storyTestingStory" + i;
            if (PlayerPrefs.HasKey(key) &&
                ToolBox.StringCompare(PlayerPrefs.GetString(key), storyName))
            {
                PlayerPrefs.DeleteKey(key);
            }
        }
    }

    /// <summary>
    /// Example with slots 1=A, 2=B, 3=C and B chosen: the removal empties slot 2, then adding gives
    /// 1=B and 2=A and stops, so C stays in 3. When all five slots are filled, the name in slot 5
    /// is pushed out.
    /// </summary>
    void AddStoryToRecentItems(string storyName)
    {
        // Shift all recent items down by one place
        for (int i = 1; i <= 5; i++)
        {
            string key = "storyTestingStory" + i;

            // An empty slot takes the name and ends the shift, so the slots below it keep their
            // entries.
            string newStoryName = string.Empty; // default to nothing in key if it turns out to be the last story
            if (PlayerPrefs.HasKey(key))
            {
                newStoryName = PlayerPrefs.GetString(key);
            }
            else
            {
                PlayerPrefs.SetString(key, storyName);
                break;
            }

            PlayerPrefs.SetString(key, storyName);

            storyName = newStoryName;
        }
    }

    void RemoveAllRecentItems()
    {
        for (int i = 1; i <= 5; i++)
        {
            string key = "storyTestingStory" + i;
            if (PlayerPrefs.HasKey(key))
            {
                PlayerPrefs.DeleteKey(key);
            }
        }
    }

    StoryTestingFrontPageItem CreateItem(string storyName)
    {
        GameObject itemGO = Instantiate<GameObject>(itemPrefab.gameObject);
        StoryTestingFrontPageItem item = itemGO.GetComponent<StoryTestingFrontPageItem>();
        item.Populate(storyName);

        SceneToolbox.SetActive(itemGO, true);

        return item;
    }
}
