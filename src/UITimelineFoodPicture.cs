/*
 * Draws a food picture from spreadsheet data. The food number picks a country table, the food key
 * picks a row, and that row supplies the food sprite and whether the food sits in a bowl or on a
 * plate. If the key has no row, nothing is changed.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITimelineFoodPicture : MonoBehaviour {
    public UIImage foodImage;
    public UIImage plateImage;
    public UIImage placematImage;
    public Image tableImage;
    public Image wallImage;

    /// <summary>
    /// Row buffer reused across calls and filled by reference.
    /// </summary>
    SpreadsheetTableRow foodSpreadsheetRow = new SpreadsheetTableRow();

    public void Populate(TimelineFoodPicture foodPictureData)
    {
        string foodSpreadsheetName = FoodHelper.GetFoodCountrySpreadsheetByNumber(foodPictureData.foodSpreadsheetNumber);
        SpreadsheetTable spreadsheet = SpreadsheetDatabase.Instance.GetTable(foodSpreadsheetName);

        if (spreadsheet.TryGetRowByKey(foodPictureData.foodKey, ref foodSpreadsheetRow))
        {
            string spriteForFood = foodSpreadsheetRow.GetValueFromColumn("Asset Name");
            foodImage.ChangeSprite(spriteForFood);

            string category = foodSpreadsheetRow.GetValueFromColumn("bowl/plate");
            // Any category other than bowl gets the plate sprite.
            if (ToolBox.StringCompare(category, "bowl")) { plateImage.ChangeSprite("Plates-bowl"); }
            else { plateImage.ChangeSprite("Plates-plates"); }
            
            // Native sizes are set before the pivots are taken from the sprites.
            foodImage.SetNativeSize();
            plateImage.SetNativeSize();
            
            // Position the picture
            UpdatePositions();

            // Set wall colour
            wallImage.color = foodPictureData.wallColor;           
        }
    }

    public void UpdatePositions()
    {
        SceneToolbox.UIUpdateImagePivotFromSprite(foodImage, true);

        SceneToolbox.UIUpdateImagePivotFromSprite(plateImage, true);
    }
}
