/*
 * Shows a meal's sprite on a plate or bowl. The meal's data comes from the country food table
 * chosen from its key, and the food is positioned and pivoted to suit the dish.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIFoodImage : MonoBehaviour 
{
    // Inspector assigned
    public SpriteCollection foodSpriteCollection;
    public RectTransform foodParentRT;

    public Image foodImage;
    public Image plateImage;

    /// <summary>
    /// Reused row buffer that TryGetRowByKey fills by reference.
    /// </summary>
    SpreadsheetTableRow foodSpreadsheetRow = new SpreadsheetTableRow();

    public void Populate (string foodKey)
    {
        // The meal key gives a table number, and that number gives the name of the country's food
        // table.
        int tableNum = FoodHelper.GetFoodCountrySpreadsheetNumberFromMealKey(foodKey);
        SpreadsheetTable foodTable = SpreadsheetDatabase.Instance.GetTable(FoodHelper.GetFoodCountrySpreadsheetByNumber(tableNum));

        // A key not found in its table leaves both images as they were.
        if (foodTable.TryGetRowByKey(foodKey, ref foodSpreadsheetRow))
        {
            string imageLocStr = foodSpreadsheetRow.GetValueFromColumn("Asset Name");
            foodImage.sprite = foodSpriteCollection.GetSpriteByName(imageLocStr);

            string bowlOrPlateStr = foodSpreadsheetRow.GetValueFromColumn("bowl/plate");
            // Any value other than "bowl" gets the plate sprite.
            if (ToolBox.StringCompare(bowlOrPlateStr, "bowl"))
            {
                plateImage.sprite = foodSpriteCollection.GetSpriteByName("Plates-bowl");
                foodParentRT.localPosition =  new Vector3(foodParentRT.localPosition.x, 0.0f, foodParentRT.localPosition.z);
            }
            else
            {
                plateImage.sprite = foodSpriteCollection.GetSpriteByName("Plates-plates");
                // On a plate, the food sits 10 units higher than in a bowl, where it sits at y =
                // 0.
                foodParentRT.localPosition =  new Vector3(foodParentRT.localPosition.x, 10.0f, foodParentRT.localPosition.z);
            }

            // Images are sized to their sprites before the pivots are updated from those sprites.
            foodImage.SetNativeSize();
            plateImage.SetNativeSize();

            SceneToolbox.UIUpdateImagePivotFromSprite(foodImage, true);
            SceneToolbox.UIUpdateImagePivotFromSprite(plateImage, true);
        }
    }
}
