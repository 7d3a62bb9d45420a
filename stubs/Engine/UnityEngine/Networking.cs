// Stand-in for Unity's web requests (WWWForm, WWW, UnityWebRequest) over HttpClient, which honours HTTP_PROXY.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>A form whose AddField appends, repeated keys included; sent url-encoded.</summary>
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
    }

    internal static class Http
    {
        internal static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseProxy = true }) { Timeout = TimeSpan.FromSeconds(30) };

        /// <summary>Runs a request off the frame loop; the answer's status line becomes error when it is not 2xx.</summary>
        internal static async Task<(string text, string error)> Send(HttpRequestMessage req)
        {
            try
            {
                using var res = await client.SendAsync(req).ConfigureAwait(false);
                string text = await res.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!res.IsSuccessStatusCode) return (text, "HTTP/1.1 " + (int)res.StatusCode + " " + res.ReasonPhrase);
                return (text, null);
            }
            catch (Exception e)
            {
                return ("", e is TaskCanceledException ? "Request timeout" : "Cannot connect to destination host");
            }
        }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        volatile bool finished;
        public string text { get; private set; } = "";
        public string error { get; private set; }
        public string url { get; }
        public WWW(string url)
        {
            this.url = url;
            Http.Send(new HttpRequestMessage(HttpMethod.Get, url)).ContinueWith(t => { (text, error) = t.Result; finished = true; });
        }
        public bool isDone => finished;
        public override bool keepWaiting => !finished;
        public void Dispose() { }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler { public string text { get; internal set; } = ""; }
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        volatile bool done;
        public override bool isDone { get => done; internal set => done = value; }
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }
        readonly string method;
        readonly List<KeyValuePair<string, string>> form;
        public string url { get; }
        public string error { get; private set; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();
        public Result result { get; private set; } = Result.InProgress;
        public bool isDone { get; private set; }
        /// <summary>
        /// Never read here: requests use the shared 30 second client timeout, while Unity aborts
        /// after timeout seconds, with 0 meaning none.
        /// </summary>
        public int timeout;

        UnityWebRequest(string url, string method, WWWForm form)
        {
            this.url = url;
            this.method = method;
            // the form is read when the request is made, so later AddField calls go only to later requests
            if (form != null) this.form = new List<KeyValuePair<string, string>>(form.fields);
        }
        public static UnityWebRequest Post(string uri, WWWForm formData) => new UnityWebRequest(uri, "POST", formData ?? new WWWForm());
        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET", null);

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation { webRequest = this };
            var req = new HttpRequestMessage(method == "POST" ? HttpMethod.Post : HttpMethod.Get, url);
            if (form != null) req.Content = new FormUrlEncodedContent(form);
            // The result fields are set on a thread-pool thread as soon as the answer arrives,
            // while Unity updates them on the main thread.
            Http.Send(req).ContinueWith(t =>
            {
                (downloadHandler.text, error) = t.Result;
                result = error == null ? Result.Success : error.StartsWith("HTTP/") ? Result.ProtocolError : Result.ConnectionError;
                isDone = true;
                op.isDone = true;
            });
            return op;
        }
        public void Dispose() { }
    }
}
