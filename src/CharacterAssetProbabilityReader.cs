/// <summary>
/// Reads the per-stereotype probability columns of an asset table. The ten columns, one per
/// outer type in StereoType order, start at the column whose header is the first stereotype's
/// name ("Edgy"); where they start differs from table to table. An empty or missing cell reads 0.
/// </summary>
public class CharacterAssetProbabilityReader
{
    private SpreadsheetTable table;
    private int firstStereotypeColumn;

    public CharacterAssetProbabilityReader(SpreadsheetTable table)
    {
        this.table = table;
        this.firstStereotypeColumn = table.GetColumnIndexByName(StereoType.Edgy.ToString());
    }

    public int GetProbability(int rowIndex, int stereotype)
    {
        if (firstStereotypeColumn < 0 || rowIndex < 0 || rowIndex >= table.arrayData.Length)
        {
            return 0;
        }

        string[] row = table.arrayData[rowIndex];
        int column = firstStereotypeColumn + stereotype;

        int probability = 0;
        if (column < row.Length)
        {
            int.TryParse(row[column], out probability);
        }

        return probability;
    }
}
