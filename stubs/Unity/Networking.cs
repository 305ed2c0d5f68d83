// Stand-in for UnityEngine.Networking (UnityWebRequest, its download handlers) and UnityEngine.WWW/WWWForm. Paths and file:// URLs
// read from disk; http(s) goes only to 127.0.0.1: STANDIN_HOSTS ("host=127.0.0.1:port,...") maps each server host the code names
// to a local stand-in, and any other host fails as on an offline device without being contacted. HTTP runs on a background task;
// every request completes on the stand-in clock two frames after it is sent, so runs keep their frame order.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class DownloadHandler
    {
        internal byte[] _data;
        public byte[] data { get { return _data; } }
        public string text { get { return _data == null ? null : Encoding.UTF8.GetString(_data); } }
    }

    public sealed class DownloadHandlerAssetBundle : DownloadHandler
    {
        AssetBundle _bundle;
        bool _read;
        public static AssetBundle GetContent(UnityWebRequest www)
        {
            DownloadHandlerAssetBundle h = www.downloadHandler as DownloadHandlerAssetBundle;
            if (h == null || !www.isDone || !string.IsNullOrEmpty(www.error)) return null;
            if (!h._read) { h._read = true; h._bundle = AssetLoader.FromBytes(AssetLoader.FileNameOf(www.url), h._data); }
            return h._bundle;
        }
    }

    public class UnityWebRequest : IDisposable
    {
        /// <summary>
        /// Redirects are not followed in this stub, so a 3xx reply comes back as the finished
        /// response, unlike Unity, which follows redirects up to redirectLimit.
        /// </summary>
        static readonly HttpClient Client = new HttpClient(new HttpClientHandler { UseProxy = false, AllowAutoRedirect = false }) { Timeout = Timeout.InfiniteTimeSpan };
        string _method = "GET";
        WWWForm _form;
        Hash128 _hash;
        bool _aborted;

        public string url { get; private set; }
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; private set; }
        public bool isDone { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        public long responseCode { get; private set; }
        /// <summary>
        /// Progress jumps from 0 to 1 at completion in this stub, unlike Unity, which reports the
        /// fraction of the body received so far.
        /// </summary>
        public float downloadProgress { get { return isDone ? 1f : 0f; } }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest { url = uri, downloadHandler = new DownloadHandler() }; }
        public static UnityWebRequest Post(string uri, WWWForm form) { return new UnityWebRequest { url = uri, _method = "POST", _form = form, downloadHandler = new DownloadHandler() }; }
        /// <summary>
        /// The crc argument is ignored here, so no checksum mismatch ever fails a download, unlike
        /// Unity, which rejects a bundle whose CRC does not match a nonzero crc.
        /// </summary>
        public static UnityWebRequest GetAssetBundle(string uri, Hash128 hash, uint crc)
        {
            return new UnityWebRequest { url = uri, _hash = hash, downloadHandler = new DownloadHandlerAssetBundle() };
        }

        class Reply { public long code; public byte[] data; public string error, reason; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            UnityWebRequestAsyncOperation op = new UnityWebRequestAsyncOperation { webRequest = this };
            bool bundle = downloadHandler is DownloadHandlerAssetBundle, cached = bundle && Caching.IsVersionCached(url, _hash);
            Func<Reply> fetch;
            Uri uri;
            if (cached) { string f = Caching.Entry(url, _hash); fetch = () => ReadFile(f); }
            else if (Uri.TryCreate(url, UriKind.Absolute, out uri) && (uri.Scheme == "http" || uri.Scheme == "https"))
            {
                Uri local = Map(uri);
                Task<Reply> task = local == null ? null : Send(local);
                fetch = () => task == null ? new Reply { error = "Cannot resolve destination host" } : task.Result;
            }
            else
            {
                string path = url.StartsWith("file:", StringComparison.OrdinalIgnoreCase) ? new Uri(url).LocalPath : url;
                fetch = () => ReadFile(path);
            }
            op.CompleteAfter(2, () =>
            {
                if (_aborted) return;
                Reply r = fetch();
                responseCode = r.code;
                downloadHandler._data = r.data;
                if (r.error != null) { isNetworkError = true; error = r.error; }
                else if (r.code >= 400) { isHttpError = true; error = "HTTP/1.1 " + r.code + " " + r.reason; }
                else if (bundle && !cached && _hash.isValid) Caching.Store(url, _hash, r.data);
                isDone = true;
            });
            return op;
        }

        static Reply ReadFile(string path)
        {
            return File.Exists(path) ? new Reply { code = 200, data = File.ReadAllBytes(path) } : new Reply { error = "Cannot connect to destination host" };
        }

        static Uri Map(Uri u)
        {
            if (u.Host == "127.0.0.1") return u;
            foreach (string entry in (Environment.GetEnvironmentVariable("STANDIN_HOSTS") ?? "").Split(','))
            {
                string[] kv = entry.Split('=');
                Uri target;
                if (kv.Length != 2 || (kv[0].Trim() != u.Host && kv[0].Trim() != u.Authority)) continue;
                if (!Uri.TryCreate("http://" + kv[1].Trim(), UriKind.Absolute, out target) || target.Host != "127.0.0.1") return null;
                return new UriBuilder(u) { Scheme = "http", Host = "127.0.0.1", Port = target.Port }.Uri;
            }
            return null;
        }

        async Task<Reply> Send(Uri target)
        {
            HttpRequestMessage msg = new HttpRequestMessage(new HttpMethod(_method), target);
            if (_form != null) msg.Content = _form.Content();
            // A timeout of 0 or less gets a 30-second limit in this stub, while Unity applies no
            // timeout when it is 0.
            using (CancellationTokenSource cts = new CancellationTokenSource(TimeSpan.FromSeconds(timeout > 0 ? timeout : 30)))
            {
                try
                {
                    HttpResponseMessage resp = await Client.SendAsync(msg, cts.Token).ConfigureAwait(false);
                    byte[] data = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    return new Reply { code = (long)resp.StatusCode, data = data, reason = resp.ReasonPhrase };
                }
                catch (OperationCanceledException) { return new Reply { error = "Request timeout" }; }
                catch (Exception) { return new Reply { error = "Cannot connect to destination host" }; }
            }
        }

        public void Abort()
        {
            if (isDone) return;
            _aborted = isDone = isNetworkError = true;
            error = "Request aborted";
        }

        /// <summary>
        /// Dispose does nothing in this stub, unlike Unity, which releases the request and its
        /// handlers.
        /// </summary>
        public void Dispose() { }
    }
}

namespace UnityEngine
{
    public sealed class WWWForm
    {
        readonly List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();
        readonly List<Tuple<string, byte[], string, string>> _files = new List<Tuple<string, byte[], string, string>>();

        public void AddField(string fieldName, string value) { _fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            _files.Add(Tuple.Create(fieldName, contents, fileName, mimeType));
        }

        internal HttpContent Content()
        {
            if (_files.Count == 0) return new FormUrlEncodedContent(_fields);
            MultipartFormDataContent m = new MultipartFormDataContent();
            foreach (KeyValuePair<string, string> f in _fields)
            {
                StringContent s = new StringContent(f.Value ?? "");
                s.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data") { Name = "\"" + f.Key + "\"" };
                m.Add(s);
            }
            foreach (Tuple<string, byte[], string, string> f in _files)
            {
                ByteArrayContent b = new ByteArrayContent(f.Item2);
                b.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data") { Name = "\"" + f.Item1 + "\"", FileName = "\"" + f.Item3 + "\"" };
                b.Headers.ContentType = new MediaTypeHeaderValue(f.Item4 ?? "application/octet-stream");
                m.Add(b);
            }
            return m;
        }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly UnityWebRequest _request;
        public WWW(string url) { _request = UnityWebRequest.Get(url); _request.SendWebRequest(); }
        public bool isDone { get { return _request.isDone; } }
        public string error { get { return _request.error; } }
        public string text { get { return isDone && _request.downloadHandler.text != null ? _request.downloadHandler.text : ""; } }
        public override bool keepWaiting { get { return !isDone; } }
        public void Dispose() { _request.Dispose(); }
        public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
    }
}
