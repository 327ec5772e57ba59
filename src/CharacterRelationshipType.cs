/// <summary>
/// Relationship types between characters, with NotEstablished as the zero default.
/// </summary>
public enum CharacterRelationshipType {
    NotEstablished,
    Friend,
    Partner
}
