// Stand-in for the Evmera ad server: answers the SDK from the settings file and the ad catalog that it is given,
// serves the catalog's images, and prints each request that it receives.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace AdServer
{
    public sealed class Server
    {
        readonly HttpListener listener = new HttpListener();
        readonly Dictionary<string, DateTime> sessions = new Dictionary<string, DateTime>();
        readonly JsonObject settingsFile;
        readonly JsonArray catalog;
        readonly string catalogFolder;
        readonly string url;
        int nextAd;

        // Each request received, as "endpoint body".
        public List<string> Received { get; } = new List<string>();

        public Server(int port, string settingsPath, string catalogPath)
        {
            url = $"http://127.0.0.1:{port}/";
            settingsFile = JsonNode.Parse(File.ReadAllText(settingsPath)).AsObject();
            catalog = JsonNode.Parse(File.ReadAllText(catalogPath))["ads"].AsArray();
            catalogFolder = Path.GetDirectoryName(Path.GetFullPath(catalogPath));
            listener.Prefixes.Add(url);
        }

        public static void Main(string[] args)
        {
            new Server(int.Parse(args[0]), args[1], args[2]).Start();
            Console.WriteLine($"Ad server stand-in listening on http://127.0.0.1:{args[0]}/");
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }

        public void Start()
        {
            listener.Start();
            Task.Run(Listen);
        }

        public void Stop() => listener.Close();

        async Task Listen()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    Handle(context);
                }
                catch (Exception exception)
                {
                    Reply(context, 500, Errors(500, exception.Message));
                }
            }
        }

        void Handle(HttpListenerContext context)
        {
            var endpoint = context.Request.Url.AbsolutePath.Trim('/');
            if (context.Request.HttpMethod == "GET")
            {
                var file = Path.Combine(catalogFolder, endpoint);
                Reply(context, File.Exists(file) ? 200 : 404, File.Exists(file) ? File.ReadAllBytes(file) : new byte[0], "image/png");
                return;
            }

            var body = new StreamReader(context.Request.InputStream).ReadToEnd();
            lock (Received) Received.Add($"{endpoint} {body}");
            Console.WriteLine($"[ad server] {endpoint} {body}");

            var request = JsonNode.Parse(body).AsObject();
            if (endpoint == "login")
            {
                Login(context, request);
            }
            else if (!KeepSession((string)request["accessToken"]))
            {
                Reply(context, 400, Errors(400, "The session is not active"));
            }
            else
            {
                Reply(context, 200, endpoint == "ads" ? Ads(request["adUnits"].AsArray()) : new JsonObject());
            }
        }

        void Login(HttpListenerContext context, JsonObject request)
        {
            var applications = settingsFile["applications"].AsArray().Select(a => (string)a);
            if (!applications.Contains(ApplicationName((string)request["applicationKey"])))
            {
                Reply(context, 401, Errors(401, "Unknown application key"));
                return;
            }

            var token = Guid.NewGuid().ToString("N");
            lock (sessions) sessions[token] = DateTime.UtcNow;
            context.Response.Headers.Add("Set-Cookie", $"evmera={token}; Path=/");
            Reply(context, 200, new JsonObject
            {
                ["data"] = new JsonObject
                {
                    ["accessToken"] = token,
                    ["localization"] = settingsFile["localization"].DeepClone(),
                    ["settings"] = settingsFile["settings"].DeepClone()
                }
            });
        }

        // A session lives while the SDK is heard from at least once every session duration.
        bool KeepSession(string token)
        {
            var duration = TimeSpan.FromMilliseconds((double)settingsFile["settings"]["fields"]["sessionDuration"]);
            lock (sessions)
            {
                if (token == null || !sessions.TryGetValue(token, out var lastSeen) || DateTime.UtcNow - lastSeen > duration) return false;
                sessions[token] = DateTime.UtcNow;
                return true;
            }
        }

        // One ad for each unit, taken from the catalog in turn; an empty catalog gives empty ads.
        JsonObject Ads(JsonArray units)
        {
            var ads = new JsonArray();
            foreach (var unit in units)
            {
                var ad = catalog.Count == 0 ? new JsonObject() : catalog[nextAd++ % catalog.Count];
                var stages = new JsonArray();
                foreach (var stage in ad["stages"]?.AsArray() ?? new JsonArray())
                {
                    var stageUrl = (string)stage["url"];
                    stages.Add(new JsonObject
                    {
                        ["name"] = (string)stage["name"],
                        ["url"] = Uri.IsWellFormedUriString(stageUrl, UriKind.Absolute) ? stageUrl : url + stageUrl
                    });
                }
                ads.Add(new JsonObject { ["adUnitId"] = (int)unit["adUnitId"], ["adId"] = (string)ad["adId"], ["stages"] = stages });
            }
            return new JsonObject { ["data"] = new JsonObject { ["ads"] = ads } };
        }

        static string ApplicationName(string applicationKey)
        {
            try
            {
                return Encoding.UTF8.GetString(Convert.FromBase64String(applicationKey)).Split('$')[0];
            }
            catch (Exception)
            {
                return null;
            }
        }

        static JsonObject Errors(int code, string detail) =>
            new JsonObject { ["errors"] = new JsonArray(new JsonObject { ["code"] = code, ["detail"] = detail }) };

        static void Reply(HttpListenerContext context, int status, JsonObject body) =>
            Reply(context, status, Encoding.UTF8.GetBytes(body.ToJsonString()), "application/json");

        static void Reply(HttpListenerContext context, int status, byte[] body, string contentType)
        {
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }
}
