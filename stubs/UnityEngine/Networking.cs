// Stand-in for the Unity engine: UnityWebRequest over real HTTP, started by SendWebRequest.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        const int PENDING_WAIT_MILLISECONDS = 10000;
        static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseCookies = false });
        static readonly List<Task> pending = new List<Task>();
        readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>();
        readonly Dictionary<string, string> responseHeaders = new Dictionary<string, string>();

        public string url { get; private set; }
        public string method { get; private set; }
        public DownloadHandler downloadHandler { get; private set; }
        public UploadHandler uploadHandler { get; private set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError => responseCode >= 400;

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url;
            this.method = method;
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public void SetRequestHeader(string name, string value) => requestHeaders[name] = value;
        public string GetResponseHeader(string name) => responseHeaders.TryGetValue(name, out var value) ? value : null;
        public Dictionary<string, string> GetResponseHeaders() => responseHeaders;

        // The handlers go with the request, as the engine's own defaults have it.
        public void Dispose()
        {
            downloadHandler = null;
            uploadHandler = null;
        }

        public AsyncOperation SendWebRequest()
        {
            var task = Run();
            lock (pending) pending.Add(task);
            return new AsyncOperation(task);
        }

        // Host side: a frame waits for the requests in flight, so that a run does not hang on the network's pace.
        internal static void WaitForPending()
        {
            Task[] tasks;
            lock (pending) tasks = pending.ToArray();
            Task.WaitAll(tasks, PENDING_WAIT_MILLISECONDS);
            lock (pending) pending.RemoveAll(t => t.IsCompleted);
        }

        async Task Run()
        {
            try
            {
                var message = new HttpRequestMessage(new HttpMethod(method), url);
                if (uploadHandler != null) message.Content = new ByteArrayContent(uploadHandler.data);
                foreach (var header in requestHeaders)
                {
                    if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value)) message.Content?.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
                using (var response = await client.SendAsync(message))
                {
                    foreach (var header in response.Headers.Concat(response.Content.Headers)) responseHeaders[header.Key] = string.Join(", ", header.Value);
                    downloadHandler?.ReceiveData(await response.Content.ReadAsByteArrayAsync());
                    responseCode = (long)response.StatusCode;
                    if (isHttpError) error = $"HTTP/1.1 {responseCode} {response.ReasonPhrase}";
                }
            }
            catch (Exception exception)
            {
                isNetworkError = true;
                error = exception.Message;
            }
        }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri, bool nonReadable) =>
            new UnityWebRequest(uri, "GET", new DownloadHandlerTexture(!nonReadable), null);
    }

    public class UploadHandler
    {
        public byte[] data { get; protected set; }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            this.data = data;
        }
    }

    public class DownloadHandler
    {
        public byte[] data { get; private set; }
        public string text => Encoding.UTF8.GetString(data ?? new byte[0]);

        internal virtual void ReceiveData(byte[] received) => data = received;
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    // Reads the width and height of a PNG; holds no pixels.
    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        static readonly byte[] PNG_SIGNATURE = { 137, 80, 78, 71, 13, 10, 26, 10 };

        public Texture2D texture { get; private set; }

        public DownloadHandlerTexture(bool readable) { }

        internal override void ReceiveData(byte[] received)
        {
            base.ReceiveData(received);
            if (received.Length < 24 || !received.Take(8).SequenceEqual(PNG_SIGNATURE)) return;
            texture = new Texture2D(ReadInt(received, 16), ReadInt(received, 20));
        }

        static int ReadInt(byte[] bytes, int offset) =>
            bytes[offset] << 24 | bytes[offset + 1] << 16 | bytes[offset + 2] << 8 | bytes[offset + 3];

        public static Texture2D GetContent(UnityWebRequest www) => ((DownloadHandlerTexture)www.downloadHandler).texture;
    }
}
