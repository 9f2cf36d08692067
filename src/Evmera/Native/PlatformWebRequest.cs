using UnityEngine;
using UnityEngine.Networking;

namespace Evmera.Native
{
    internal class PlatformWebRequest : IPlatformWebRequest
    {
        #region Methods
        public AsyncOperation Send(UnityWebRequest request) => request.SendWebRequest();
        public bool IsNetworkError(UnityWebRequest request) => request.isNetworkError;
        public bool IsHttpError(UnityWebRequest request) => request.isHttpError;
        public UnityWebRequest GetTexture(string uri, bool nonReadable) => UnityWebRequestTexture.GetTexture(uri, nonReadable);
        #endregion
    }
}
