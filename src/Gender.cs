/// <summary>
/// Two genders: Male at zero and Female at one.
/// </summary>
public enum Gender {
    Male,
    Female
}
