using System.Collections.Generic;

/// <summary>
/// A character's named looks ("main", a planned event's look, "photofit", "picture", ...), one of
/// which is worn. storedAppearanceName remembers the look worn before a salon visit so that the
/// change can be counted later.
/// </summary>
public class CharacterAppearances
{
    [FullSerializer.fsProperty]
    private Dictionary<string, CharacterAppearance> appearances = new Dictionary<string, CharacterAppearance>();

    [FullSerializer.fsProperty]
    private string currentAppearanceName = string.Empty;

    public string storedAppearanceName = string.Empty;

    public string CurrentName
    {
        get { return currentAppearanceName; }
    }

    /// <summary>
    /// A look added under a name that is already taken replaces it.
    /// </summary>
    public void AddAppearance(string name, CharacterAppearance appearance)
    {
        appearances[name] = appearance;
    }

    /// <summary>
    /// Null when there is no look of that name.
    /// </summary>
    public CharacterAppearance GetAppearance(string name)
    {
        CharacterAppearance appearance;
        if (name != null && appearances.TryGetValue(name, out appearance))
        {
            return appearance;
        }

        return null;
    }

    public void SetCurrentAppearance(string name)
    {
        currentAppearanceName = name;
    }

    public void RemoveAppearance(string name)
    {
        appearances.Remove(name);
    }
}
