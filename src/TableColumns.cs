/// <summary>
/// Column indices of the activities table.
/// </summary>
public enum TableColumns
{
    Type = 3
}
