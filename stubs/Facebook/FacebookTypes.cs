// Stand-in for the Facebook SDK for Unity (Facebook.Unity): the result, token and method types the game
// uses. There is never an access token.
using System.Collections.Generic;

namespace Facebook.Unity
{
    public enum HttpMethod
    {
        GET
    }

    public interface IGraphResult
    {
        string Error { get; }

        string RawResult { get; }

        IDictionary<string, object> ResultDictionary { get; }

        UnityEngine.Texture2D Texture { get; }
    }

    public interface ILoginResult
    {
        bool Cancelled { get; }

        string Error { get; }
    }

    public class AccessToken
    {
        private AccessToken()
        {
        }

        /// <summary>
        /// Null: no one is logged in.
        /// </summary>
        public static AccessToken CurrentAccessToken { get { return null; } }

        public string UserId { get { return null; } }
    }
}
