/*
 * Drives the placing of new buildings through a build area and a shop screen. Picking a shop entry
 * sets the area's size and building key and switches it to building mode. PlaceCurrentBulding then
 * asks the area to place the current building, but only while that mode is on. Shop lists come
 * from the houses and places spreadsheet tables under fixed keys. The O, B and L keys open the
 * area or the shop when not already building.
 */
using UnityEngine;

public class KittyvilleNewBuilder : MonoBehaviour
{
    public KittyvilleBuildArea buildArea;
    public BuildingShopScreen buildingShopScreen;
    public UtilitiesShop utilityShop;

    /// <summary>
    /// Build mode is tied to whether the build area's GameObject is active.
    /// </summary>
    public bool InBuildMode { get { return buildArea.gameObject.activeSelf; } }

    private void Start()
    {
        SceneToolbox.SetActive(buildingShopScreen.gameObject, false);

        // Assignment replaces any handler the shop already had.
        buildingShopScreen.BuildingSelected = OnBuildingSelected;
    }

    private void Update()
    {
        if(Input.GetKeyDown(KeyCode.O) && !InBuildMode)
        {
            // Activates with whatever building and size the area already holds.
            buildArea.Activate(KittyvilleBuildArea.BuildMode.Building);
        }

        if (Input.GetKeyDown(KeyCode.B) && !InBuildMode)
        {
            // The second flag is true for houses and false for locations; both lists pass true as
            // the third.
            buildingShopScreen.Populate(GetHouseList(), true, true);
        }

        if (Input.GetKeyDown(KeyCode.L) && !InBuildMode)
        {
            buildingShopScreen.Populate(GetLocationList(), false, true);
        }
    }

    public void PlaceCurrentBulding()
    {
        if (InBuildMode)
        {
            buildArea.PlaceCurrentBuilding(false);
        }
    }

    void OnBuildingSelected(BuildingInformation buildingInfo)
    {
        // Size and key are set before Activate, so the area already holds the chosen building when
        // it turns on.
        buildArea.SetBuildingSize(buildingInfo.buildingWidth, buildingInfo.buildingHeight);
        buildArea.SetBuilding(buildingInfo.key);
        buildArea.Activate(KittyvilleBuildArea.BuildMode.Building);
    }

    /// <summary>
    /// A new list is built on every call, so each press of B fills the shop afresh.
    /// </summary>
    BetterList<BuildingInformation> GetHouseList()
    {
        BetterList<BuildingInformation> buildingInfos = new BetterList<BuildingInformation>();

        // Four fixed keys, in this order, make up the house list.
        SpreadsheetTable housesTable = SpreadsheetDatabase.Instance.GetTable("houses");
        buildingInfos.Add(MakeHouseBuildingInformationFromKey("#house001", housesTable));
        buildingInfos.Add(MakeHouseBuildingInformationFromKey("#house002", housesTable));
        buildingInfos.Add(MakeHouseBuildingInformationFromKey("#house003", housesTable));
        buildingInfos.Add(MakeHouseBuildingInformationFromKey("#house004", housesTable));

        return buildingInfos;
    }

    BuildingInformation MakeHouseBuildingInformationFromKey(string key, SpreadsheetTable housesTable)
    {
        BuildingInformation buildingInformation = new BuildingInformation();
        buildingInformation.key = key;
        // House rows keep the width at index 4, the height at index 5 and the image name at index
        // 2 of the row array.
        SpreadsheetTableRow mainRow = housesTable.GetRowByKey(key);
        string[] rowData = mainRow.GetRowArrayData();
        // int.Parse throws if a cell is not an integer, which stops the whole list from being
        // built.
        buildingInformation.buildingWidth = int.Parse(rowData[4]);
        buildingInformation.buildingHeight = int.Parse(rowData[5]);
        buildingInformation.imageName = rowData[2];
        return buildingInformation;
    }

    BetterList<BuildingInformation> GetLocationList()
    {
        BetterList<BuildingInformation> buildingInfos = new BetterList<BuildingInformation>();

        SpreadsheetTable placesTable = SpreadsheetDatabase.Instance.GetTable("places");
        // Thirty-two fixed keys in order; #location002 and #location033 are not among them.
        buildingInfos.Add(MakePOIBuildingInformationFromKey("#location001", placesTable));
        buildingInfos.Add(MakePOIBuildingInformationFromKey("#location003", placesTable));
        buildingInfos.Add(MakePOIBuildingInformationFromKey("#location004", placesTable));
        buildingInfos.Add(MakePOIBuildingInformationFromKey("#location005", placesTable));
        buildingInfos.Add(MakePOIBuildingInformationFromKey("#location006", placesTable));
        buildingInfos.Add(MakePOIBuildingInformationFromKey("#location007", placesTable));
        buildingInfos.Add(MakePOIBuildingInformationFromKey("#location008", placesTable));
        buildingInfos.Add(MakePOIBuildingInformationFromKey("#location009", placesTable));
        buildingInfos.Add(MakePOIBuildingInformationFromKey("#location010", placesTable));
        buildingInfos.Add(MakePOIBuildingInformationFromKey("#location011", placesTable));
        buildingInfos.Add(MakePOIBuildingInformationFromKey("#location012", placesTable));
        buildingInfos.Add(MakePOIBuildingInformationFromKey("#location013", placesTable));
        buildingInfos.Add(MakePOIBuildingInformationFromKey("#location014", placesTable));
        buildingInfos.Add(MakePOIBuildingInformationFromKey("#location015", placesTable));
        buildingInfos.Add(MakePOIBuildingInformationFromKey("#location016", placesTable));
        buildingInfos.Add(MakePOIBuildingInformationFromKey("#location017", placesTable));
        buildingInfos.Add(MakePOIBuildingInformationFromKey("#location018", placesTable));
        buildingInfos.Add(MakePOIBuildingInformationFromKey("#location019", placesTable));
        buildingInfos.Add(MakePOIBuildingInformationFromKey("#location020", placesTable));
        buildingInfos.Add(MakePOIBuildingInformationFromKey("#location021", placesTable));
        buildingInfos.Add(MakePOIBuildingInformationFromKey("#location022", placesTable));
        buildingInfos.Add(MakePOIBuildingInformationFromKey("#location023", placesTable));
        buildingInfos.Add(MakePOIBuildingInformationFromKey("#location024", placesTable));
        buildingInfos.Add(MakePOIBuildingInformationFromKey("#location025", placesTable));
        buildingInfos.Add(MakePOIBuildingInformationFromKey("#location026", placesTable));
        buildingInfos.Add(MakePOIBuildingInformationFromKey("#location027", placesTable));
        buildingInfos.Add(MakePOIBuildingInformationFromKey("#location028", placesTable));
        buildingInfos.Add(MakePOIBuildingInformationFromKey("#location029", placesTable));
        buildingInfos.Add(MakePOIBuildingInformationFromKey("#location030", placesTable));
        buildingInfos.Add(MakePOIBuildingInformationFromKey("#location031", placesTable));
        buildingInfos.Add(MakePOIBuildingInformationFromKey("#location032", placesTable));
        buildingInfos.Add(MakePOIBuildingInformationFromKey("#location034", placesTable));

        return buildingInfos;
    }

    BuildingInformation MakePOIBuildingInformationFromKey(string key, SpreadsheetTable placesTable)
    {
        BuildingInformation buildingInformation = new BuildingInformation();
        buildingInformation.key = key;

        SpreadsheetTableRow mainRow = placesTable.GetRowByKey(key);
        string[] rowData = mainRow.GetRowArrayData();
        // Place rows hold the size one column lower than house rows: width at index 3 and height
        // at index 4, with the image name still at 2.
        buildingInformation.buildingWidth = int.Parse(rowData[3]);
        buildingInformation.buildingHeight = int.Parse(rowData[4]);
        buildingInformation.imageName = rowData[2];

        return buildingInformation;
    }
}
