// Stand-in for UnityWebRequest, on HttpClient (real HTTP). Hosts named in HostMap are sent to
// another address (the local server stand-in), so no run leaves this machine.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler { internal byte[] bytes = new byte[0]; public string text => Encoding.UTF8.GetString(bytes); }
    public class DownloadHandlerBuffer : DownloadHandler { }

    public class UnityWebRequestAsyncOperation : AsyncOperation { public UnityWebRequest webRequest { get; internal set; } }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError }
        public const string kHttpVerbGET = "GET";
        /// <summary>host (as the code names it) → "scheme://host:port" that answers for it.</summary>
        public static readonly Dictionary<string, string> HostMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        public string url { get; set; }
        public string method { get; set; } = kHttpVerbGET;
        public DownloadHandler downloadHandler { get; set; }
        public int timeout { get; set; }
        public long responseCode { get; private set; }
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public bool isDone { get; private set; }

        public UnityWebRequest() { }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET) { downloadHandler = new DownloadHandlerBuffer() };

        public static string MapUrl(string url)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out var u)) return url;
            return HostMap.TryGetValue(u.Host, out var to) ? to.TrimEnd('/') + u.PathAndQuery : url;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation { webRequest = this };
            var task = Task.Run(Send);
            // The answer is taken on the main thread, in the frame after it arrives, as Unity does.
            StandIn.Engine.WhenDone(task, () => { isDone = true; op.Complete(); });
            return op;
        }

        async Task Send()
        {
            try
            {
                var msg = new HttpRequestMessage(new HttpMethod(method), MapUrl(url));
                using var cts = new System.Threading.CancellationTokenSource(TimeSpan.FromSeconds(timeout > 0 ? timeout : 30));
                var resp = await client.SendAsync(msg, cts.Token);
                responseCode = (long)resp.StatusCode;
                byte[] body = await resp.Content.ReadAsByteArrayAsync();
                if (downloadHandler != null) downloadHandler.bytes = body;
                if (resp.IsSuccessStatusCode) result = Result.Success;
                else { result = Result.ProtocolError; error = "HTTP/1.1 " + responseCode + " " + resp.ReasonPhrase; }
            }
            catch (Exception e)
            {
                result = Result.ConnectionError;
                error = e.Message;
            }
        }

        public void Dispose() { }
    }
}
