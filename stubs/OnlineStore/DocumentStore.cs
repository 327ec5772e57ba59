// Stand-in for the game's online server (the document store at the addresses of src/URL.cs), a CouchDB-style
// store served in-process on 127.0.0.1 (System.Net.HttpListener), with only what the game calls and no sign-in:
//   GET /                 200, the connectivity check;
//   GET /<db>/<id>        200 the document, or 404 {"error":"not_found","reason":"missing"|"deleted"};
//   POST /<db>/           a JSON document: no _id gets a new one; it is created when there is no live one,
//                         updated when its _rev is the stored one, deleted (kept as a tombstone) with
//                         "_deleted":true and the stored _rev, else 409; 201 {"ok":true,"id":...,"rev":"N-..."}.
// Documents are files, <folder>/<db>/<id>.json, so what one run posts the next run reads. The config document
// ll-config/google-play-config is seeded from google-play-config.json beside this file when it is not there.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Newtonsoft.Json.Linq;

namespace OnlineStore
{
    public sealed class DocumentStore
    {
        readonly HttpListener m_Listener = new HttpListener();
        readonly object m_Lock = new object();

        public DocumentStore(string folder)
        {
            Folder = Path.GetFullPath(folder);
            string config = DocumentPath("ll-config", "google-play-config");
            if (!File.Exists(config))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(config));
                using (Stream seed = typeof(DocumentStore).Assembly.GetManifestResourceStream("OnlineStore.google-play-config.json"))
                using (FileStream file = File.Create(config))
                {
                    seed.CopyTo(file);
                }
            }

            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            BaseAddress = "http://127.0.0.1:" + port + "/";
            m_Listener.Prefixes.Add(BaseAddress);
            m_Listener.Start();
            m_Listener.BeginGetContext(OnContext, null);
        }

        public string Folder { get; private set; }

        public string BaseAddress { get; private set; }

        public void Stop()
        {
            m_Listener.Close();
        }

        void OnContext(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = m_Listener.EndGetContext(result);
                m_Listener.BeginGetContext(OnContext, null);
            }
            catch (Exception)
            {
                return;     // stopped
            }
            int status;
            string body;
            lock (m_Lock)
            {
                try
                {
                    status = Answer(context.Request, out body);
                }
                catch (Exception e)
                {
                    // a document or a body that isn't JSON: the server answers, as a server does
                    body = Error("bad_request", e.Message);
                    status = 400;
                }
            }
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        int Answer(HttpListenerRequest request, out string body)
        {
            string[] parts = request.Url.AbsolutePath.Trim('/').Split(new[] { '/' }, 2);
            string db = Uri.UnescapeDataString(parts[0]);
            if (db.Length == 0)
            {
                body = "{\"couchdb\":\"Welcome\"}";
                return 200;
            }
            if (request.HttpMethod == "GET" && parts.Length == 2)
            {
                JObject stored = Read(db, Uri.UnescapeDataString(parts[1]));
                if (stored == null || stored.Value<bool>("_deleted"))
                {
                    body = Error("not_found", stored == null ? "missing" : "deleted");
                    return 404;
                }
                body = stored.ToString(Newtonsoft.Json.Formatting.None);
                return 200;
            }
            if (request.HttpMethod == "POST" && parts.Length == 1)
            {
                JObject doc;
                using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
                {
                    doc = JObject.Parse(reader.ReadToEnd());
                }
                return Post(db, doc, out body);
            }
            body = Error("not_found", "missing");
            return 404;
        }

        int Post(string db, JObject doc, out string body)
        {
            string id = doc.Value<string>("_id");
            if (string.IsNullOrEmpty(id))
            {
                id = Guid.NewGuid().ToString("N");
            }
            JObject stored = Read(db, id);
            string storedRev = stored == null ? null : stored.Value<string>("_rev");
            bool live = stored != null && !stored.Value<bool>("_deleted");
            bool delete = doc.Value<bool?>("_deleted") == true;
            if (live ? doc.Value<string>("_rev") != storedRev : delete)
            {
                body = Error("conflict", "Document update conflict.");
                return 409;
            }
            int number = storedRev == null ? 1 : int.Parse(storedRev.Substring(0, storedRev.IndexOf('-'))) + 1;
            string rev = number + "-" + Guid.NewGuid().ToString("N");
            if (delete)
            {
                doc = new JObject { { "_deleted", true } };
            }
            doc["_id"] = id;
            doc["_rev"] = rev;
            string path = DocumentPath(db, id);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, doc.ToString(Newtonsoft.Json.Formatting.None));
            body = new JObject { { "ok", true }, { "id", id }, { "rev", rev } }.ToString(Newtonsoft.Json.Formatting.None);
            return 201;
        }

        JObject Read(string db, string id)
        {
            string path = DocumentPath(db, id);
            return File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : null;
        }

        string DocumentPath(string db, string id)
        {
            return Path.Combine(Folder, Uri.EscapeDataString(db), Uri.EscapeDataString(id) + ".json");
        }

        static string Error(string error, string reason)
        {
            return new JObject { { "error", error }, { "reason", reason } }.ToString(Newtonsoft.Json.Formatting.None);
        }
    }
}
