// Stand-in for the servers the app talks to (the external product data and the desktop updater's
// file server): one small HTTP server on 127.0.0.1, on a free port, answering the requests that the
// app's code makes. The Player or a test puts the files and data it serves in place.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;

namespace StandIn
{
    public class LocalServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly object gate = new object();

        /// <summary>The newest advent year the product has (answered as maxResetYear).</summary>
        public int MaxResetYear = DateTime.Now.Year;
        /// <summary>Files the updater may fetch, by path relative to the install folder.</summary>
        public readonly Dictionary<string, byte[]> UpdateFiles = new Dictionary<string, byte[]>();
        /// <summary>Dead app versions (dead.json) and where a new installer is found.</summary>
        public readonly List<string> DeadMacVersions = new List<string>();
        public string InstallerLink = "";
        public readonly List<string> Requests = new List<string>();

        public int Port { get; }
        public string Url => "http://127.0.0.1:" + Port;
        public string ProductDataUrl => Url + "/product/data.json";
        public string FileListUrl => Url + "/update/fileList.txt";
        public string DeadVersionListUrl => Url + "/update/dead.json";

        /// <summary>How many servers are up: while one is, the engine's clock keeps to real time.</summary>
        internal static int Open;

        public LocalServer()
        {
            Interlocked.Increment(ref Open);
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true, Name = "LocalServer" }.Start();
        }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); } catch { return; }
                try { Answer(ctx); }
                catch (Exception e) { Write(ctx.Response, 500, "text/plain", Encoding.UTF8.GetBytes(e.Message)); }
            }
        }

        static string Md5(byte[] data) => BitConverter.ToString(MD5.HashData(data)).Replace("-", "").ToLower();

        void Answer(HttpListenerContext ctx)
        {
            string path = Uri.UnescapeDataString(ctx.Request.Url.AbsolutePath);
            lock (gate)
            {
                Requests.Add(ctx.Request.HttpMethod + " " + path);
                if (path == "/product/data.json")
                    Json(ctx.Response, new { maxResetYear = MaxResetYear });
                else if (path == "/update/fileList.txt")
                {
                    // First line: the tree hash of the whole listing; then "path<TAB>md5" a file.
                    var lines = UpdateFiles.OrderBy(f => f.Key).Select(f => f.Key + "\t" + Md5(f.Value)).ToList();
                    string tree = Md5(Encoding.UTF8.GetBytes(string.Join("\n", lines)));
                    Write(ctx.Response, 200, "text/plain", Encoding.UTF8.GetBytes(tree + "\n" + string.Join("\n", lines) + "\n"));
                }
                else if (path == "/update/dead.json")
                    Json(ctx.Response, new { macGameDeadVersions = DeadMacVersions, downloadLink = InstallerLink });
                else if (path.StartsWith("/update/") && UpdateFiles.TryGetValue(path.Substring("/update/".Length), out var file))
                    Write(ctx.Response, 200, "application/octet-stream", file);
                else
                    Write(ctx.Response, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
            }
        }

        static void Json(HttpListenerResponse r, object body) => Write(r, 200, "application/json", Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body)));
        static void Write(HttpListenerResponse r, int status, string type, byte[] body)
        {
            r.StatusCode = status;
            r.ContentType = type;
            r.ContentLength64 = body.Length;
            r.OutputStream.Write(body, 0, body.Length);
            r.Close();
        }

        public void Dispose() { if (listener.IsListening) Interlocked.Decrement(ref Open); try { listener.Stop(); listener.Close(); } catch { } }
    }
}
