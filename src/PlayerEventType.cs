/// <summary>
/// Player event types: partner, friends and NPC chats, confrontations, reconciliations, salesman
/// visits.
/// </summary>
public enum PlayerEventType {
    PartnerChat,
    FriendsChat,
    NPCLocationChat,
    FriendsConfrontation,
    FriendsReconciliation,
    SalesmanVisit
}
