/// <summary>
/// Top.innerFlow values for entering the town scene, where innerFlow is read as a
/// KittyvilleSceneFlow.
/// </summary>
public static class InnerFlows
{
    /// <summary>
    /// Straight onto the town map, without the clouds transition.
    /// </summary>
    public const int KittyvilleLocal = (int)KittyvilleSceneFlow.Kittyville;
}
