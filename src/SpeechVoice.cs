/// <summary>
/// Speech voice styles, with Normal as the zero default.
/// </summary>
public enum SpeechVoice {
    Normal,
    Posh,
    Earthy,
    Trendy,
    Nerdy
}
