/*
 * Initialises the spreadsheet database, game world and prices, then gives the player a random
 * avatar with speech voice 0.
 */
using UnityEngine;

public class TestSceneTop : MonoBehaviour
{
    void Awake()
    {
        SpreadsheetDatabase.Instance.Initialise(false);
        GameWorld.Instance.Initialise();

        PriceHelper.Init();

        Character avatar = Character.Create();
        avatar.NewRandomCharacter(false);
        GameWorld.GameState.player.avatar = avatar;
        GameWorld.GameState.player.avatar.speechVoice = 0;
    }
}
