/*
 * A debug menu that lists scenarios and starts the selected one in a fresh game. Populate fills
 * pooled rows from a fixed table; each row carries a scene name, an inner flow number, an optional
 * story name and an optional pre-load action. Selecting a row through its item enables the load
 * button. LoadButtonPressed starts a new game, stores a changed location key, runs the pre-load
 * action, closes the debug and pause menus, then sets the inner flow and changes scene.
 */
using System;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Random = System.Random;

public class RunScenarioDebug : MonoBehaviour
{
    public class RunScenarioData
    {
        public string name;
        public string storyName;
        public string sceneName;
        public int innerFlow;
        /// <summary>
        /// Called with storyName just after the new game is started, to queue state the scenario
        /// uses.
        /// </summary>
        public PreLoadDelegate preLoadAction;
    }

    public RunScenarioDebugItem itemPrefab;
    public Button loadButton;
    public ScrollRect scrollRect;

    public TextMeshProUGUI headerText;
    public TextMeshProUGUI buttonText;
    public TMP_InputField locationInput;

    public delegate void PreLoadDelegate(string storyName);

    private RunScenarioData currentScenarioData;
    
    private ItemPool<RunScenarioDebugItem> itemPool = new ItemPool<RunScenarioDebugItem>();

    public void Populate()
    {
        itemPool.Setup(itemPrefab);

        // Cleared on every populate, with the load button disabled until a row is selected again.
        currentScenarioData = null;
        loadButton.interactable = false;

        itemPool.ResetPool();

        // Partner panic rows add a true flag and queue their story as a potential panic scenario;
        // NPC panic rows only queue their story in the NPC list.
        PreLoadDelegate addPanicScenes = delegate (string storyName)
        {
            GameWorld.GameState.doPanicScenarioList.Add(true);
            GameWorld.GameState.potentialPanicScenario.Add(storyName);
        };

        PreLoadDelegate addNPCPanicScene = delegate (string storyName)
        {
            GameWorld.GameState.potentialNPCPanicScenario.Add(storyName);
        };

        CreateItem("affair resolution", "Location", 14, null, null);
        CreateItem("come out", "Location", 9, null, null);
        CreateItem("friend chat", "Location", 2, null, null);
        CreateItem("friend confrontation", "Location", 7, null, null);
        CreateItem("friend reconciliation", "Location", 8, null, null);
        CreateItem("job interview", "Location", 5, null, null);
        CreateItem("make friends", "Location", 3, null, null);
        CreateItem("npc panic - customer feedback", "Location", 15, "npc panic - customer feedback", addNPCPanicScene);
        // The display name and story name differ here: the row reads moral dilemma but queues the
        // template story.
        CreateItem("npc panic - moral dilemma", "Location", 15, "npc dilemma - template", addNPCPanicScene);
        CreateItem("npc panic - id the type", "Location", 15, "npc panic - id the type", addNPCPanicScene);
        CreateItem("npc panic - photofit", "Location", 15, "npc panic - photofit", addNPCPanicScene);
        CreateItem("office hotseat", "Office", 1, null, null);
        // Partner chat passes an empty story name, and its action only adds a false flag. The
        // panic rows that share inner flow 4 add true instead.
        CreateItem("partner chat", "Location", 4, string.Empty, delegate (string s) {
            GameWorld.GameState.doPanicScenarioList.Add(false);
        });
        CreateItem("partner confrontation", "Location", 1, null, null);
        CreateItem("partner engagement", "Location", 10, null, null);
        CreateItem("partner intervention", "Location", 0, null, null);
        CreateItem("partner happy ever after", "Location", 12, null, null);
        CreateItem("partner panic - argument", "Location", 4, "panic - argument", addPanicScenes);
        CreateItem("partner panic - hidden insects", "Location", 4, "panic - hidden insects", addPanicScenes);
        CreateItem("partner panic - jar opener", "Location", 4, "panic - jar opener", addPanicScenes);
        CreateItem("partner panic - locate item", "Location", 4, "panic - locate the item", addPanicScenes);
        CreateItem("partner panic - open lock", "Location", 4, "panic - open lock", addPanicScenes);
        CreateItem("partner panic - pipe problems", "Location", 4, "panic - pipe problems", addPanicScenes);
        CreateItem("partner panic - scratch itch", "Location", 4, "panic - scratch the itch", addPanicScenes);
        CreateItem("partner panic - smoothie", "Location", 4, "panic - smoothie", addPanicScenes);
        CreateItem("partner panic - wire worries", "Location", 4, "panic - wire worries", addPanicScenes);
        CreateItem("partner wedding", "Location", 11, null, null);
        CreateItem("salon", "Location", 13, null, null);

        CreateItem("town inspection", "Location", 16, null, null);

        scrollRect.verticalNormalizedPosition = 1;

        // Shows the stored location key, which LoadButtonPressed compares against to decide
        // whether to save.
        locationInput.text = GameDebug.locationKey;
    }

    public void ItemSelected(RunScenarioData data)
    {
        currentScenarioData = data;
        loadButton.interactable = true;
    }

    public void LoadButtonPressed()
    {
        Top.Instance.NewGame(false);
        Tutorial.supressTutorials = true;

        // Only a changed key is written back, and it is persisted through the GameDebug instance
        // found in the scene.
        if(GameDebug.locationKey != locationInput.text)
        {
            GameDebug.locationKey = locationInput.text;
            GameDebug debugger = FindObjectOfType<GameDebug>();
            debugger.Save();
        }

        if (currentScenarioData.preLoadAction != null)
        {
            currentScenarioData.preLoadAction(currentScenarioData.storyName);
        }

        TopDebugScreen debugScreen = GetComponentInParent<TopDebugScreen>();
        debugScreen.ReturnToMainMenu();
        debugScreen.HideAll();

        PauseMenu pauseMenu = FindObjectOfType<PauseMenu>();

        if (pauseMenu != null && pauseMenu.gameObject.activeSelf)
        {
            pauseMenu.UnPaused();
        }

        // The inner flow is set on Top before the scene change is requested.
        Top.Instance.innerFlow = currentScenarioData.innerFlow;
        Top.Instance.ChangeScene(currentScenarioData.sceneName, true);
    }

    /// <summary>
    /// Wraps the arguments in a data object and binds a pooled row to it under the scroll content.
    /// storyName and preLoadAction default to null for scenarios that need no setup.
    /// </summary>
    private void CreateItem(string name, string sceneName, int innerFlow, string storyName = null, PreLoadDelegate preLoadAction = null)
    {
        RunScenarioData data = new RunScenarioData()
        {
            name = name,
            sceneName = sceneName,
            innerFlow = innerFlow,
            storyName = storyName,
            preLoadAction = preLoadAction,
        };

        RunScenarioDebugItem item = itemPool.GetItemFromPool();
        item.gameObject.SetParent(scrollRect.content.gameObject, false);
        SceneToolbox.SetActive(item.gameObject, true);

        item.Populate(data);
    }
}
