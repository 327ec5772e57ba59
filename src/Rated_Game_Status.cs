/// <summary>
/// Values of Player.ratedGameStatus: 0 not rated, 1 sent to rate the game, 2 rating not supported.
/// </summary>
public static class Rated_Game_Status
{
    public static class STATUS
    {
        public const int RATE_THEY_CAN = 1;
    }
}
