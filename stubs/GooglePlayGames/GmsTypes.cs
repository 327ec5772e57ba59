// Stand-in for the Google Play services Java bindings (Com.Google.Android.Gms): the types the game's
// Com/Google/Android/Gms interfaces name. No member of them is called.
namespace Com.Google.Android.Gms.Common.Api
{
    public class Status
    {
    }

    public class GoogleApiClient
    {
    }

    public class PendingResult<R>
    {
    }
}

namespace Com.Google.Android.Gms.Games.Stats
{
    public class Stats_LoadPlayerStatsResultObject
    {
    }
}
