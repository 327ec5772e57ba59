/*
 * Shows a box with a header and pooled text-and-icon rows; Populate must run first to clear
 * earlier rows, then AddItem attaches each new row under contentRT.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIInfoMessageBox : MonoBehaviour {

    public UIInfoMessageBoxItem itemPrefab;
    public TextMeshProUGUI headerText;
    public RectTransform contentRT;

    private ItemPool<UIInfoMessageBoxItem> itemPool = new ItemPool<UIInfoMessageBoxItem>();

    public void Populate(string header) {
        SceneToolbox.SetActive(gameObject, true);

        itemPool.Setup(itemPrefab);
        itemPool.ResetPool();

        headerText.text = header;
    }

    public void AddItem(string text, string spriteName) {
        UIInfoMessageBoxItem item = itemPool.GetItemFromPool();
        item.Populate(text, spriteName);
        SceneToolbox.SetActive(item.gameObject, true);
        SceneToolbox.SetParent(item.gameObject, contentRT.gameObject, false);
    }
	
}
