// Stand-in for the app's backend server: an HttpListener on 127.0.0.1 (a free port) answering the API paths the client
// calls from the data in Assets/Server, keeping what the app saves in memory, and serving the files of Assets/Server/cdn.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Server
{
    /// <summary>
    /// An API request is a form POST with "args" (the caller's payload as JSON) and "context" (JSON with client_info and
    /// token). A good answer is 200 with JSON; a refusal is 4xx with the plain-text message the client shows. In the data
    /// files "{server}" stands for this server's URL. Each request is printed as one line.
    /// </summary>
    public sealed class BackendServer : IDisposable
    {
        private const string CdnPath = "/cdn/";

        private readonly HttpListener _listener = new HttpListener();
        private readonly string _dataRoot;
        private readonly JArray _accounts;
        private readonly Dictionary<string, Func<JObject, JObject, string>> _handlers;
        private readonly object _lock = new object();

        /// <summary>
        /// Where the server listens, e.g. "http://127.0.0.1:40123" (no trailing slash).
        /// </summary>
        public string Url { get; }

        public List<JObject> ActivityEnds { get; } = new List<JObject>();

        public List<JObject> LoggedEvents { get; } = new List<JObject>();

        /// <summary>
        /// Each request answered, as "POST /User/Login/ -> 200", with " sentry-trace" when the request carried that header.
        /// </summary>
        public List<string> Calls { get; } = new List<string>();

        public TextWriter Log { get; set; } = Console.Out;

        /// <summary>
        /// Starts at once on a free loopback port, answering from dataRoot (the folder Assets/Server).
        /// </summary>
        public BackendServer(string dataRoot)
        {
            _dataRoot = dataRoot;
            _accounts = (JArray)JObject.Parse(File.ReadAllText(Path.Combine(dataRoot, "accounts.json")))["accounts"];
            _handlers = new Dictionary<string, Func<JObject, JObject, string>>
            {
                { "/User/Login/", Login },
                { "/User/ValidateLogin/", (args, context) => LoginAnswer(AccountByToken(context)) },
                { "/User/ValidateToken/", ValidateHomeschoolToken },
                { "/User/SsoLogin/", SsoLogin },
                { "/Profile/SavePicturePassword/", SavePicturePassword },
                { "/Hub/Get/", HubGet },
                { "/Activity/Start/", StartActivity },
                { "/Activity/DevStartActivity/", (args, context) => StartPayload(args) },
                { "/Activity/End/", EndActivity },
                { "/Event/Log/", LogEvents },
                // The reading games' API (031 ApiService): answers in its {success, payload} envelope.
                { "/Resource/Enumerate/init/", (args, context) => "{\"success\":true,\"payload\":{\"api_domains\":{\"api_root_url\":\"" + Url + "\"}}}" },
            };

            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port;
            _listener.Prefixes.Add(Url + "/");
            _listener.Start();
            Task.Run(Serve);
        }

        public void Dispose()
        {
            _listener.Close();
        }

        // ---- API ----

        private string Login(JObject args, JObject context)
        {
            JToken credential = args["credential"];
            JToken account = _accounts.FirstOrDefault(a => (string)a["email"] == (string)credential?["username"]);
            if (account == null || (string)account["password"] != (string)credential["password"])
            {
                throw new Refused(401, "Incorrect email or password");
            }
            return LoginAnswer(account);
        }

        // Home-school link: the link's token and one of that family's profiles.
        private string ValidateHomeschoolToken(JObject args, JObject context)
        {
            JToken account = _accounts.FirstOrDefault(a => a["homeschool_token"] != null && (string)a["homeschool_token"] == (string)args["token"]);
            if (account == null || Profile(account, (string)args["profile_id"]) == null)
            {
                throw new Refused(401, "Invalid sign-in link");
            }
            return LoginAnswer(account);
        }

        private string SsoLogin(JObject args, JObject context)
        {
            JToken account = _accounts.FirstOrDefault(a => a["sso"] != null
                && (string)a["sso"]["provider"] == (string)args["provider"] && (string)a["sso"]["code"] == (string)args["code"]);
            if (account == null)
            {
                throw new Refused(401, "Invalid sign-in code");
            }
            return LoginAnswer(account);
        }

        private string SavePicturePassword(JObject args, JObject context)
        {
            JToken profile = ProfileOf(args, context);
            if (!int.TryParse((string)args["picture_id"], out int pictureId) || pictureId < 1 || pictureId > 12)
            {
                throw new Refused(400, "Invalid picture password");
            }
            if ((bool?)profile["read_only"] == true)
            {
                throw new Refused(403, "This profile can not be changed");
            }
            profile["attributes"]["picture_password"] = pictureId;
            return new JObject { ["picture_id"] = pictureId.ToString() }.ToString(Formatting.None);
        }

        // A profile's own hub (hubs/<profile_id>.json) where the data has one, else the common hub.
        private string HubGet(JObject args, JObject context)
        {
            string own = Path.Combine("hubs", (string)ProfileOf(args, context)["profile_id"] + ".json");
            return Data(File.Exists(Path.Combine(_dataRoot, own)) ? own : "hub.json");
        }

        private string StartActivity(JObject args, JObject context)
        {
            ProfileOf(args, context);
            return StartPayload(args);
        }

        private string StartPayload(JObject args)
        {
            string cid = (string)args["activity_id"];
            if (string.IsNullOrEmpty(cid) || cid.Contains('/') || cid.Contains('.') || !File.Exists(Path.Combine(_dataRoot, "activities", cid + ".json")))
            {
                throw new Refused(404, "Unknown activity " + cid);
            }
            return Data(Path.Combine("activities", cid + ".json"));
        }

        // The stars are left to the client (0 = none given), which counts them from its own scoring events.
        private string EndActivity(JObject args, JObject context)
        {
            JToken profile = ProfileOf(args, context);
            ActivityEnds.Add(new JObject
            {
                ["profile_id"] = profile["profile_id"],
                ["activity_id"] = args["activity_id"],
                ["scoring_summary"] = args["scoring_summary"],
            });
            return "{\"completed_activity_info\":{\"stars_earned\":0}}";
        }

        private string LogEvents(JObject args, JObject context)
        {
            foreach (JObject logged in (args["events"] as JArray ?? new JArray()).OfType<JObject>())
            {
                LoggedEvents.Add(logged);
            }
            return "{}";
        }

        // ---- the data ----

        private static string LoginAnswer(JToken account)
        {
            return new JObject { ["user_info"] = account["user_info"], ["token"] = account["token"] }.ToString(Formatting.None);
        }

        private JToken AccountByToken(JObject context)
        {
            string token = (string)context["token"];
            return _accounts.FirstOrDefault(a => token != null && (string)a["token"] == token)
                ?? throw new Refused(401, "Invalid token");
        }

        // The profile named by args.profile_id, which must belong to the account the token signs in.
        private JToken ProfileOf(JObject args, JObject context)
        {
            return Profile(AccountByToken(context), (string)args["profile_id"]) ?? throw new Refused(403, "Profile not found");
        }

        private static JToken Profile(JToken account, string profileId)
        {
            return (account["user_info"]["profile_info"] as JArray ?? new JArray()).FirstOrDefault(p => (string)p["profile_id"] == profileId);
        }

        private string Data(string file)
        {
            return File.ReadAllText(Path.Combine(_dataRoot, file)).Replace("{server}", Url);
        }

        // ---- HTTP ----

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => Answer(context));
            }
        }

        private void Answer(HttpListenerContext http)
        {
            string method = http.Request.HttpMethod;
            string path = http.Request.Url.AbsolutePath;
            string sent = "";
            int status = 200;
            byte[] body;
            string contentType = "application/json";
            try
            {
                if ((method == "GET" || method == "HEAD") && path.StartsWith(CdnPath))
                {
                    body = CdnFile(path.Substring(CdnPath.Length));
                }
                else if (method == "POST" && _handlers.TryGetValue(path.TrimEnd('/') + "/", out Func<JObject, JObject, string> handler))
                {
                    string form;
                    using (StreamReader reader = new StreamReader(http.Request.InputStream))
                    {
                        form = reader.ReadToEnd();
                    }
                    var fields = HttpUtility.ParseQueryString(form);
                    sent = fields["args"] ?? "";
                    JObject args = ParseObject(fields["args"]);
                    JObject context = ParseObject(fields["context"]);
                    lock (_lock)
                    {
                        body = Encoding.UTF8.GetBytes(handler(args, context));
                    }
                }
                else
                {
                    throw new Refused(404, "No such path " + path);
                }
            }
            catch (Refused refused)
            {
                status = refused.Status;
                body = Encoding.UTF8.GetBytes(refused.Message);
                contentType = "text/plain";
            }
            catch (Exception exception)
            {
                status = 500;
                body = Encoding.UTF8.GetBytes(exception.Message);
                contentType = "text/plain";
            }
            string call = method + " " + path + " -> " + status + (http.Request.Headers["sentry-trace"] != null ? " sentry-trace" : "");
            lock (Calls)
            {
                Calls.Add(call);
            }
            Log?.WriteLine("[server] " + call + " " + Short(Encoding.UTF8.GetString(body)) + (sent.Length > 0 ? " <- " + Short(sent) : ""));
            try
            {
                http.Response.StatusCode = status;
                http.Response.ContentType = contentType;
                http.Response.ContentLength64 = body.Length;
                http.Response.OutputStream.Write(body, 0, body.Length);
                http.Response.Close();
            }
            catch (Exception)
            {
                // the client went away
            }
        }

        private byte[] CdnFile(string relative)
        {
            string root = Path.GetFullPath(Path.Combine(_dataRoot, "cdn"));
            string file = Path.GetFullPath(Path.Combine(root, Uri.UnescapeDataString(relative)));
            if (!file.StartsWith(root + Path.DirectorySeparatorChar) || !File.Exists(file))
            {
                throw new Refused(404, "No file " + relative);
            }
            return file.EndsWith(".json") ? Encoding.UTF8.GetBytes(File.ReadAllText(file).Replace("{server}", Url)) : File.ReadAllBytes(file);
        }

        private static JObject ParseObject(string json)
        {
            return string.IsNullOrEmpty(json) ? new JObject() : JToken.Parse(json) as JObject ?? new JObject();
        }

        private static string Short(string text)
        {
            text = text.Replace('\n', ' ').Replace('\r', ' ');
            return text.Length > 160 ? text.Substring(0, 160) + "…" : text;
        }

        private sealed class Refused : Exception
        {
            internal int Status { get; }

            internal Refused(int status, string message) : base(message)
            {
                Status = status;
            }
        }
    }
}
