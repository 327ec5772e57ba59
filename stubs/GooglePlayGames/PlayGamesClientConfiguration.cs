// Stand-in for the Google Play Games plugin (GooglePlayGames.BasicApi.PlayGamesClientConfiguration): the
// client settings and their builder, as the game calls them. It holds settings only; no key or account.
namespace GooglePlayGames.BasicApi
{
    public struct PlayGamesClientConfiguration
    {
        public static readonly PlayGamesClientConfiguration DefaultConfiguration = new Builder().Build();

        private readonly bool enableSavedGames;

        private PlayGamesClientConfiguration(Builder builder)
        {
            enableSavedGames = builder.enableSavedGames;
        }

        public class Builder
        {
            internal bool enableSavedGames;

            public Builder EnableSavedGames()
            {
                enableSavedGames = true;
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration(this);
            }
        }
    }
}
