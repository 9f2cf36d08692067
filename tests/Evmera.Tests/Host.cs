using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using AdServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Evmera.Tests
{
    /// <summary>
    /// The host's part for the tests: the engine started once, a camera, the ad server stand-in, units and frames.
    /// Each test's units, servers and platform are cleared after it.
    /// </summary>
    public abstract class HostTest : IDisposable
    {
        public const string UNSUPPORTED_UNITY_VERSION = "2017.3.0f1";
        protected const string IMAGE_ONLY_CATALOG = "{\"ads\":[{\"adId\":\"image\",\"stages\":[{\"name\":\"Image\",\"url\":\"images/billboard.png\"}]}]}";
        const float FRAME = 0.05f;
        static readonly string DATA = Path.Combine(AppContext.BaseDirectory, "data");
        public static readonly string[] StartupLog;
        public static readonly List<string> Log = new List<string>();
        public static readonly List<string> Events = new List<string>();
        public static readonly Camera MainCamera;

        readonly List<Unit> units = new List<Unit>();
        readonly List<IDisposable> servers = new List<IDisposable>();

        static HostTest()
        {
            Application.unityVersion = UNSUPPORTED_UNITY_VERSION;
            Application.logMessageReceived += (message, stackTrace, type) => { lock (Log) Log.Add($"{type}: {message}"); };
            Engine.Initialize(typeof(Unit).Assembly);
            StartupLog = Log.ToArray();

            EnvironmentSettings.Environment = EnvironmentSettings.Type.SANDBOX;
            Resources.Load<ComputeShader>("ComputeShaders/VisibilityCheckCS").Kernel = Program.VisibilityCheckKernel;
            MainCamera = new GameObject("Main Camera").AddComponent<Camera>();
            EvmeraEvents.UnitActivatedEvent += unit => Events.Add($"activated {unit.name}");
            EvmeraEvents.UnitFailedActivationEvent += unit => Events.Add($"failed {unit.name}");
            EvmeraEvents.UnitDeactivatedEvent += unit => Events.Add($"deactivated {unit.name}");
            EvmeraEvents.VideoDoneEvent += unit => Events.Add($"video done {unit.name}");
            EvmeraEvents.WebViewOpenedEvent += () => Events.Add("web view opened");
            EvmeraEvents.WebViewClosedEvent += () => Events.Add("web view closed");
        }

        protected HostTest()
        {
            Log.Clear();
            Events.Clear();
        }

        public virtual void Dispose()
        {
            units.ForEach(UnityEngine.Object.DestroyImmediate);
            servers.ForEach(s => s.Dispose());
            Application.platform = RuntimePlatform.WindowsPlayer;
            AndroidJavaObject.Host = null;
        }

        protected int ServerPort { get; private set; }

        protected IEnumerable<string> Errors => Log.Where(l => !l.StartsWith("Log:"));

        /// <summary>
        /// The ad server stand-in with the example's settings (changed by the test) and catalog (or the test's);
        /// the SDK's application key points at it.
        /// </summary>
        protected Server StartServer(string catalog = null, Action<JsonNode> changeSettings = null)
        {
            var port = ServerPort = FreePort();
            var settings = JsonNode.Parse(File.ReadAllText(Path.Combine(DATA, "settings.json")));
            changeSettings?.Invoke(settings["settings"]["fields"]);
            var settingsPath = Path.Combine(DATA, $"settings-{port}.json");
            var catalogPath = Path.Combine(DATA, $"catalog-{port}.json");
            File.WriteAllText(settingsPath, settings.ToJsonString());
            File.WriteAllText(catalogPath, catalog ?? File.ReadAllText(Path.Combine(DATA, "catalog.json")));

            var server = new Server(port, settingsPath, catalogPath);
            server.Start();
            servers.Add(new Disposer(server.Stop));
            SetApplicationKey("evmera-example", port);
            return server;
        }

        /// <summary>
        /// The scene loaded and the SDK started against the ad server stand-in.
        /// </summary>
        protected Server StartSdk(string catalog = null)
        {
            var server = StartServer(catalog);
            LoadScene();
            Assert.True(StepUntil(Started));
            return server;
        }

        protected ScriptedServer StartSdkOnScriptedServer()
        {
            var server = new ScriptedServer(FreePort());
            servers.Add(server);
            SetApplicationKey("evmera-example", server.Port);
            LoadScene();
            Assert.True(StepUntil(Started));
            return server;
        }

        protected static void SetApplicationKey(string application, int port) =>
            EnvironmentSettings.SetApplicationKey(ApplicationKey(application, $"http://127.0.0.1:{port}"), EnvironmentSettings.Type.SANDBOX);

        protected static string ApplicationKey(string application, string url) =>
            Convert.ToBase64String(Encoding.UTF8.GetBytes($"{application}${url}"));

        protected static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// A quad in front of the main camera (which looks along +Z), with its configuration as a scene sets it.
        /// </summary>
        protected Unit CreateUnit(string name, float x, string configuration = "\"immediateActivation\":true,\"allowInteraction\":true")
        {
            var quad = GameObject.CreatePrimitive(PrimitiveType.Quad);
            quad.name = name;
            quad.transform.position = new Vector3(x, 0f, 4f);
            var unit = quad.AddComponent<Unit>();
            JsonUtility.FromJsonOverwrite($"{{\"configuration\":{{\"ratio\":3,\"size\":2,{configuration}}}}}", unit);
            units.Add(unit);
            return unit;
        }

        protected static void LoadScene(LoadSceneMode mode = LoadSceneMode.Single) => SceneManager.LoadScene("Test", mode);

        protected static bool StepUntil(Func<bool> condition, float seconds = 5f)
        {
            for (var time = 0f; time < seconds && !condition(); time += FRAME)
            {
                Engine.Step(FRAME);
            }
            return condition();
        }

        protected static void Step(float seconds) => StepUntil(() => false, seconds);

        protected static bool Started() => global::Evmera.Evmera.Session?.IsActive == true && global::Evmera.Evmera.AdSessionsManager != null;

        protected static void SendNativeEvent(object id, int eventId, string args = null) =>
            global::Evmera.Evmera.GameObject.SendMessage("OnNativeEvent", $"{{\"Id\":{id},\"EventId\":{eventId},\"Args\":{(args == null ? "null" : $"\"{args}\"")}}}");

        protected static string[] Received(Server server)
        {
            lock (server.Received) return server.Received.ToArray();
        }

        protected static int Count(Server server, string endpoint) => Received(server).Count(r => r.StartsWith(endpoint + " "));

        sealed class Disposer : IDisposable
        {
            readonly Action action;
            public Disposer(Action action) { this.action = action; }
            public void Dispose() => action();
        }
    }

    /// <summary>
    /// An HTTP server answering each endpoint with the status the test sets (0 closes the connection unanswered);
    /// login gives a session with the example's settings. Each answer sets a cookie named after its endpoint.
    /// It records each endpoint with the Cookie header it came with.
    /// </summary>
    public sealed class ScriptedServer : IDisposable
    {
        readonly TcpListener listener;

        public List<string> Requests { get; } = new List<string>();
        public Func<string, int> Status { get; set; } = endpoint => 200;
        public int Port { get; }
        public string LoginBody { get; set; }

        public ScriptedServer(int port)
        {
            Port = port;
            var settings = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", "settings.json")));
            LoginBody = new JsonObject { ["data"] = new JsonObject { ["accessToken"] = "scripted", ["settings"] = settings["settings"].DeepClone() } }.ToJsonString();
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Task.Run(Listen);
        }

        public int Count(string endpoint)
        {
            lock (Requests) return Requests.Count(r => r.StartsWith(endpoint + " "));
        }

        public void Dispose() => listener.Stop();

        async Task Listen()
        {
            while (true)
            {
                using (var client = await listener.AcceptTcpClientAsync())
                {
                    var stream = client.GetStream();
                    var reader = new StreamReader(stream, Encoding.ASCII);
                    var endpoint = (await reader.ReadLineAsync()).Split(' ')[1].Trim('/');
                    string line, cookie = "";
                    var length = 0;
                    while (!string.IsNullOrEmpty(line = await reader.ReadLineAsync()))
                    {
                        if (line.StartsWith("Cookie: ")) cookie = line.Substring(8);
                        if (line.StartsWith("Content-Length: ")) length = int.Parse(line.Substring(16));
                    }
                    if (length > 0) await reader.ReadAsync(new char[length], 0, length);
                    lock (Requests) Requests.Add($"{endpoint} {cookie}");

                    var status = Status(endpoint);
                    if (status == 0) continue;
                    var body = endpoint == "login" && status == 200 ? LoginBody : "{}";
                    var response = $"HTTP/1.1 {status} Scripted\r\nSet-Cookie: evmera={endpoint}\r\nContent-Length: {body.Length}\r\nConnection: close\r\n\r\n{body}";
                    await stream.WriteAsync(Encoding.ASCII.GetBytes(response));
                }
            }
        }
    }
}
