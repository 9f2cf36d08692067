// The host example: Unity's part and no more. It plays an Android player whose device answers the SDK's Java calls,
// builds a scene with a camera and three units, and runs the engine's loop against the ad server stand-in.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Threading;
using Evmera;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    const string APPLICATION_NAME = "evmera-example";
    static readonly Queue<string> nativeEvents = new Queue<string>();
    static readonly Stopwatch clock = Stopwatch.StartNew();
    static string receiverName;
    static float lastFrameTime;

    static void Main(string[] args)
    {
        var port = args.Length > 0 ? args[0] : "5080";

        Application.platform = RuntimePlatform.Android;
        AndroidJavaObject.Host = Device;
        Resources.Load<ComputeShader>("ComputeShaders/VisibilityCheckCS").Kernel = VisibilityCheckKernel;

        EvmeraEvents.UnitActivatedEvent += unit => Print("unit activated", unit);
        EvmeraEvents.UnitFailedActivationEvent += unit => Print("unit failed activation", unit);
        EvmeraEvents.UnitDeactivatedEvent += unit => Print("unit deactivated", unit);
        EvmeraEvents.VideoDoneEvent += unit => Print("video done", unit);
        EvmeraEvents.WebViewOpenedEvent += () => Print("web view opened", null);
        EvmeraEvents.WebViewClosedEvent += () => Print("web view closed", null);

        Engine.Initialize(typeof(Unit).Assembly);
        EnvironmentSettings.Environment = EnvironmentSettings.Type.SANDBOX;
        EnvironmentSettings.SetApplicationKey(
            Convert.ToBase64String(Encoding.UTF8.GetBytes($"{APPLICATION_NAME}$http://127.0.0.1:{port}")),
            EnvironmentSettings.Type.SANDBOX);

        new GameObject("Main Camera").AddComponent<Camera>();
        var billboard = CreateUnit("Billboard", new Vector3(-1.5f, 0f, 4f), true);
        var poster = CreateUnit("Poster", new Vector3(0f, 0f, 4f), true);
        CreateUnit("Screen", new Vector3(1.5f, 0f, 4f), false);

        SceneManager.LoadScene("Main", LoadSceneMode.Single);
        Run(2.5f);
        Print("player clicks", billboard);
        Engine.Click(billboard.gameObject);
        Run(0.5f);
        Print("player clicks", poster);
        Engine.Click(poster.gameObject);
        Run(3.5f);
        Print("the player is paused for 4 s", null);
        Thread.Sleep(4000);
        Run(2f);
        Print("the scene is loaded again", null);
        SceneManager.LoadScene("Main", LoadSceneMode.Single);
        Run(1.5f);
    }

    static Unit CreateUnit(string name, Vector3 position, bool immediateActivation)
    {
        var quad = GameObject.CreatePrimitive(PrimitiveType.Quad);
        quad.name = name;
        quad.transform.position = position;
        quad.transform.localScale = new Vector3(1.2f, 0.9f, 1f);
        var unit = quad.AddComponent<Unit>();
        JsonUtility.FromJsonOverwrite(
            $"{{\"configuration\":{{\"ratio\":3,\"size\":2,\"locations\":5,\"immediateActivation\":{immediateActivation.ToString().ToLower()},\"allowInteraction\":true}}}}",
            unit);
        return unit;
    }

    // The engine's loop, one frame every 1/30 s of real time; the device's native events are sent between frames.
    static void Run(float seconds)
    {
        var end = clock.ElapsedMilliseconds / 1000f + seconds;
        while (clock.ElapsedMilliseconds / 1000f < end)
        {
            while (nativeEvents.Count > 0)
            {
                GameObject.Find(receiverName).SendMessage("OnNativeEvent", nativeEvents.Dequeue());
            }
            var now = clock.ElapsedMilliseconds / 1000f;
            Engine.Step(now - lastFrameTime);
            lastFrameTime = now;
            Thread.Sleep(33);
        }
    }

    // The device's Java side: it learns the SDK's receiver, loads each page at once, and a video or page ends when loaded.
    static object Device(string className, string methodName, object[] args)
    {
        switch (methodName)
        {
            case "setUnityReceiverObjectName":
                receiverName = (string)args[0];
                break;
            case "getSystemLanguage":
                return "en_US";
            case "OpenUrl":
                nativeEvents.Enqueue($"{{\"Id\":{args[0]},\"EventId\":1}}");
                nativeEvents.Enqueue($"{{\"Id\":{args[0]},\"EventId\":2}}");
                break;
            case "<init>" when className == "com.evmera.webview.WebViewTexture":
                nativeEvents.Enqueue($"{{\"Id\":{args[2]},\"EventId\":0}}");
                break;
        }
        return null;
    }

    // The GPU's part of the visibility check: a check point inside the viewport is seen, unblocked, in a middle light.
    public static void VisibilityCheckKernel(ComputeShader shader)
    {
        var results = (float[])shader.GetBuffer("bufferOut").Data;
        var checkPoints = (Vector2[])shader.GetBuffer("bufferWorld").Data;
        for (var i = 0; i < checkPoints.Length; i++)
        {
            if (checkPoints[i].x < 0f || checkPoints[i].x > 1f || checkPoints[i].y < 0f || checkPoints[i].y > 1f) continue;
            results[i / 5 * 4] += 1f;
            results[i / 5 * 4 + 3] += 0.5f;
        }
    }

    static void Print(string what, Unit unit) =>
        Console.WriteLine($"[example {clock.ElapsedMilliseconds / 1000f:F1}s] {what}{(unit == null ? "" : $": {unit.name}")}");
}
