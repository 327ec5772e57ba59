/// <summary>
/// Bundles the game state, the game view and two debug snapshots, which SaveHelper serializes into
/// one save file.
/// </summary>
public class SaveData
{
	public GameState gameState;
	public RelationshipDebug.RelationshipDebugSaveData relationshipDebug;
	public SimulationDebug.SimulationDebugSaveData simulationDebug;
	public GameView gameView;
}
