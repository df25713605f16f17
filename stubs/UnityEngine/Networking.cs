// Stand-in of Unity's web requests: real HTTP through HttpClient, files read from disk. A host name
// listed in the setting SIMULATOR_HOSTS ("name=127.0.0.1:port,...") is sent to that address instead,
// which is how the local replacements of the project's servers are reached.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] m_data = new byte[0];
        public byte[] data { get { return m_data; } }
        public string text { get { return Encoding.UTF8.GetString(m_data); } }
    }
    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public class UploadHandler { internal byte[] m_data; public byte[] data { get { return m_data; } } public string contentType; }
    public sealed class UploadHandlerRaw : UploadHandler { public UploadHandlerRaw(byte[] data) { m_data = data; } }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }
        static readonly HttpClient s_client = new HttpClient(new HttpClientHandler { UseCookies = false });
        readonly Dictionary<string, string> m_headers = new Dictionary<string, string>();
        public string url, method;
        public int timeout;
        /// <summary>
        /// Every request gets a buffer download handler here. Unity's UnityWebRequest constructor
        /// leaves downloadHandler null, and only helpers such as Get attach one.
        /// </summary>
        public DownloadHandler downloadHandler = new DownloadHandlerBuffer();
        public UploadHandler uploadHandler;
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public Result result { get; private set; }
        public bool isNetworkError { get { return result == Result.ConnectionError; } }
        public bool isHttpError { get { return result == Result.ProtocolError; } }
        public bool isDone { get; private set; }

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public static UnityWebRequest Get(string url) { return new UnityWebRequest(url, "GET"); }
        /// <summary>
        /// This does nothing here. The client is built with UseCookies false, so it keeps no
        /// cookies between requests. Unity's call empties a cookie cache that it fills from
        /// responses.
        /// </summary>
        public static void ClearCookieCache() { }
        public void SetRequestHeader(string name, string value) { m_headers[name] = value; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation { webRequest = this };
            Task.Run(async () =>
            {
                try
                {
                    var msg = new HttpRequestMessage(new HttpMethod(method), Hosts.Map(url));
                    if (uploadHandler != null)
                    {
                        msg.Content = new ByteArrayContent(uploadHandler.data ?? new byte[0]);
                        if (uploadHandler.contentType != null) msg.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType);
                    }
                    foreach (var h in m_headers) if (!msg.Headers.TryAddWithoutValidation(h.Key, h.Value)) msg.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    // A timeout of 0 or less waits 30 seconds here. In Unity, 0 is the default and
                    // means no timeout at all.
                    using (var cts = new System.Threading.CancellationTokenSource(timeout > 0 ? timeout * 1000 : 30000))
                    {
                        HttpResponseMessage response = await s_client.SendAsync(msg, cts.Token);
                        responseCode = (long)response.StatusCode;
                        downloadHandler.m_data = await response.Content.ReadAsByteArrayAsync();
                        result = response.IsSuccessStatusCode ? Result.Success : Result.ProtocolError;
                        if (!response.IsSuccessStatusCode) error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
                    }
                }
                catch (Exception ex) { error = ex.GetBaseException().Message; result = Result.ConnectionError; }
                isDone = true;
                op.Complete();
            });
            return op;
        }
        /// <summary>
        /// This does nothing here. Unity's Dispose frees the request's native resources, and the
        /// request must not be used afterwards.
        /// </summary>
        public void Dispose() { }
    }

    /// <summary>The setting that points the code's host names at this machine.</summary>
    public static class Hosts
    {
        public static string Map(string url)
        {
            string setting = Environment.GetEnvironmentVariable("SIMULATOR_HOSTS");
            if (string.IsNullOrEmpty(setting) || !Uri.TryCreate(url, UriKind.Absolute, out Uri uri)) return url;
            foreach (string entry in setting.Split(','))
            {
                string[] kv = entry.Split('=');
                if (kv.Length == 2 && kv[0].Trim().Equals(uri.Host, StringComparison.OrdinalIgnoreCase))
                    return "http://" + kv[1].Trim() + uri.PathAndQuery;
            }
            return url;
        }
    }
}

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<KeyValuePair<string, byte[]>> m_fields = new List<KeyValuePair<string, byte[]>>();
        readonly List<Tuple<string, byte[], string, string>> m_files = new List<Tuple<string, byte[], string, string>>();
        readonly string m_boundary = "----SimulatorBoundary" + Guid.NewGuid().ToString("N");
        /// <summary>
        /// The form is always multipart here. Unity's WWWForm sends
        /// application/x-www-form-urlencoded while only text fields are added, and switches to
        /// multipart/form-data once binary data is added.
        /// </summary>
        public Dictionary<string, string> headers { get { return new Dictionary<string, string> { { "Content-Type", contentType } }; } }
        internal string contentType { get { return "multipart/form-data; boundary=" + m_boundary; } }
        public void AddField(string fieldName, string value) { m_fields.Add(new KeyValuePair<string, byte[]>(fieldName, Encoding.UTF8.GetBytes(value ?? ""))); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName = "file.dat", string mimeType = "application/octet-stream") { m_files.Add(Tuple.Create(fieldName, contents, fileName, mimeType)); }
        public byte[] data
        {
            get
            {
                var ms = new MemoryStream();
                void W(string s) { byte[] b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); }
                foreach (var f in m_fields) { W("--" + m_boundary + "\r\nContent-Disposition: form-data; name=\"" + f.Key + "\"\r\n\r\n"); ms.Write(f.Value, 0, f.Value.Length); W("\r\n"); }
                foreach (var f in m_files) { W("--" + m_boundary + "\r\nContent-Disposition: form-data; name=\"" + f.Item1 + "\"; filename=\"" + f.Item3 + "\"\r\nContent-Type: " + f.Item4 + "\r\n\r\n"); ms.Write(f.Item2, 0, f.Item2.Length); W("\r\n"); }
                W("--" + m_boundary + "--\r\n");
                return ms.ToArray();
            }
        }
    }

    /// <summary>
    /// The old web request: a file path or file:// URL is read from disk, a jar:file://dataPath!/assets/
    /// address from the streaming assets (as the Android player reads them), anything else is sent as HTTP.
    /// </summary>
    public class WWW : IDisposable
    {
        readonly Networking.UnityWebRequest m_request;
        readonly byte[] m_file;
        readonly string m_fileError;
        public WWW(string url) : this(url, (byte[])null, null) { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            if (!url.Contains("://") || url.StartsWith("file://") || url.StartsWith("jar:"))
            {
                string assets = "jar:file://" + Application.dataPath + "!/assets/";
                string path = url.StartsWith(assets) ? Path.Combine(Application.streamingAssetsPath, url.Substring(assets.Length))
                    : url.StartsWith("file://") ? url.Substring(7) : url;
                if (File.Exists(path)) m_file = File.ReadAllBytes(path); else m_fileError = "Cannot open " + url;
                return;
            }
            m_request = postData == null ? Networking.UnityWebRequest.Get(url) : new Networking.UnityWebRequest(url, "POST") { uploadHandler = new Networking.UploadHandlerRaw(postData) };
            if (headers != null)
                foreach (var h in headers)
                    if (h.Key == "Content-Type" && m_request.uploadHandler != null) m_request.uploadHandler.contentType = h.Value;
                    else m_request.SetRequestHeader(h.Key, h.Value);
            m_request.SendWebRequest();
        }
        public bool isDone { get { return m_request == null || m_request.isDone; } }
        public string error { get { return m_request == null ? m_fileError : m_request.error; } }
        public byte[] bytes { get { return m_request == null ? m_file ?? new byte[0] : m_request.downloadHandler.data; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        public int bytesDownloaded { get { return bytes.Length; } }
        /// <summary>
        /// Progress is only 0 or 1 here. In Unity it also takes the fractions in between as data
        /// arrives.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
        public void Dispose() { }
    }
}

namespace UnityEngine.Assertions
{
    /// <summary>
    /// This class is empty here. Unity's Assert has methods such as IsTrue and AreEqual, so code
    /// calling them cannot build against this stub.
    /// </summary>
    public static class Assert
    {
    }
}
