// Stand-in for the Unity engine: application, time, logging, resources, scenes, XR, the Java bridge,
// and the host's part (start-up methods, the frame loop, a click).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer }
    public enum RuntimeInitializeLoadType { BeforeSceneLoad }
    public enum LogType { Error, Warning, Log, Exception }
    public enum DeviceType { Desktop }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType) { }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;

        public static RuntimePlatform platform { get; set; } = RuntimePlatform.WindowsPlayer;
        public static string unityVersion { get; set; } = "2018.4.36f1";
        public static bool isEditor => platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.OSXEditor;
        public static string persistentDataPath => Path.GetTempPath();

        internal static void Log(string message, LogType type)
        {
            Console.WriteLine(type == LogType.Log ? message : $"{type}: {message}");
            logMessageReceived?.Invoke(message, string.Empty, type);
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Application.Log($"{message}", LogType.Log);
        public static void LogWarning(object message) => Application.Log($"{message}", LogType.Warning);
        public static void LogError(object message) => Application.Log($"{message}", LogType.Error);
        public static void LogException(Exception exception) => Application.Log($"{exception}", LogType.Exception);
    }

    public static class Time
    {
        public static float unscaledTime { get; internal set; }
    }

    public static class SystemInfo
    {
        public static bool supportsComputeShaders => true;
        public static string operatingSystem => Environment.OSVersion.ToString();
        public static string deviceModel => Environment.MachineName;
        public static DeviceType deviceType => DeviceType.Desktop;
        public static string graphicsDeviceName => "Null Device";
        public static int graphicsDeviceID => 0;
        public static string processorType => System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture.ToString();
    }

    // A blank object of the asked type stands for each asset, the same one for a path each time.
    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object
        {
            if (!assets.ContainsKey(path))
            {
                var asset = (T)Activator.CreateInstance(typeof(T), true);
                asset.name = path;
                assets.Add(path, asset);
            }
            return (T)assets[path];
        }
    }

    // Host side: sets the serialized fields of an object as a scene file would.
    public static class JsonUtility
    {
        public static void FromJsonOverwrite(string json, object objectToOverwrite) =>
            Overwrite(JsonDocument.Parse(json).RootElement, objectToOverwrite);

        static object Overwrite(JsonElement element, object target)
        {
            foreach (var property in element.EnumerateObject())
            {
                var field = target.GetType().GetField(property.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                field.SetValue(target, property.Value.ValueKind == JsonValueKind.Object
                    ? Overwrite(property.Value, field.GetValue(target))
                    : property.Value.Deserialize(field.FieldType));
            }
            return target;
        }
    }

    // Host side: what Unity's player does around the game's code.
    public static class Engine
    {
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();

        public static void Initialize(Assembly assembly)
        {
            var methods = assembly.GetTypes()
                .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                .Where(m => m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute)));
            foreach (var method in methods) method.Invoke(null, null);
        }

        public static void Step(float deltaTime)
        {
            Networking.UnityWebRequest.WaitForPending();
            Time.unscaledTime += deltaTime;

            foreach (var behaviour in Object.FindObjectsOfType<MonoBehaviour>().Where(b => b.enabled)) Invoke(behaviour, "Update");
            foreach (var coroutine in coroutines.ToArray())
            {
                var operation = coroutine.routine.Current as AsyncOperation;
                if (operation != null && !operation.isDone) continue;
                if (!MoveNext(coroutine)) coroutines.Remove(coroutine);
            }
            foreach (var renderer in Object.FindObjectsOfType<Renderer>())
            {
                var visible = renderer.enabled && IsSeen(renderer);
                if (visible == renderer.isVisible) continue;
                renderer.isVisible = visible;
                foreach (var behaviour in renderer.gameObject.components.OfType<MonoBehaviour>().ToArray())
                {
                    Invoke(behaviour, visible ? "OnBecameVisible" : "OnBecameInvisible");
                }
            }
            foreach (var camera in Camera.allCameras.OrderBy(c => c.depth))
            {
                foreach (var behaviour in camera.gameObject.components.OfType<MonoBehaviour>().ToArray()) Invoke(behaviour, "OnPreRender");
                camera.Render();
            }
        }

        public static void Click(GameObject gameObject)
        {
            foreach (var behaviour in gameObject.components.OfType<MonoBehaviour>().ToArray()) Invoke(behaviour, "OnMouseUpAsButton");
        }

        static bool IsSeen(Renderer renderer)
        {
            var mesh = renderer.GetComponent<MeshFilter>()?.mesh;
            if (mesh == null) return false;
            return Camera.allCameras.Any(camera => mesh.vertices.Select(v => camera.WorldToViewportPoint(renderer.transform.TransformPoint(v)))
                .Any(p => p.z > 0 && p.x >= 0 && p.x <= 1 && p.y >= 0 && p.y <= 1));
        }

        internal static bool MoveNext(Coroutine coroutine)
        {
            if (coroutine.owner == null) return false;
            try
            {
                return coroutine.routine.MoveNext();
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
                return false;
            }
        }

        internal static void Invoke(object target, string methodName, params object[] args)
        {
            var method = target.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args.Select(a => a.GetType()).ToArray(), null);
            try
            {
                method?.Invoke(target, args);
            }
            catch (TargetInvocationException exception)
            {
                Debug.LogException(exception.InnerException);
            }
        }
    }

    public class AsyncOperation
    {
        readonly System.Threading.Tasks.Task task;

        internal AsyncOperation(System.Threading.Tasks.Task task)
        {
            this.task = task;
        }

        public bool isDone => task.IsCompleted;
    }

    // The device's Java side is not here: each call goes to the host's answer, if it set one.
    public class AndroidJavaObject
    {
        // Host side: answers a call (class name, method name, arguments).
        public static Func<string, string, object[], object> Host { get; set; }

        readonly string className;

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
            Host?.Invoke(className, "<init>", args);
        }

        public void Call(string methodName, params object[] args) => Host?.Invoke(className, methodName, args);
        public void CallStatic(string methodName, params object[] args) => Host?.Invoke(className, methodName, args);

        public T CallStatic<T>(string methodName, params object[] args)
        {
            var result = Host?.Invoke(className, methodName, args);
            if (result == null && typeof(T) == typeof(AndroidJavaObject)) result = new AndroidJavaObject($"{className}.{methodName}");
            return (T)result;
        }
    }

    public sealed class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene { }

    // The host builds and clears the scene's objects itself; loading tells the game that it is there.
    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static void LoadScene(string sceneName, LoadSceneMode mode) => sceneLoaded?.Invoke(new Scene(), mode);
    }
}

namespace UnityEngine.XR
{
    public static class XRSettings
    {
        public static bool enabled { get; set; }
    }

    public static class XRDevice
    {
        public static string model { get; set; } = string.Empty;
    }
}
