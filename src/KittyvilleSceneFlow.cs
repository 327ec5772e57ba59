/// <summary>
/// Kittyville scene flows; CloudsTransition is -1 so Kittyville is zero, and the rest cover
/// building, shopping, character overviews, kitty towers, events, avatar creation, map expansion
/// and eviction.
/// </summary>
public enum KittyvilleSceneFlow {
    CloudsTransition = -1,
    Kittyville,
    BuildHouse,
    CoupleComparison,
    CoupleComparisonNewCouple,
    MoveIn,
    BuildLocation,
    Shop,
    CharacterOverview,
    CharacterOverviewWithComparison,
    CharacterOverviewWithCaseFile,
    SetupForKittyTowers,
    KittyTowers,
    KittyTowersWithBlackBook,
    HelpCharacter,
    DemolishBuilding,
    ScheduleEvent,
    StereotypeShop,
    StereotypeShopUnlock,
    BuildingInShop,
    AbandonedBuilding,
    QuestionBox,
    Progression,
    AvatarCreation,
    ExpandMap,
    UtilitiesShop,
    MoveLocation,
    EvictCouple
}
