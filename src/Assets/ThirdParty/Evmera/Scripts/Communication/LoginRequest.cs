using System;
using Evmera.Communication.Models;
using UnityEngine.Networking;

namespace Evmera.Communication
{
    class LoginRequest : ModelRequest<LoginRequestModel, LoginResponseModel>
    {
        const string ENDPOINT = "login";

        readonly Action<LoginResponseModel> succeeded;
        readonly Action failed;

        LoginRequest(Action<LoginResponseModel> succeeded, Action failed)
            : base(ENDPOINT, new LoginRequestModel(EnvironmentSettings.ApplicationKey))
        {
            this.succeeded = succeeded;
            this.failed = failed;
        }

        public static void Send(Action<LoginResponseModel> succeeded, Action failed) =>
            new LoginRequest(succeeded, failed).Execute();

        protected override void Succeeded(LoginResponseModel response) => succeeded(response);

        protected override void Failed() => failed();

        // Without a session, a refused login only fails it.
        protected override void SessionError(UnityWebRequest request) => Failed();
    }
}
