/// <summary>
/// Edge kinds between database objects; None is -1, and Authored, Tagged and Comment each sit
/// beside a By, In or On counterpart.
/// </summary>
public enum DBEdgeType {
    None = -1,
    Authored,
    AuthoredBy,
    Tagged,
    TaggedIn,
    Comment,
    CommentOn,
    Interaction
}
