/*
 * Handles the coin display during character creation. Populate zeroes the player's coins and shows
 * Next. PopulateCoins later grants a starting amount read from the rewards table and refreshes
 * both the global coin display and the flow's coin display.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class CreateScreenKittyPhone : MonoBehaviour
{
    public CreateCharacterFlow createFlow;
    public KittyPauseButton flowKittyButton;

    public void Populate()
    {
        SceneToolbox.SetActive(createFlow.nextButton.gameObject, true);

        GameWorld.GameState.player.coins = 0;
        flowKittyButton.UpdateCoins(GameWorld.GameState.player.coins, false);
    }

    public void PopulateCoins()
    {
        //Determine starting coins from spreadsheet
        SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("rewards");
        string startCoins = table.GetValue( "#startingCoins", "Value" );
        // Convert.ToInt32 throws FormatException if the cell does not hold a whole number.
        int startAmount = System.Convert.ToInt32(startCoins);

        //Add starting amount to player
        GameWorld.GameState.AddCoins(startAmount, true);
        Top.Instance.UpdateCoins(false);

        flowKittyButton.UpdateCoins(GameWorld.GameState.player.coins, true);
    }

}
