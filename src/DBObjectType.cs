/// <summary>
/// Database object kinds; content types count from zero to five, while event kinds start at 100 and
/// run on up to Unknown at 109.
/// </summary>
public enum DBObjectType {
    User,
    Post,
    Comment,
    SharedActivityPost,
    JobAdvert,
    Location,
    NewFriendEvent = 100,
    MovedToKittyvilleEvent,
    RelationshipChangeEvent,
    InformationRevealEvent,
    CoupleBrokeUpEvent,
    CoupleFullyLevelled,
    NewCoupleAfterAffair,
    CoupleDumpedAfterAffair,
    CoupleEvicted,
    Unknown
}
