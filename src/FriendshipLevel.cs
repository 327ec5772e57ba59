/// <summary>
/// Friend relationship levels, compared directly with CharacterRelationship.level.
/// </summary>
public static class FriendshipLevel
{
    public const int Average = 0;
}
