/// <summary>
/// A lazily created singleton that holds the current GameState and GameView, with static shortcuts
/// to both and to the state's clock. Initialise installs the given state, or a fresh one, calls its
/// Init, and rebuilds the view and GameTools. StartNewTown marks the old player's game as completed
/// and initialises a new state from the old one. Update only advances the clock, and
/// SetNewGameState swaps the state and reinitialises GameTools without calling GameState.Init.
/// </summary>
public class GameWorld
{
    private static GameWorld instance = null;

    private GameState gameState = new GameState();
    private GameView gameView = new GameView();

    private GameWorld()
    {
    }

    public static GameWorld Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GameWorld();
            }

            return instance;
        }
    }

    public static GameState GameState
    {
        get
        {
            return Instance.gameState;
        }
    }

    public static GameTime GameTime
    {
        get
        {
            return GameState.gameTime;
        }
    }

    public static GameView GameView
    {
        get
        {
            return Instance.gameView;
        }
    }

    public void Initialise()
    {
        this.gameState = new GameState();
        Initialise(this.gameState);
    }
	
	public void Initialise(GameState gameState)
	{
	    if (gameState == null)
	    {
	        gameState = new GameState();
	    }
	    
	    this.gameState = gameState;
        gameState.Init();

        gameView = new GameView();
        GameTools.Init();
    }

    public void StartNewTown()
    {
        GameState oldGameState = this.gameState;
        oldGameState.player.GameCompleted();

        GameState gameState = new GameState();
        this.gameState = gameState;
        gameState.Init(oldGameState);
    }

	public void Update(float deltaTime)
	{
        GameTime.Update(deltaTime);
	}

	public static void SetNewGameState(GameState gameState)
	{
	    GameWorld.Instance.gameState = gameState;
	    GameTools.Init();
	}

	public static void SetNewGameView(GameView gameView)
	{
	    GameWorld.Instance.gameView = gameView;
	}
}
