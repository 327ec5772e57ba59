/// <summary>
/// Ten stereotype styles, from Edgy at zero to Hipster at nine.
/// </summary>
public enum StereoType {
    Edgy,
    Vintage,
    Hippy,
    Chic,
    Arty,
    Practical,
    Sporty,
    Glam,
    Geeky,
    Hipster
}
