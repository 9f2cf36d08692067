using System;
using Evmera.Native;
using UnityEngine;
using UnityEngine.Networking;

namespace Evmera.Communication
{
    class TextureRequest : PlatformRequest<RequestArgs>
    {
        readonly Action<bool, Texture2D> callback;

        TextureRequest(string url, Action<bool, Texture2D> callback) : base(new RequestArgs(url))
        {
            this.callback = callback;
        }

        public static void Send(string url, Action<bool, Texture2D> callback) =>
            new TextureRequest(url, callback).Execute();

        protected override UnityWebRequest CreateWebRequest() =>
            NativeClassSingleton<IPlatformWebRequest>.Instance.GetTexture(RequestArgs.Url, true);

        protected override void Succeeded(UnityWebRequest request)
        {
            var texture = DownloadHandlerTexture.GetContent(request);
            callback(texture != null, texture);
        }

        protected override void Failed() => callback(false, null);

        // The image is not the session's: a refused image only fails it.
        protected override void SessionError(UnityWebRequest request) => Failed();
    }
}
