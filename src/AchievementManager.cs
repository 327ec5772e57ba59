/// <summary>
/// Connects the player's achievement record to the social platform and the in-game popup.
/// Initialise subscribes to the record's unlock and progress events. Each unlock is sent to
/// SocialManager, shown in the popup, and may grant the final achievement. Progress is sent only
/// for achievements that are still locked. SynchronizeWithSocialPlatform re-sends every locally
/// unlocked key. Every query reads the record again from GameWorld.GameState.player.achievements.
/// </summary>
public class AchievementManager
{
    private const int numberOfAchievements = 30;

    public AchievementManager()
    {
    }

    public void Initialise()
    {
        // Removing the handlers first keeps repeated Initialise calls from attaching them twice;
        // removing a handler that is not attached does nothing.
        GameWorld.GameState.player.achievements.onAchievementUnlocked -= UnlockAchievement;
        GameWorld.GameState.player.achievements.onAchievementProgressChanged -= UpdateAchievementProgress;

        GameWorld.GameState.player.achievements.onAchievementUnlocked += UnlockAchievement;
        GameWorld.GameState.player.achievements.onAchievementProgressChanged += UpdateAchievementProgress;
    }

    public bool IsUnlocked(string achievementKey)
    {
        Achievements achievements = GetAchievements();
        return achievements.IsUnlocked(achievementKey);
    }

    public void SynchronizeWithSocialPlatform()
    {
        Achievements achievements = GetAchievements();
        var unlockList = achievements.GetUnlockList();

        for (int i = 0; i < unlockList.Count; i++)
        {
            SocialManager.UnlockAchievement(unlockList[i]);
        }
    }

    /// <summary>
    /// Handler for the unlock event. The key goes to SocialManager before the popup is shown;
    /// SocialManager only logs a warning when the platform user is not signed in.
    /// </summary>
    private void UnlockAchievement(string achievementKey)
    {
        SocialManager.UnlockAchievement(achievementKey);
        Top.Instance.achievementPopup.ShowAchievement(achievementKey);

        // check if player has completed all the achievements up to that point, if so award the player with the final achievement
        if (!IsUnlocked("#achievement31") && GameWorld.GameState.player.achievements.AmountUnlocked == numberOfAchievements)
        {
            GameWorld.GameState.player.achievements.UnlockAchievement("#achievement31");
        }
    }

    /// <summary>
    /// Only locked achievements report progress, because the unlock path has already reported 100
    /// percent for the key through SocialManager.UnlockAchievement.
    /// </summary>
    private void UpdateAchievementProgress(string achievementKey, int current, int target)
    {
        if(IsUnlocked(achievementKey) == false)
        {
            SocialManager.UpdateAchievement(achievementKey, current, target);
        }
    }

    private Achievements GetAchievements()
    {
        return GameWorld.GameState.player.achievements;
    }
}
