/// <summary>
/// Seventeen location scene flows, from intervention and chats through engagement, wedding, salon
/// visits, affair resolution and town inspection.
/// </summary>
public enum LocationSceneFlow {
    Intervention,
    Confrontation,
    FriendChat,
    MakeFriends,
    PartnerChat,
    JobInterview,
    PartnerPersonalityReveal,
    FriendConfrontation,
    FriendReconciliation,
    ComingOut,
    Engagement,
    Wedding,
    HappyEverAfter,
    Salon,
    AffairResolution,
    NPCLocationChat,
    TownInspection
}
