using System.Collections;
using System.Text;
using Evmera.Communication.Models;
using Evmera.Extensions;
using Evmera.Native;
using LitJson;
using UnityEngine.Networking;

namespace Evmera.Communication
{
    /// <summary>
    /// A request run as a coroutine of the SDK object, sent and tested through the platform's web request.
    /// </summary>
    abstract class PlatformRequest<T> : Request<T> where T : RequestArgs
    {
        protected PlatformRequest(T requestArgs) : base(requestArgs) { }

        protected abstract void Succeeded(UnityWebRequest request);

        protected virtual void Failed() { }

        protected override void Execute()
        {
            Evmera.MBEventsManager.StartCoroutine(Execute(CreateWebRequest()));
        }

        protected override IEnumerator Execute(UnityWebRequest request)
        {
            var platformWebRequest = NativeClassSingleton<IPlatformWebRequest>.Instance;

            yield return platformWebRequest.Send(request);

            if (platformWebRequest.IsNetworkError(request))
            {
                HandleNetworkError(request);
            }
            else if (platformWebRequest.IsHttpError(request))
            {
                HandleHttpError(request);
            }
            else
            {
                Succeeded(request);
            }
            // Handled on any outcome (a retry sends a new one): it goes, with its native handlers.
            request.Dispose();
        }

        protected override void NetworkError(UnityWebRequest request) => Failed();
        protected override void LocalError(UnityWebRequest request) => Failed();
        protected override void ServerError(UnityWebRequest request) => Failed();
    }

    /// <summary>
    /// A request posting its model as JSON to an endpoint of the host and reading the JSON response.
    /// </summary>
    class ModelRequest<TModel, TResponse> : PlatformRequest<RequestArgs<TModel>>
        where TModel : RequestModel where TResponse : ResponseModel
    {
        const string METHOD = "POST";
        const string CONTENT_TYPE_KEY = "Content-Type";
        const string CONTENT_TYPE = "application/json";

        protected ModelRequest(string endpoint, TModel requestModel)
            : base(new RequestArgs<TModel>(string.Format(EnvironmentSettings.HostUrl, endpoint), requestModel)) { }

        protected virtual void Succeeded(TResponse response) { }

        protected override UnityWebRequest CreateWebRequest()
        {
            var body = Encoding.UTF8.GetBytes(JsonMapper.ToJson(RequestArgs.RequestModel));
            var request = new UnityWebRequest(RequestArgs.Url, METHOD, new DownloadHandlerBuffer(), new UploadHandlerRaw(body));
            request.SetRequestHeader(CONTENT_TYPE_KEY, CONTENT_TYPE);
            if (Cookies.Available())
            {
                Cookies.AddTo(request);
            }
            return request;
        }

        protected override void Succeeded(UnityWebRequest request)
        {
            if (request.CookiesAvailable())
            {
                Cookies.CacheFrom(request);
            }

            TResponse response;
            try
            {
                response = JsonMapper.ToObject<TResponse>(request.downloadHandler.text);
            }
            catch (JsonException)
            {
                // A body that is not the server's answer (a proxy's page, say) fails the request, as an error body does.
                Failed();
                return;
            }
            if (response.IsError())
            {
                Debug.Log("Response ERROR: {0}", string.Join(", ", response.errors));
                Failed();
                return;
            }
            Succeeded(response);
        }
    }
}
