/*
 * Rebuilds the runtime parts of a GameState after FullSerializer has deserialised it. It
 * reconnects the database, wraps it in a new DBAccess, and repairs a negative game clock from the
 * newest DBEdge timestamp. It then reattaches the map and reinitialises the simulation,
 * achievements and weekly missions in a fixed order. Finally it recomputes relationship
 * compatibility for every character, fills in a blank town name, and unlocks the kitty box, feed,
 * shop and invite features for players past the early game.
 */
using System;
using FullSerializer;
using System.Collections.Generic;

public class GameStateProcessor : fsObjectProcessor
{
    public override void OnAfterDeserialize(Type storageType, object instance)
    {
        base.OnAfterDeserialize(storageType, instance); 

        GameState gameState = instance as GameState;

        // Connect must run before the DBAccess is built and before FixGameTime, since both use
        // this database connection.
        gameState.database.Connect(false);
        gameState.dbAccess = new DBAccess(gameState.database);

        // The clock is repaired before the later Init calls and before the last-visited stamp
        // below reads gameTime.CurrentDateTime.
        FixGameTime(gameState);

        // The map receives its back-reference to the state before MapLoaded runs.
        gameState.map.SetGameState(gameState);
        gameState.map.MapLoaded();
     
        //update created variables
        gameState.gameSimulation.Init(gameState);  //need to do this first as wardingSystem needs to know about poi, which is added in gameState init
        gameState.player.achievements.Init(gameState.stats);
        gameState.player.weeklyMissions.Init(gameState);

        gameState.kittyvilleParameters.gameTimeWhenLastVisited = gameState.gameTime.CurrentDateTime; 

        BetterList<Character> characterList = gameState.GetFullListOfCharacters();
        CharacterRelationshipUpdater characterRelationshipUpdater = new CharacterRelationshipUpdater();
        characterRelationshipUpdater.CalculateRelationshipCompatibilityForCharacters(gameState, characterList, new CharacterCompatibility(), ActivityHelper.characterScoring);

        if (string.IsNullOrEmpty(gameState.townName))
        {
            gameState.townName = TownNameGenerator.GenerateTownName();
        }

        // If they have played past the tutorial, unlock all features.
        int totalCouplesMoved = gameState.stats.GetIntStatValue(StatStrings.totalCouplesMovedIn);
        // For example, two couples moved in at level 1 unlocks the features, but one couple at
        // level 1 does not. These flags are only ever set to true here, never cleared.
        if (totalCouplesMoved > 1 || gameState.player.GetLevel() > 1)
        {
            gameState.player.progression.kittyBoxUnlocked = true;
            gameState.player.progression.kittyFeedUnlocked = true;
            gameState.player.progression.shopUnlocked = true;
            gameState.player.progression.inviteUnlocked = true;
        }
    }

    private void FixGameTime(GameState gameState)
    {
        // A negative Seconds value is treated as a bad save. The query takes the single DBEdge
        // with the latest Timestamp, and its binary DateTime rebuilds both the date and the
        // seconds. If the table is empty, the clock is left unchanged.
        if (gameState.gameTime.Seconds < 0f)
        {
            // Something went wrong with the serialisation.  Try to fix it.
            string sqlCommand = "SELECT DBEdge.* FROM DBEdge ORDER BY Timestamp Desc LIMIT 1";
            List<DBEdge> dbEdge = gameState.database.Connection.Query<DBEdge>(sqlCommand);
            if (dbEdge != null && dbEdge.Count > 0)
            {
                DBEdge latestEdge = dbEdge[0];
                long binaryTime = latestEdge.Timestamp.ToBinary();
                gameState.gameTime.SetupTimeFromBinary(binaryTime);
                UnityEngine.Debug.Log("GameTime FIXED");
            }
        }
    }
}
