/// <summary>
/// Home scene sizes ordered Small, Medium, Large, then Mansion at three.
/// </summary>
public enum HomeSceneSize {
    Small,
    Medium,
    Large,
    Mansion
}
