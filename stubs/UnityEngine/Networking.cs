// Stands in for Unity's networking: WWW, WWWForm and UnityWebRequest over HttpClient (file:// reads the disk; UNITY_HOSTS redirects hosts).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Web
    {
        internal static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        static int pending;

        /// <summary>Waits for the requests under way, so that a host's frames don't outrun them.</summary>
        public static void Settle()
        {
            for (int i = 0; i < 3000 && System.Threading.Volatile.Read(ref pending) > 0; i++)
                System.Threading.Thread.Sleep(5);
        }

        /// <summary>UNITY_HOSTS ("host=http://127.0.0.1:8090,...") sends a host that the code names to this machine.</summary>
        internal static string Route(string url)
        {
            string map = Environment.GetEnvironmentVariable("UNITY_HOSTS") ?? "";
            foreach (string pair in map.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] kv = pair.Split(new[] { '=' }, 2);
                if (kv.Length == 2 && Uri.TryCreate(url, UriKind.Absolute, out Uri u) && u.Host == kv[0].Trim())
                    return kv[1].Trim().TrimEnd('/') + u.PathAndQuery;
            }
            return url;
        }

        internal static async Task<(long code, byte[] body, string error)> Fetch(string url, HttpContent post, Dictionary<string, string> headers)
        {
            System.Threading.Interlocked.Increment(ref pending);
            try
            {
                if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
                {
                    string path = Uri.UnescapeDataString(url.Substring(5)).TrimStart('/');
                    path = "/" + path;
                    return File.Exists(path) ? (200, File.ReadAllBytes(path), null) : (0, new byte[0], "Cannot open file " + path);
                }
                HttpRequestMessage req = new HttpRequestMessage(post == null ? HttpMethod.Get : HttpMethod.Post, Route(url)) { Content = post };
                foreach (KeyValuePair<string, string> h in headers) req.Headers.TryAddWithoutValidation(h.Key, h.Value);
                HttpResponseMessage res = await client.SendAsync(req).ConfigureAwait(false);
                byte[] body = await res.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                return ((long)res.StatusCode, body, res.IsSuccessStatusCode ? null : (int)res.StatusCode + " " + res.ReasonPhrase);
            }
            catch (Exception e) { return (0, new byte[0], e.InnerException?.Message ?? e.Message); }
            finally { System.Threading.Interlocked.Decrement(ref pending); }
        }
    }

    public class WWWForm
    {
        internal MultipartFormDataContent content = new MultipartFormDataContent();
        public void AddField(string name, string value) => content.Add(new StringContent(value ?? ""), name);
        public void AddField(string name, int value) => AddField(name, value.ToString());
        public void AddBinaryData(string name, byte[] data, string fileName = "file.dat", string mimeType = "application/octet-stream")
        {
            ByteArrayContent c = new ByteArrayContent(data ?? new byte[0]);
            c.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(mimeType);
            content.Add(c, name, Path.GetFileName(fileName));
        }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly Task<(long code, byte[] body, string error)> task;
        public readonly string url;
        public WWW(string url) { this.url = url; task = Web.Fetch(url, null, new Dictionary<string, string>()); }
        public WWW(string url, WWWForm form) { this.url = url; task = Web.Fetch(url, form.content, new Dictionary<string, string>()); }
        public WWW(string url, byte[] post) { this.url = url; task = Web.Fetch(url, new ByteArrayContent(post), new Dictionary<string, string>()); }
        public bool isDone => task.IsCompleted;
        public override bool keepWaiting => !isDone;
        /// <summary>
        /// Progress is only ever 0 or 1 in this stub, unlike Unity, which reports the fraction
        /// downloaded so far.
        /// </summary>
        public float progress => isDone ? 1 : 0;
        (long code, byte[] body, string error) Result { get { task.Wait(); return task.Result; } }
        public string error => isDone ? Result.error : null;
        public byte[] bytes => isDone ? Result.body : new byte[0];
        public string text => System.Text.Encoding.UTF8.GetString(bytes);
        public Texture2D texture
        {
            get
            {
                Texture2D t = new Texture2D(2, 2);
                t.LoadImage(bytes);
                return t;
            }
        }
        public void LoadImageIntoTexture(Texture2D t) => t.LoadImage(bytes);
        public void Dispose() { }
        public static string EscapeURL(string s) => Uri.EscapeDataString(s);
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal Task<(long code, byte[] body, string error)> task;
        public bool isDone => task != null && task.IsCompleted;
        public byte[] data => isDone ? task.Result.body : null;
        public string text => isDone ? System.Text.Encoding.UTF8.GetString(task.Result.body) : "";
    }
    public class DownloadHandlerBuffer : DownloadHandler { }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest : IDisposable
    {
        /// <summary>
        /// The method field is never read: SendWebRequest always sends a GET here, unlike Unity,
        /// which sends the request with the method that is set.
        /// </summary>
        public string url, method = "GET";
        public DownloadHandler downloadHandler = new DownloadHandlerBuffer();
        Dictionary<string, string> headers = new Dictionary<string, string>();
        /// <summary>
        /// The timeout field is never read here, and every request gets the HttpClient's fixed
        /// 30-second timeout instead, unlike Unity, where a nonzero timeout aborts the request
        /// after that many seconds.
        /// </summary>
        public int timeout;
        public static UnityWebRequest Get(string url) => new UnityWebRequest { url = url };
        public void SetRequestHeader(string name, string value) => headers[name] = value;
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            UnityWebRequestAsyncOperation op = new UnityWebRequestAsyncOperation();
            downloadHandler.task = Web.Fetch(url, null, headers);
            downloadHandler.task.ContinueWith(t => { op.progress = 1; op.isDone = true; });
            return op;
        }
        public UnityWebRequestAsyncOperation Send() => SendWebRequest();
        public bool isDone => downloadHandler.isDone;
        public long responseCode => isDone ? downloadHandler.task.Result.code : 0;
        public string error => isDone ? downloadHandler.task.Result.error : null;
        public bool isNetworkError => isDone && responseCode == 0;
        public bool isHttpError => isDone && responseCode >= 400;
        /// <summary>
        /// Dispose does nothing in this stub, unlike Unity, which aborts a request still under way
        /// and frees its resources.
        /// </summary>
        public void Dispose() { }
    }
}
