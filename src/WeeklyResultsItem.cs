/*
 * Plain data holder of weekly integer totals with two integer IDs and a string ID.
 */
using FullSerializer;

public class WeeklyResultsItem
{
	public int coins;
	public int rep;
	public int xp;
	public int problems;
	public int id1;
	public int id2;
	public string idStr;
}
