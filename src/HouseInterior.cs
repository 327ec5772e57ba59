/// <summary>
/// Holds a town key and the interior's chosen parts, each with an identifier, design key and up to
/// three colour numbers.
/// </summary>
public class HouseInterior {

	public string townKey;
	public BetterList<HouseInteriorPartDefinition> definitionList = new BetterList<HouseInteriorPartDefinition>();
}

public class HouseInteriorPartDefinition {

	public string identifier;
	public string key;
	public int colorNumber1;
	public int colorNumber2;
	public int colorNumber3;
}
