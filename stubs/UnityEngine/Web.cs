// Stand-in for Unity's web access (WWW, WWWForm, UnityEngine.Networking.UnityWebRequest): real HTTP with HttpClient,
// finishing on the frame loop. Every request goes to the server in the setting GAME_SERVER, the original host becoming
// the first part of the path (https://api.host.example/a/b?c -> GAME_SERVER/api.host.example/a/b?c). With
// GAME_OFFLINE=1 every request fails as it would with no connection.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
        /// <summary>
        /// Always an empty dictionary in this stub; Unity's WWWForm.headers gives the Content-Type
        /// header that the form's data needs.
        /// </summary>
        public Dictionary<string, string> headers { get { return new Dictionary<string, string>(); } }
        public byte[] data { get { return new FormUrlEncodedContent(fields).ReadAsByteArrayAsync().Result; } }
    }

    // One exchange with the server; the game's request classes read its outcome once the task is done.
    internal class WebExchange
    {
        static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseCookies = false, AllowAutoRedirect = true });
        readonly Task<HttpResponseMessage> task;
        bool read;
        public byte[] body = new byte[0];
        public long code;
        public string error;
        public Dictionary<string, string> responseHeaders = new Dictionary<string, string>();

        public WebExchange(string method, string url, WWWForm form, IEnumerable<KeyValuePair<string, string>> headers)
        {
            string server = Application.Setting("GAME_SERVER", "");
            if (Application.internetReachability == NetworkReachability.NotReachable || server == "")
            {
                task = Task.FromException<HttpResponseMessage>(new HttpRequestException("Cannot resolve destination host"));
                return;
            }
            HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(method), Route(server, url));
            if (form != null) request.Content = new FormUrlEncodedContent(form.fields);
            foreach (var h in headers ?? Enumerable.Empty<KeyValuePair<string, string>>())
                if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value)) request.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
            task = client.SendAsync(request);
        }

        internal static string Route(string server, string url)
        {
            int scheme = url.IndexOf("://", StringComparison.Ordinal);
            return server.TrimEnd('/') + "/" + (scheme >= 0 ? url.Substring(scheme + 3) : url.TrimStart('/'));
        }

        public bool isDone
        {
            get
            {
                if (!task.IsCompleted) return false;
                if (!read)
                {
                    read = true;
                    if (task.IsFaulted || task.IsCanceled) error = task.Exception?.GetBaseException().Message ?? "Request canceled";
                    else
                    {
                        HttpResponseMessage r = task.Result;
                        code = (long)r.StatusCode;
                        body = r.Content.ReadAsByteArrayAsync().Result;
                        foreach (var h in r.Headers.Concat(r.Content.Headers)) responseHeaders[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
                    }
                }
                return true;
            }
        }

        public string text { get { return System.Text.Encoding.UTF8.GetString(body); } }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly WebExchange exchange;
        Texture2D loaded;

        public WWW(string url) : this(url, (WWWForm)null) { }
        public WWW(string url, WWWForm form)
        {
            this.url = url;
            exchange = new WebExchange(form == null ? "GET" : "POST", url, form, null);
        }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            // postData only chooses POST here and no body is sent, whereas Unity's WWW posts these
            // bytes as the request body.
            exchange = new WebExchange(postData == null ? "GET" : "POST", url, null, headers);
        }

        public string url { get; private set; }
        public bool isDone { get { return exchange.isDone; } }
        public override bool keepWaiting { get { return !isDone; } }
        /// <summary>
        /// Only 0 or 1 in this stub; Unity reports partial progress while the download runs.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
        public string error
        {
            get
            {
                if (!isDone) return null;
                if (exchange.error != null) return exchange.error;
                return exchange.code >= 400 ? exchange.code + " " + (System.Net.HttpStatusCode)exchange.code : null;
            }
        }
        public string text { get { return isDone ? exchange.text : ""; } }
        public byte[] bytes { get { return isDone ? exchange.body : new byte[0]; } }
        public Dictionary<string, string> responseHeaders { get { return exchange.responseHeaders; } }
        public Texture2D texture
        {
            get
            {
                if (loaded == null && isDone)
                {
                    loaded = new Texture2D(2, 2) { name = url };
                    if (!loaded.LoadImage(exchange.body)) loaded = null;
                }
                return loaded;
            }
        }
        public void Dispose() { }

        public static string EscapeURL(string s) { return Uri.EscapeDataString(s).Replace("%20", "+"); }
        public static string UnEscapeURL(string s) { return Uri.UnescapeDataString(s.Replace("+", " ")); }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal WebExchange exchange;
        public string text { get { return exchange != null && exchange.isDone ? exchange.text : null; } }
        public byte[] data { get { return exchange != null && exchange.isDone ? exchange.body : null; } }
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequest request;
        public override bool isDone { get { return request.isDone; } }
    }

    public class UnityWebRequest : IDisposable
    {
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        readonly WWWForm form;
        WebExchange exchange;

        public UnityWebRequest(string url, string method) : this(url, method, null) { }
        UnityWebRequest(string url, string method, WWWForm form)
        {
            this.url = url;
            this.method = method;
            this.form = form;
            // Set by every constructor here, whereas Unity's public UnityWebRequest(url, method)
            // leaves downloadHandler null.
            downloadHandler = new DownloadHandlerBuffer();
        }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, "GET", null); }
        public static UnityWebRequest Post(string uri, WWWForm formData) { return new UnityWebRequest(uri, "POST", formData ?? new WWWForm()); }

        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        /// <summary>
        /// Stored but never read, so no request here ever times out; in Unity a nonzero timeout
        /// aborts the request after that many seconds.
        /// </summary>
        public int timeout { get; set; }

        public void SetRequestHeader(string name, string value) { headers[name] = value; }
        public string GetRequestHeader(string name) { string v; return headers.TryGetValue(name, out v) ? v : null; }
        public string GetResponseHeader(string name) { string v; return exchange != null && exchange.isDone && exchange.responseHeaders.TryGetValue(name.ToUpperInvariant(), out v) ? v : null; }

        public UnityWebRequestAsyncOperation Send() { return SendWebRequest(); }
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            exchange = new WebExchange(method, url, form, headers);
            if (downloadHandler != null) downloadHandler.exchange = exchange;
            return new UnityWebRequestAsyncOperation { request = this };
        }

        public bool isDone { get { return exchange != null && exchange.isDone; } }
        public bool isError { get { return isNetworkError; } }
        public bool isNetworkError { get { return isDone && exchange.error != null; } }
        public bool isHttpError { get { return isDone && exchange.code >= 400; } }
        public long responseCode { get { return isDone ? exchange.code : -1; } }
        public string error
        {
            get
            {
                if (!isDone) return null;
                return exchange.error ?? (exchange.code >= 400 ? "HTTP/1.1 " + exchange.code + " " + (System.Net.HttpStatusCode)exchange.code : null);
            }
        }
        public float downloadProgress { get { return isDone ? 1f : 0f; } }
        public void Dispose() { }
    }
}
