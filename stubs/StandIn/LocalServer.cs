// Stand-in for the servers the app talks to (the external product data, the desktop updater's file
// server, the account/gift API with its app-shield settings, and the video-greeting catalog,
// playlist and outbox): one small HTTP server on 127.0.0.1, on a free port, answering the requests
// that the app's code makes. The Player or a test puts the files and data it serves in place.
// Accounts are registered and signed in for real; owned gifts are always none and every gift
// activation is refused.
using System;
using System.Collections.Generic;
using System.IO;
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

        /// <summary>A registered account of the account API.</summary>
        public class Account
        {
            public string Id, Email, Password, FirstName, LastName;
            /// <summary>Receipts the app synced for this account (purchase posts: form fields).</summary>
            public readonly List<Dictionary<string, string>> Purchases = new List<Dictionary<string, string>>();
        }
        public readonly List<Account> Accounts = new List<Account>();
        readonly Dictionary<string, Account> tokens = new Dictionary<string, Account>();
        /// <summary>App-shield settings (settings.json): maintenance flag and minimum versions.</summary>
        public bool Maintenance;
        public string MinimumDesktopVersion = "0.0.0";
        /// <summary>The video-greeting product's recipient names (catalog selection data).</summary>
        public readonly List<string> GreetingNames = new List<string> { "Charlie", "Lucy", "Linus" };
        /// <summary>Video greetings sent through the outbox: form fields, and status once marked.</summary>
        public readonly List<Dictionary<string, string>> Outbox = new List<Dictionary<string, string>>();
        int nextId = 1000;

        /// <summary>Registers an account (as the register request does) and returns it.</summary>
        public Account AddAccount(string email, string password, string firstName = "Sally", string lastName = "Brown")
        {
            lock (gate)
            {
                var a = new Account { Id = (nextId++).ToString(), Email = email, Password = password, FirstName = firstName, LastName = lastName };
                Accounts.Add(a);
                return a;
            }
        }
        /// <summary>A token for the account, as a sign-in hands out.</summary>
        public string TokenFor(Account a) { lock (gate) { string t = Guid.NewGuid().ToString("N"); tokens[t] = a; return t; } }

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
            foreach (string host in new[] { "api.cardshop.example", "stage.api.cardshop.example", "assets.cardshop.example", "playlist.smashup.example" })
                UnityEngine.Networking.UnityWebRequest.HostMap[host] = Url;
            new Thread(Serve) { IsBackground = true, Name = "LocalServer" }.Start();
        }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); } catch { return; }
                try { Answer(ctx); }
                catch (Exception e) { try { Write(ctx.Response, 500, "text/plain", Encoding.UTF8.GetBytes(e.Message)); } catch { } }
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
                else if (path.StartsWith("/PeanutsAdvent/app-shields/"))
                    Json(ctx.Response, new { maintenanceInProgress = Maintenance, minimumiOSVersionRequired = "0.0.0", minimumAndroidVersionRequired = "0.0.0", minimumDesktopVersionRequired = MinimumDesktopVersion });
                else if (path.StartsWith("/simple/") || path.StartsWith("/v2/simple/"))
                    AccountApi(ctx, path.Substring(path.IndexOf("/simple/") + "/simple".Length));
                else if (path == "/playlist" || path.StartsWith("/media/"))
                    Playlist(ctx, path);
                else
                    Write(ctx.Response, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
            }
        }

        // ---------- the account / gift API (…/simple) and the video-greeting catalog (…/v2/simple) ----------
        static object Error(string type, string message, object details = null) => new { error = new { type, message, details } };

        void AccountApi(HttpListenerContext ctx, string path)
        {
            var q = ctx.Request.QueryString;
            string method = ctx.Request.HttpMethod;
            string body = Body(ctx.Request);
            Dictionary<string, string> form = Form(ctx.Request, body);
            tokens.TryGetValue(q["oauth_token"] ?? form.GetValueOrDefault("oauth_token") ?? "", out Account user);
            string[] parts = path.Trim('/').Split('/');

            if (path == "/oauth" && method == "POST")
            {
                Account a = Accounts.FirstOrDefault(x => x.Email.Equals(form.GetValueOrDefault("username") ?? "", StringComparison.OrdinalIgnoreCase) && x.Password == form.GetValueOrDefault("password"));
                if (a == null) Json(ctx.Response, Error("HTTPForbidden", "Invalid credentials"), 403);
                else Json(ctx.Response, new { status = "ok", access_token = TokenFor(a), custom_id = a.Id, playfab_id = "PF" + a.Id });
            }
            else if (path == "/register" && method == "POST")
            {
                string email = form.GetValueOrDefault("email") ?? "";
                if (!System.Text.RegularExpressions.Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$"))
                    Json(ctx.Response, Error("Invalid", "Invalid email", new { email = "BadEmail" }), 400);
                else if (Accounts.Any(x => x.Email.Equals(email, StringComparison.OrdinalIgnoreCase)))
                    Json(ctx.Response, Error("CustomerAlreadyRegistered", "Already registered"), 409);
                else
                {
                    var a = new Account { Id = (nextId++).ToString(), Email = email, Password = form.GetValueOrDefault("password"), FirstName = form.GetValueOrDefault("first_name"), LastName = form.GetValueOrDefault("last_name") };
                    Accounts.Add(a);
                    Json(ctx.Response, new { status = "ok", item = new { id = a.Id, email } }, 201);
                }
            }
            else if (user == null && !(parts[0] == "catalog"))
                Json(ctx.Response, Error("HTTPForbidden", "Invalid or missing token"), 403);
            else if (path == "/user" && method == "GET")
                Json(ctx.Response, new
                {
                    item = new { id = user.Id, email = user.Email, first_name = user.FirstName, last_name = user.LastName },
                    rels = new { outbox = "https://api.cardshop.example/simple/user/" + user.Id + "/outbox?oauth_token=" + Uri.EscapeDataString(q["oauth_token"]) }
                });
            else if (parts.Length >= 2 && parts[0] == "user" && parts[1] != user.Id)
                Json(ctx.Response, Error("HTTPForbidden", "Not this user's account"), 403);
            else if (parts.Length == 2 && parts[0] == "user" && method == "DELETE")
            {
                Accounts.Remove(user);
                foreach (var t in tokens.Where(t => t.Value == user).Select(t => t.Key).ToList()) tokens.Remove(t);
                Json(ctx.Response, new { status = "deleted" });
            }
            else if (parts.Length == 3 && parts[2] == "gift-activations" && method == "GET")
                Json(ctx.Response, new { owned_digital_gifts = new object[0] });
            else if (parts.Length == 3 && parts[2] == "gift-activations")
                Json(ctx.Response, Error("InvalidActivationKey", "The activation key is not valid"), 400);
            else if (parts.Length == 3 && parts[2] == "purchases" && method == "POST")
            {
                user.Purchases.Add(form);
                ctx.Response.AddHeader("Location", "purchase_id=" + user.Purchases.Count + "&line_item_id=" + (nextId++));
                Json(ctx.Response, new { status = "created" }, 201);
            }
            else if (parts.Length == 3 && parts[2] == "outbox" && method == "POST")
            {
                string recipients = form.GetValueOrDefault("recipients") ?? "";
                if (user.Purchases.Count == 0) Json(ctx.Response, Error("Forbidden", "Sending requires a purchase"), 403);
                else if (recipients.Contains("mailto:") && !System.Text.RegularExpressions.Regex.IsMatch(recipients, @"mailto:[^@\s""]+@[^@\s""]+\.[^@\s""]+"))
                    Json(ctx.Response, Error("Invalid", "Invalid email address"), 400);
                else if (recipients.Contains("smsviaserver:") && !System.Text.RegularExpressions.Regex.IsMatch(recipients, @"smsviaserver:\+?[0-9 ()-]{7,}"))
                    Json(ctx.Response, Error("Invalid", "Invalid phone number"), 400);
                else
                {
                    Outbox.Add(form);
                    string details = "https://api.cardshop.example/simple/user/" + user.Id + "/outbox/" + Outbox.Count;
                    Json(ctx.Response, new { status = "created", rels = new { details = new[] { details } } }, 201);
                }
            }
            else if (parts.Length == 4 && parts[2] == "outbox" && int.TryParse(parts[3], out int n) && n >= 1 && n <= Outbox.Count)
            {
                if (method == "PUT") Outbox[n - 1]["send_status"] = body;
                Json(ctx.Response, new { item = new { website_pickup_url = "https://www.cardshop.example/pickup/" + user.Id + "-" + n, send_status = Outbox[n - 1].GetValueOrDefault("send_status") } });
            }
            else if (parts.Length == 3 && parts[0] == "catalog" && parts[1] == "content")
            {
                string content = "https://api.cardshop.example/v2/simple/catalog/content/" + parts[2];
                Json(ctx.Response, new { item = new { title = "Holiday Greeting " + parts[2], assets = new Dictionary<string, string[]> { ["master"] = new[] { content + "/thumb.png" }, ["selection-data"] = new[] { content + "/selection-data" } } } });
            }
            else if (parts.Length == 4 && parts[0] == "catalog" && parts[3] == "selection-data")
            {
                var choices = GreetingNames.Select((name, i) => new { id = "n" + i, value = name }).ToArray();
                Json(ctx.Response, new { customizations = new Dictionary<string, object> { ["choice-groups"] = new { c0 = new[] { new { choices }, new { choices } } } } });
            }
            else
                Json(ctx.Response, Error("NotFound", "Unknown request"), 404);
        }

        /// <summary>The playlist server: a form's selection gives a playlist and its caption file (WebVTT).</summary>
        void Playlist(HttpListenerContext ctx, string path)
        {
            if (path == "/playlist")
            {
                string data = Form(ctx.Request, Body(ctx.Request)).GetValueOrDefault("data") ?? "";
                string choice = Newtonsoft.Json.Linq.JObject.Parse(data)["choices"]?["c0"]?.ToString() ?? "";
                Json(ctx.Response, new { playlist_url = "//playlist.smashup.example/media/" + choice + "/master.m3u8", vtt_url = "https://playlist.smashup.example/media/" + choice + "/english.vtt" });
            }
            else if (path.EndsWith(".vtt"))
            {
                string name = GreetingNames.ElementAtOrDefault(int.TryParse(path.Split('/')[2].TrimStart('n'), out int i) ? i : -1) ?? "friend";
                Write(ctx.Response, 200, "text/vtt", Encoding.UTF8.GetBytes("WEBVTT\n\n00:00.500 --> 00:03.000 align:middle\nMerry Christmas, " + name + "!\n\n00:03.500 --> 00:06.000\nHappy holidays!\n"));
            }
            else
                Write(ctx.Response, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
        }

        static string Body(HttpListenerRequest r) { using var reader = new StreamReader(r.InputStream, Encoding.UTF8); return reader.ReadToEnd(); }

        /// <summary>The fields of a url-encoded or multipart form body.</summary>
        static Dictionary<string, string> Form(HttpListenerRequest r, string body)
        {
            var fields = new Dictionary<string, string>();
            string type = r.ContentType ?? "";
            if (type.StartsWith("multipart/form-data"))
            {
                string boundary = "--" + type.Substring(type.IndexOf("boundary=") + 9).Trim('"');
                foreach (string part in body.Split(boundary))
                {
                    var m = System.Text.RegularExpressions.Regex.Match(part, "name=\"([^\"]*)\"[^\\r\\n]*\\r\\n(?:[^\\r\\n]+\\r\\n)*\\r\\n(.*)\\r\\n$", System.Text.RegularExpressions.RegexOptions.Singleline);
                    if (m.Success) fields[m.Groups[1].Value] = m.Groups[2].Value;
                }
            }
            else if (type.StartsWith("application/x-www-form-urlencoded"))
                foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
                {
                    string[] kv = pair.Split('=', 2);
                    fields[Uri.UnescapeDataString(kv[0].Replace('+', ' '))] = kv.Length > 1 ? Uri.UnescapeDataString(kv[1].Replace('+', ' ')) : "";
                }
            return fields;
        }

        static void Json(HttpListenerResponse r, object body, int status) => Write(r, status, "application/json", Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body)));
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
