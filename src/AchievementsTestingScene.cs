using UnityEngine;
using UnityEngine.UI;

public class AchievementsTestingScene : MonoBehaviour
{
    public ScrollRect scrollRect;
    public AchievementsTestingItem itemPrefab;

    private ItemPool<AchievementsTestingItem> itemPool = new ItemPool<AchievementsTestingItem>();

    void Start()
    {
        Populate();
    }

    public void Populate()
    {
        itemPool.Setup(itemPrefab);

        SpreadsheetTable achievementTable = SpreadsheetDatabase.Instance.GetTable("achievements");
        // Starts at 1 to skip the header row. Column 0 holds the achievement key.
        for (int i = 1; i < achievementTable.arrayData.Length; ++i)
        {
            string achievementKey = achievementTable.arrayData[i][0];
            AchievementsTestingItem newItem = itemPool.GetItemFromPool();
            SceneToolbox.SetActive(newItem.gameObject, true);
            SceneToolbox.SetParent(newItem.gameObject, scrollRect.content.gameObject, false);

            newItem.Populate(achievementKey);
        }

        //We set up the achievement manager now here
        //since unlike physically in the game, we don't have anything that
        //would set it up beforehand from booting from the title menu
        Top.Instance.achievementManager.Initialise();
    }

    public void ResetAchievements()
    {
        SocialManager.ResetAchievements();
        GameWorld.GameState.player.achievements.Reset();
        // Clears the existing items first so Populate does not list them twice.
        itemPool.ResetPool();
        Populate();
    }

    public void ShowAchievements()
    {
        SocialManager.ShowAchievementUI();
    }
}
