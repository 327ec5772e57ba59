// Stand-in for the Unity engine (UnityEngine): WWW, the old download object, handed on to UnityWebRequest
// (System.Net.Http). A coroutine that yields it resumes once the download has ended.
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, System.IDisposable
    {
        readonly UnityWebRequest m_Request;

        public WWW(string url)
        {
            this.url = url;
            m_Request = UnityWebRequest.Get(url);
            m_Request.SendWebRequest();
        }

        public string url { get; private set; }

        public override bool keepWaiting
        {
            get { return !m_Request.isDone; }
        }

        public string error
        {
            get { return m_Request.isDone ? m_Request.error : null; }
        }

        public byte[] bytes
        {
            get { return m_Request.isDone ? m_Request.downloadHandler.data : new byte[0]; }
        }

        // The downloaded image; what is not a readable image gives an 8x8 texture, as in Unity.
        public Texture2D texture
        {
            get
            {
                Texture2D tex = new Texture2D(2, 2);
                if (!tex.LoadImage(bytes))
                {
                    tex = new Texture2D(8, 8);
                }
                return tex;
            }
        }

        public void Dispose()
        {
            m_Request.Dispose();
        }
    }
}
