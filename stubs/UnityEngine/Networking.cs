// Stand-in for UnityWebRequest, on HttpClient (real HTTP). Hosts named in HostMap are sent to
// another address (the local server stand-in), so no run leaves this machine.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>A url-encoded form (multipart once binary data is added), as Unity builds it.</summary>
    public class WWWForm
    {
        readonly List<(string name, byte[] value, string file, string type)> fields = new List<(string, byte[], string, string)>();
        readonly string boundary = Guid.NewGuid().ToString("N");
        bool multipart;
        public void AddField(string fieldName, string value) => fields.Add((fieldName, Encoding.UTF8.GetBytes(value ?? ""), null, null));
        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null) { multipart = true; fields.Add((fieldName, contents, fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream")); }
        public Dictionary<string, string> headers => new Dictionary<string, string> { ["Content-Type"] = multipart ? "multipart/form-data; boundary=\"" + boundary + "\"" : "application/x-www-form-urlencoded" };
        public byte[] data
        {
            get
            {
                if (!multipart) return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => Uri.EscapeDataString(f.name) + "=" + Uri.EscapeDataString(Encoding.UTF8.GetString(f.value)))));
                var body = new List<byte>();
                foreach (var f in fields)
                {
                    string head = "--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + f.name + "\"" + (f.file != null ? "; filename=\"" + f.file + "\"\r\nContent-Type: " + f.type : "") + "\r\n\r\n";
                    body.AddRange(Encoding.UTF8.GetBytes(head));
                    body.AddRange(f.value);
                    body.AddRange(Encoding.UTF8.GetBytes("\r\n"));
                }
                body.AddRange(Encoding.UTF8.GetBytes("--" + boundary + "--\r\n"));
                return body.ToArray();
            }
        }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler { internal byte[] bytes = new byte[0]; public string text => Encoding.UTF8.GetString(bytes); }
    public class DownloadHandlerBuffer : DownloadHandler { }
    public class DownloadHandlerTexture : DownloadHandler
    {
        /// <summary>A blank texture (nothing is decoded).</summary>
        public static Texture2D GetContent(UnityWebRequest www) => new Texture2D(1, 1);
    }
    public class UploadHandler { internal byte[] data; internal string contentType; }
    public class UploadHandlerRaw : UploadHandler { public UploadHandlerRaw(byte[] data) { this.data = data; } }

    public interface IMultipartFormSection { string sectionName { get; } byte[] sectionData { get; } }
    public class MultipartFormDataSection : IMultipartFormSection
    {
        public string sectionName { get; }
        public byte[] sectionData { get; }
        public MultipartFormDataSection(string name, string data) { sectionName = name; sectionData = Encoding.UTF8.GetBytes(data ?? ""); }
    }
    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET) { downloadHandler = new DownloadHandlerTexture() };
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { public UnityWebRequest webRequest { get; internal set; } }

    public class UnityWebRequest : IDisposable
    {
        /// <summary>
        /// Unity's Result also has DataProcessingError, which this stub never sets. Every exception
        /// thrown while sending, including a timeout, becomes ConnectionError.
        /// </summary>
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
        public static UnityWebRequest Delete(string uri) => new UnityWebRequest(uri, "DELETE");
        public static UnityWebRequest Put(string uri, string bodyData) => Put(uri, Encoding.UTF8.GetBytes(bodyData ?? ""));
        public static UnityWebRequest Put(string uri, byte[] bodyData)
            => new UnityWebRequest(uri, "PUT") { downloadHandler = new DownloadHandlerBuffer(), uploadHandler = new UploadHandlerRaw(bodyData) { contentType = "application/octet-stream" } };
        public static UnityWebRequest Post(string uri, WWWForm form)
            => new UnityWebRequest(uri, "POST") { downloadHandler = new DownloadHandlerBuffer(), uploadHandler = new UploadHandlerRaw(form.data) { contentType = form.headers["Content-Type"] } };
        public static UnityWebRequest Post(string uri, List<IMultipartFormSection> multipartFormSections, byte[] boundary)
        {
            var body = new List<byte>();
            string b = Encoding.ASCII.GetString(boundary);
            foreach (var section in multipartFormSections)
            {
                body.AddRange(Encoding.UTF8.GetBytes("--" + b + "\r\nContent-Disposition: form-data; name=\"" + section.sectionName + "\"\r\n\r\n"));
                body.AddRange(section.sectionData);
                body.AddRange(Encoding.UTF8.GetBytes("\r\n"));
            }
            body.AddRange(Encoding.UTF8.GetBytes("--" + b + "--\r\n"));
            return new UnityWebRequest(uri, "POST") { downloadHandler = new DownloadHandlerBuffer(), uploadHandler = new UploadHandlerRaw(body.ToArray()) { contentType = "multipart/form-data; boundary=" + b } };
        }
        public static byte[] GenerateBoundary() => Encoding.ASCII.GetBytes(Guid.NewGuid().ToString("N"));
        public static string EscapeURL(string s) => Uri.EscapeDataString(s ?? "");

        public UploadHandler uploadHandler { get; set; }
        readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        Dictionary<string, string> responseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public void SetRequestHeader(string name, string value) => requestHeaders[name] = value;
        public string GetResponseHeader(string name) => responseHeaders.TryGetValue(name, out var v) ? v : null;
        public bool isNetworkError => result == Result.ConnectionError;
        public bool isHttpError => result == Result.ProtocolError;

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
                if (uploadHandler != null)
                {
                    msg.Content = new ByteArrayContent(uploadHandler.data ?? new byte[0]);
                    string type = requestHeaders.TryGetValue("Content-Type", out var t) ? t : uploadHandler.contentType;
                    if (type != null) msg.Content.Headers.TryAddWithoutValidation("Content-Type", type);
                }
                foreach (var h in requestHeaders) if (!h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) msg.Headers.TryAddWithoutValidation(h.Key, h.Value);
                // Unlike Unity, where a timeout of 0 means the request never times out, a timeout
                // of 0 or below gives a 30-second limit here. The shared HttpClient also stops any
                // request after 30 seconds, so a larger timeout does not extend the wait.
                using var cts = new System.Threading.CancellationTokenSource(TimeSpan.FromSeconds(timeout > 0 ? timeout : 30));
                var resp = await client.SendAsync(msg, cts.Token);
                responseCode = (long)resp.StatusCode;
                foreach (var h in resp.Headers.Concat(resp.Content.Headers)) responseHeaders[h.Key] = string.Join(",", h.Value);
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

        /// <summary>
        /// Dispose does nothing in this stub. In Unity, Dispose also aborts a request that is still
        /// in flight and by default disposes its handlers.
        /// </summary>
        public void Dispose() { }
    }
}
