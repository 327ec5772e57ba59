/*
 * Lists files from the save folder as selectable items and acts on the chosen one. Populate picks
 * the mode: .json configs in the Configs subfolder start a new game, while .txt saves load an
 * existing one. Each item passes its name back through ItemSelected, which enables the button.
 * LoadButtonPressed then uses that name and closes the debug screens.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class LoadGameDebug : MonoBehaviour
{
    public LoadGameDebugItem itemPrefab;

    public Button loadButton;

    public ScrollRect scrollRect;

    public TextMeshProUGUI headerText;

    public TextMeshProUGUI buttonText;

    private bool newConfigMode;

    private ItemPool<LoadGameDebugItem> itemPool = new ItemPool<LoadGameDebugItem>();

    private string currentFileName = string.Empty;

    public void Populate(bool newConfigMode)
    {
        this.newConfigMode = newConfigMode;
        // The pool is set up and reset on every call, so rows from an earlier listing are
        // reclaimed before new ones are drawn.
        itemPool.Setup(itemPrefab);
        currentFileName = string.Empty;
        // The button stays disabled until an item is picked, because currentFileName is empty
        // here.
        loadButton.interactable = false;
        itemPool.ResetPool();
        string[] files = null;
        if (newConfigMode)
        {
            files = System.IO.Directory.GetFiles(SaveHelper.GetSaveFolder() + "Configs/" , "*.json");
            headerText.text = "New Game From Config Menu";
            buttonText.text = "New Game";
        }
        else
        {
            files = System.IO.Directory.GetFiles(SaveHelper.GetSaveFolder(), "*.txt");
            headerText.text = "Load Game Menu";
            buttonText.text = "Load Game";
        }    
        
        for (int i = 0; i < files.Length; i++)
        {
            // Names are kept without folder or extension; LoadButtonPressed adds them back.
            CreateItem(System.IO.Path.GetFileNameWithoutExtension(files[i]));
        }
        scrollRect.verticalNormalizedPosition = 1f;
    }

    public void ItemSelected(string saveGameName)
    {
        currentFileName = saveGameName;
        loadButton.interactable = true;
    }

    public void LoadButtonPressed()
    {
        if (newConfigMode)
        {
            TopDebugScreen componentInParent = GetComponentInParent<TopDebugScreen>();
            componentInParent.ReturnToMainMenu();
            componentInParent.HideAll();

            // Rebuilds the full path from the bare name, e.g. "easy" becomes the save folder plus
            // "Configs/easy.json".
            string filePath = SaveHelper.GetSaveFolder() + "Configs/" + currentFileName + ".json";
            if (System.IO.File.Exists(filePath))
            {
                string jsonString = System.IO.File.ReadAllText(filePath);
                Top.Instance.newGameConfigJson = jsonString;
                Top.Instance.NewGame(true);
            }

        }
        else
        {
            SaveData saveData = new SaveData();
            // The screens close only when the save loads.
            if (SaveHelper.LoadGame(currentFileName, out saveData))
            {
                TopDebugScreen componentInParent = GetComponentInParent<TopDebugScreen>();
                componentInParent.ReturnToMainMenu();
                componentInParent.HideAll();

                Top.Instance.LoadSaveData(saveData, true);
            }
        }        
    }

    void CreateItem(string filename)
    {
        LoadGameDebugItem item = itemPool.GetItemFromPool();
        SceneToolbox.SetParent(item.gameObject, scrollRect.content.gameObject, false);
        SceneToolbox.SetActive(item.gameObject, true);
        item.Populate(filename);
    }
}
