using UnityEngine;

/// <summary>
/// Side panel entry that opens the new applications screen on its Applications page.
/// </summary>
public class UISidebarNewCouples : MonoBehaviour
{
    public NewApplicationsScreen newApplicationsScreen;

    public void Populate()
    {
        // This exists to clear out the value from a nursery cube, so that the application ID doesn't push a nursery cube
        GameWorld.GameState.currentBuilding = null;
        // Populate runs before the tab change so the page switch acts on fresh data.
        newApplicationsScreen.Populate();
        newApplicationsScreen.ChangeTabPage(NewApplicationsScreen.CurrentPage.Applications);
    }
}
