/// <summary>
/// Advice about a kind of activity (active, relaxed, romantic or spicy).
/// </summary>
public class ActivityCategoryAdvice : ActivityAdviceBase
{
    public enum ActivityCategory
    {
        Unknown,
        Active,
        Relaxed,
        Romantic,
        Spicy
    }

    public ActivityCategory activityCategory = ActivityCategory.Unknown;

    public override AdviceCategory Category
    {
        get { return AdviceCategory.ActivityCategory; }
    }

    /// <summary>
    /// Whether an activity of the given schedule type belongs to this advice's category.
    /// </summary>
    public bool DoesMatchActivityType(ScheduleActivityType activityType)
    {
        switch (activityCategory)
        {
            case ActivityCategory.Active:
                return activityType == ScheduleActivityType.Active;
            case ActivityCategory.Relaxed:
                return activityType == ScheduleActivityType.Relaxing;
            case ActivityCategory.Romantic:
                return activityType == ScheduleActivityType.Intimate;
            case ActivityCategory.Spicy:
                return activityType == ScheduleActivityType.Spicy;
            default:
                return false;
        }
    }

    public override bool Equals(object obj)
    {
        return base.Equals(obj) && ((ActivityCategoryAdvice)obj).activityCategory == activityCategory;
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }
}
