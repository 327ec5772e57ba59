// Stand-in for the Unity engine (UnityEngine.Networking): UnityWebRequest, DownloadHandlerBuffer,
// UploadHandlerRaw. No request leaves the machine: with the setting GAME_ONLINE_STORE=<folder> every request
// goes to the local stand-in of the game's online store (stubs/OnlineStore, started once for that folder),
// keeping its path and query, through System.Net.Http, and is answered before the next frame; without it each
// request ends at once as a connection failure. Send() answers an AsyncOperation that a coroutine can wait for.
// As in Unity, `error` is set for a connection failure only; a server's status is in responseCode and the body.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public abstract class DownloadHandler : IDisposable
    {
        internal byte[] m_Data = new byte[0];

        public byte[] data
        {
            get { return m_Data; }
        }

        public string text
        {
            get { return System.Text.Encoding.UTF8.GetString(m_Data); }
        }

        public void Dispose()
        {
        }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public abstract class UploadHandler : IDisposable
    {
        internal byte[] m_Data;

        public byte[] data
        {
            get { return m_Data; }
        }

        public string contentType { get; set; } = "application/octet-stream";

        public void Dispose()
        {
        }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            m_Data = data;
        }
    }

    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient s_Client = new HttpClient(new SocketsHttpHandler { UseProxy = false });
        static OnlineStore.DocumentStore s_Store;

        readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>();
        Task m_Task;

        public UnityWebRequest()
        {
        }

        public UnityWebRequest(string url) : this(url, "GET")
        {
        }

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public string url { get; set; }
        public string method { get; set; } = "GET";
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public int timeout { get; set; }

        public bool isDone
        {
            get { return m_Task != null && m_Task.IsCompleted; }
        }

        public bool isNetworkError { get; private set; }

        public static UnityWebRequest Get(string uri)
        {
            UnityWebRequest r = new UnityWebRequest(uri, "GET");
            r.downloadHandler = new DownloadHandlerBuffer();
            return r;
        }

        public void SetRequestHeader(string name, string value)
        {
            m_Headers[name] = value;
        }

        public AsyncOperation Send()
        {
            return SendWebRequest();
        }

        public AsyncOperation SendWebRequest()
        {
            UnityWebRequestAsyncOperation op = new UnityWebRequestAsyncOperation(this);
            string folder = Environment.GetEnvironmentVariable("GAME_ONLINE_STORE");
            if (string.IsNullOrEmpty(folder))
            {
                isNetworkError = true;
                error = "Cannot connect to destination host";
                m_Task = Task.CompletedTask;
            }
            else
            {
                if (s_Store == null || s_Store.Folder != System.IO.Path.GetFullPath(folder))
                {
                    if (s_Store != null)
                    {
                        s_Store.Stop();
                    }
                    s_Store = new OnlineStore.DocumentStore(folder);
                }
                m_Task = Run(new Uri(new Uri(s_Store.BaseAddress), new Uri(url).PathAndQuery));
                // The call blocks until the store has answered, so isDone is already true when
                // SendWebRequest returns, unlike Unity, where the request runs in the background
                // and isDone stays false until a later frame.
                m_Task.Wait();
            }
            Engine.WatchOperation(op, () => m_Task.IsCompleted);
            return op;
        }

        async Task Run(Uri address)
        {
            try
            {
                using (HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(method), address))
                {
                    if (uploadHandler != null && uploadHandler.data != null)
                    {
                        message.Content = new ByteArrayContent(uploadHandler.data);
                        message.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType);
                    }
                    foreach (KeyValuePair<string, string> h in m_Headers)
                    {
                        if (!message.Headers.TryAddWithoutValidation(h.Key, h.Value) && message.Content != null)
                        {
                            message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                    }
                    using (System.Threading.CancellationTokenSource cts = new System.Threading.CancellationTokenSource(timeout > 0 ? TimeSpan.FromSeconds(timeout) : System.Threading.Timeout.InfiniteTimeSpan))
                    using (HttpResponseMessage response = await s_Client.SendAsync(message, cts.Token).ConfigureAwait(false))
                    {
                        responseCode = (long)response.StatusCode;
                        byte[] body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                        if (downloadHandler != null)
                        {
                            downloadHandler.m_Data = body;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                isNetworkError = true;
                error = e is TaskCanceledException ? "Request timeout" : "Cannot connect to destination host";
            }
        }

        public void Dispose()
        {
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            webRequest = request;
        }

        public UnityWebRequest webRequest { get; private set; }
    }
}
