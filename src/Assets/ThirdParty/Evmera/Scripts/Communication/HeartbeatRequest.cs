using System;
using Evmera.Communication.Models;
using Evmera.Extensions;

namespace Evmera.Communication
{
    class HeartbeatRequest : ModelRequest<SignedRequestModel, DefaultResponseModel>
    {
        const string ENDPOINT = "heartbeat";

        public static event Action SuccessEvent;

        HeartbeatRequest() : base(ENDPOINT, new SignedRequestModel()) { }

        public static void Send() => new HeartbeatRequest().Execute();

        protected override void Succeeded(DefaultResponseModel response) => SuccessEvent.SafeInvoke();
    }
}
