/*
 * Result type that carries the loaded PlayerStats alongside the Status inherited from Result.
 */
using Com.Google.Android.Gms.Common.Api;

namespace Com.Google.Android.Gms.Games.Stats {
    public interface Stats_LoadPlayerStatsResult : Result {
        PlayerStats getPlayerStats();
    }
}
