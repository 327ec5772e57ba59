/// <summary>
/// Relation kinds for a character's parents: Mum is zero, Dad is one.
/// </summary>
public enum CharacterRelationType {
    Mum,
    Dad
}
