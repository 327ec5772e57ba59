/// <summary>
/// Liked gender options: Men, Women, or Both, with Men at zero.
/// </summary>
public enum LikesGender {
    Men,
    Women,
    Both
}
