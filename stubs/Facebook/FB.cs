// Stand-in for the Facebook SDK for Unity (Facebook.Unity.FB): the calls the game makes, answering as a
// device where no one is logged in to Facebook. Init succeeds; a log-in answers cancelled; a Graph API
// call answers an error. No key, account or token is made.
using System.Collections.Generic;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void FacebookDelegate<T>(T result);

    public static class FB
    {
        private static bool isInitialized;

        public static bool IsInitialized { get { return isInitialized; } }

        /// <summary>
        /// Never true: there is no Facebook account on this device and a log-in is always cancelled.
        /// </summary>
        public static bool IsLoggedIn { get { return false; } }

        public static void Init(InitDelegate onInitComplete)
        {
            isInitialized = true;
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            if (callback != null)
            {
                callback(new LoginResult());
            }
        }

        public static void LogOut()
        {
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            if (callback != null)
            {
                callback(new GraphResult());
            }
        }

        private class LoginResult : ILoginResult
        {
            public bool Cancelled { get { return true; } }

            public string Error { get { return null; } }
        }

        private class GraphResult : IGraphResult
        {
            private readonly Dictionary<string, object> resultDictionary = new Dictionary<string, object>();

            public string Error { get { return "Facebook: no user is logged in"; } }

            public string RawResult { get { return null; } }

            public IDictionary<string, object> ResultDictionary { get { return resultDictionary; } }

            public UnityEngine.Texture2D Texture { get { return null; } }
        }
    }
}
