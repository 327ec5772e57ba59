/*
 * Internal interface for a platform client implementation: fetches player stats through a callback
 * with a status code, builds a platform configuration from client settings, creates token clients,
 * and sets popup gravity on an API client pointer.
 */
using GooglePlayGames.Native.PInvoke;

namespace GooglePlayGames
{
    using System;
    using GooglePlayGames.BasicApi;
    using GooglePlayGames.Native;
    using UnityEngine;

    internal interface IClientImpl {
        void GetPlayerStats(IntPtr apiClientPtr, Action<CommonStatusCodes, GooglePlayGames.BasicApi.PlayerStats> callback);
        GooglePlayGames.Native.PInvoke.PlatformConfiguration CreatePlatformConfiguration(PlayGamesClientConfiguration clientConfig);
        TokenClient CreateTokenClient(bool reset);
        void SetGravityForPopups(IntPtr apiClient, Gravity gravity);
    }
}
