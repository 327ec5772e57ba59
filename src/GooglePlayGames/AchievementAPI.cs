/*
 * Declares a delegate taking an id and a double progress, answering through a bool callback.
 */
using System;

namespace GooglePlayGames
{
    using UnityEngine;
    using UnityEngine.SocialPlatforms;

    internal delegate void ReportProgress(string id, double progress, Action<bool> callback);
}
