/// <summary>
/// Weekly mission.
/// </summary>
public class WeeklyMission
{
    /// <summary>
    /// Identifier of this weekly challenge.
    /// </summary>
    public string key;
    /// <summary>
    /// Name of the player statistic that tracks progress.
    /// </summary>
    public string statName;
    public bool complete;
}
