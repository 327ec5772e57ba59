/// <summary>
/// Mood meter configs, from ClientMood alone through ClientMoodAndRelationship to All.
/// </summary>
internal enum MoodMeterConfig {
    ClientMood,
    ClientMoodAndRelationship,
    All
}
