/// <summary>
/// The partner level a couple is at when it plans its next step: level 0 gets engaged, level 1
/// gets married and level 2 moves in together (and leaves town at level 3).
/// </summary>
public enum PartnerRelationshipLevel
{
    engaged,
    married,
    moveInWithEachOther
}
