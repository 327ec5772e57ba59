/*
 * Picks a food the other character can eat and builds a four-option question around it.
 * HandleSetupFoodPrototypeNode runs SetupFoodVariables, which tries the 15 nationality tables in
 * random order and up to 20 rows of each until a row passes the character's meat and food-category
 * scoring. The story then receives the nationality's display name and follows "nationality".
 * SetupChoicesForFood later adds three random distractor foods from other nationalities, shuffles
 * all four, and fills the bubble's buttons with the food keys as tags. SetChosenFood stores the
 * player's pick and exposes its display text as "foodName".
 */
using System;
using System.Text;
using UnityEngine;

#region


#endregion

public class FoodChatSubController : MonoBehaviour
{
    public UIFoodImage foodImagePrefab;

    string chosenFoodKey;
    /// <summary>
    /// Stays -1 until a food is found, then holds the index of the nationality table that food came
    /// from.
    /// </summary>
    int foodNationality = -1;
    public string CorrectFoodKey { get { return this.correctFoodKey; } }
    /// <summary>
    /// Empty until SetupFoodVariables finds a food. Both search loops stop once it is non-empty, so
    /// a later call keeps the first food.
    /// </summary>
    string correctFoodKey = string.Empty;

    public void HandleSetupFoodPrototypeNode(StoryContext context, FullSerializer.fsData nodeData)
    {
        this.SetupFoodVariables();

        context.SetVariable("foodNationality", GameText.GetString(FoodHelper.GetFoodCountryKeyByNumber(this.foodNationality)));
        context.GoToNamedOutput(nodeData, "nationality");
    }

    public void SetChosenFood(string foodKey, StoryContext context)
    {
        this.chosenFoodKey = foodKey;
        context.SetVariable("foodName", GameText.GetString(this.chosenFoodKey));
    }

    void SetupFoodVariables()
    {
        BetterList<int> nationalitiesWithoutCatAccount = new BetterList<int>();
        int count;

        for (count = 0; count < 15; count++)
        {
            nationalitiesWithoutCatAccount.Add(count);
        }

        BetterList<int> foodsIndices = new BetterList<int>();
        SpreadsheetTableRow dataRow = new SpreadsheetTableRow();

        // Nationalities are drawn without replacement. If all 15 are tried without a match,
        // correctFoodKey stays empty and foodNationality stays -1.
        while (string.IsNullOrEmpty(this.correctFoodKey) && nationalitiesWithoutCatAccount.Count > 0)
        {
            int nationalityChoice = UnityEngine.Random.Range(0, nationalitiesWithoutCatAccount.Count);
            int nationalityIndex = nationalitiesWithoutCatAccount[nationalityChoice];

            nationalitiesWithoutCatAccount.RemoveAt(nationalityChoice);

            // Rows 1–20 are refilled for each new table, because the inner loop only ends without
            // a food once the list has been emptied.
            for (count = 1; count <= 20; count++)
            {
                foodsIndices.Add(count);
            }

            SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable(FoodHelper.GetFoodCountrySpreadsheetByNumber(nationalityIndex));

            while (string.IsNullOrEmpty(this.correctFoodKey) && foodsIndices.Count > 0)
            {
                nationalityChoice = UnityEngine.Random.Range(0, foodsIndices.Count);

                int foodIndex = foodsIndices[nationalityChoice];

                foodsIndices.RemoveAt(nationalityChoice);

                if (table.TryGetRowByIndex(foodIndex, ref dataRow))
                {
                    bool dietFits = true;
                    int i;
                    
                    // Scans the five meat columns starting at redMeatColumn, but only the first
                    // column marked 1 is tested. The row is rejected if the character scores that
                    // meat type below zero; a row with no column marked 1 passes.
                    for (i = 0; i <= 4; i++)
                    {
                        int meatCol = FoodHelper.redMeatColumn + i;
                        int fits = int.Parse(dataRow.GetValueFromColumnIndex(meatCol));

                        if (fits == 1)
                        {
                            if (GameWorld.GameState.otherCharacter.Personality.foodMeatScoring[i] < 0)
                            {
                                dietFits = false;
                            }

                            break;
                        }
                    }

                    if (!dietFits)
                    {
                        continue;
                    }

                    FoodCategory firstFoodCategory = FoodHelper.GetFoodCategoryFromString(dataRow.GetValueFromColumnIndex(FoodHelper.categoryColumn));
                    FoodCategory secondFoodCategory = FoodHelper.GetFoodCategoryFromString(dataRow.GetValueFromColumnIndex(FoodHelper.categoryColumn + 1));

                    // A negative score for either listed category rejects the row, and an
                    // UnknownType category is ignored.
                    if (firstFoodCategory != FoodCategory.UnknownType
                        && GameWorld.GameState.otherCharacter.Personality.foodCategoryScoring[(int)firstFoodCategory] < 0)
                    {
                        continue;
                    }

                    if (secondFoodCategory != FoodCategory.UnknownType 
                        && GameWorld.GameState.otherCharacter.Personality.foodCategoryScoring[(int)secondFoodCategory] < 0)
                    {
                        continue;
                    }

                    // Column 0 holds the food's text key, which also serves as its identity in the
                    // choice list.
                    this.correctFoodKey = dataRow.GetValueFromColumnIndex(0);
                    this.foodNationality = nationalityIndex;
                }
            }
        }

        print("food choice = " + GameText.GetString(this.correctFoodKey));
    }

    public void SetupChoicesForFood(UIChoiceBubble bubble, string stringFormat)
    {
        BetterList<string> choices = new BetterList<string>();

        choices.Add(this.correctFoodKey);

        // Distractors are taken from a random nationality other than the correct one, using row
        // 1–20 read straight from arrayData column 0. Keys already in the list are skipped, so the
        // loop runs until four distinct keys exist.
        while (choices.Count < 4)
        {
            int randomNationality = UnityEngine.Random.Range(0, 15);

            if (randomNationality == this.foodNationality)
            {
                continue;
            }

            SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable(FoodHelper.GetFoodCountrySpreadsheetByNumber(randomNationality));
            int randomFoodNumber = UnityEngine.Random.Range(0, 20) + 1;
            string foodKey = table.arrayData[randomFoodNumber][0];

            if (choices.Contains(foodKey))
            {
                continue;
            }
            else
            {
                choices.Add(foodKey);
            }
        }

        // Shuffling places the correct food at a random button position instead of always first.
        ToolBox.Shuffle(choices);

        for (int i = 0; i < choices.size; i++)
        {
            string optionName = GameText.GetString(choices[i]);
            UIChoiceButton button = bubble.ShowButton(i, optionName);
            // The button tag carries the raw food key, the same kind of value as CorrectFoodKey
            // and the keys passed to SetChosenFood.
            button.tag = choices[i];

            // Each button gets its own instance of the food image prefab, which is activated and
            // populated before being added to the button.
            GameObject imageNode = GameObject.Instantiate(this.foodImagePrefab.gameObject);

            SceneToolbox.SetActive(imageNode, true);

            UIFoodImage foodImage = imageNode.GetComponent<UIFoodImage>();

            foodImage.Populate(choices[i]);
            button.AddItem(imageNode, true);
        }
    }
}
