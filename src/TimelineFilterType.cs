/// <summary>
/// Timeline filters for good, neutral or bad posts, or job adverts; None is zero.
/// </summary>
public enum TimelineFilterType {
    None,
    GoodPosts,
    NeutralPosts,
    BadPosts,
    JobAdverts
}
