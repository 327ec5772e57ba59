/*
 * Compares a plain scroll rect holding 120 instantiated items with a pooled one that gets items
 * from OnAddItem and gives them back through OnRemoveItem, with UI callbacks keeping the two
 * scroll positions linked. When testShop is false it shows the timeline panel instead and loads a
 * saved game into GameWorld, and P repopulates the timeline.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ScrollRectTesting : MonoBehaviour 
{
    public GameObject prefab;

    public ScrollRect normalScrollRect;
    public GameObject testShopParent;
    public GameObject testTimelineParent;

    public FixedItemSizePooledScrollRect pooledScrollRect;
    ItemPool<Button> reusableItemPool = new ItemPool<Button>();

    public UISocialTimeline timeline;
    public bool testShop = true;

	// Use this for initialization
	void Start () 
    {
        Setup();
    }

    void Setup()
    {
        if (testShop)
        {
            SceneToolbox.SetActive(testShopParent, true);
            SceneToolbox.SetActive(testTimelineParent, false);

            // The pool is set up from the prefab before it is deactivated; each copy for the plain
            // list is activated on its own.
            reusableItemPool.Setup(prefab);
            SceneToolbox.SetActive(prefab, false);

            int itemCount = 120;
            for (int j = 0; j < itemCount; j++)
            {
                GameObject go = GameObject.Instantiate(prefab);
                SceneToolbox.SetActive(go, true);
                SceneToolbox.SetParent(go, normalScrollRect.content.gameObject, false);

                TextMeshProUGUI text = go.GetComponentInChildren<TextMeshProUGUI>();
                text.text = j.ToString();
            }

            // Callbacks are assigned before Init so they are in place when the pooled rect starts.
            pooledScrollRect.OnRemoveItem = OnRemoveItem;
            pooledScrollRect.OnAddItem = OnAddItem;

            pooledScrollRect.Init(itemCount);           
        }
        else
        {
            SceneToolbox.SetActive(testShopParent, false);
            SceneToolbox.SetActive(testTimelineParent, true);

            SaveData data = new SaveData();
            if (SaveHelper.LoadGame("GameA", out data))
            {
                GameWorld.SetNewGameState(data.gameState);
                GameWorld.SetNewGameView(data.gameView);
            }
        }
    }
	
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.P))
        {
            timeline.Populate();
        }
    }

    /// <summary>
    /// Each handler copies one rect's normalized position onto the other, ignoring the value passed
    /// in.
    /// </summary>
    public void LeftScrollRectChanged(float value)
    {
        pooledScrollRect.verticalNormalizedPosition = normalScrollRect.verticalNormalizedPosition;
    }

    public void RightScrollRectChanged(float value)
    {
        normalScrollRect.verticalNormalizedPosition = pooledScrollRect.verticalNormalizedPosition;
    }

    /// <summary>
    /// Hands out a pooled button labelled with its list index.
    /// </summary>
    GameObject OnAddItem(int index)
    {
        GameObject go = reusableItemPool.GetItemFromPool().gameObject;

        TextMeshProUGUI text = go.GetComponentInChildren<TextMeshProUGUI>();
        text.text = index.ToString();
        return go;

    }

    /// <summary>
    /// Gives the button back to the pool and reports success.
    /// </summary>
    bool OnRemoveItem(GameObject go)
    {
        reusableItemPool.ReturnItemToPool(go.GetComponent<Button>());
        return true;
    }
}
