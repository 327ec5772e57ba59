/// <summary>
/// Holds a string dataset with one guessed flag per entry. Set installs a dataset and clears every
/// flag, reusing the flag array when its length already matches; Clear, or Set with null, empties
/// both arrays and resets the type to None.
/// </summary>
public class ProblemGameDataTracking
{
    public enum DataType : int { None = 0, Information }

    public DataType dataType;

    public string[] dataset;
    public bool[] guessedAlready;

    public ProblemGameDataTracking()
    {
    }

    public void Clear()
    {
        dataType = DataType.None;
        dataset = new string[0];
        guessedAlready = new bool[0];
    }

    public void Set(string[] dataset, DataType dataType)
    {
        if (dataset == null)
        {
            Clear();
            return;
        }

        this.dataType = dataType;
        this.dataset = dataset;

        if (guessedAlready == null || guessedAlready.Length != dataset.Length)
        {
            guessedAlready = new bool[dataset.Length];
        }

        for (int i = 0; i < dataset.Length; i++)
        {
            guessedAlready[i] = false;
        }
    }
}
