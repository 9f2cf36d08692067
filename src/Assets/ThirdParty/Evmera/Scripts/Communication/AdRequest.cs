using System;
using System.Collections.Generic;
using Evmera.Communication.Models;

namespace Evmera.Communication
{
    /// <summary>
    /// Asks for an ad for each unit and hands back the ads; a failed request hands back none.
    /// </summary>
    class AdRequest : ModelRequest<AdRequestModel, AdResponseModel>
    {
        const string ENDPOINT = "ads";

        static readonly List<AdRequest> pending = new List<AdRequest>();

        readonly Action<AdModel[]> callback;

        AdRequest(UnitData[] units, Action<AdModel[]> callback) : base(ENDPOINT, new AdRequestModel(units))
        {
            this.callback = callback;
        }

        public static void Send(UnitData[] units, Action<AdModel[]> callback)
        {
            var request = new AdRequest(units, callback);
            pending.Add(request);
            request.Execute();
        }

        /// <summary>
        /// Drops every pending request: their ads are not handed back.
        /// </summary>
        public static void Destroy() => pending.Clear();

        protected override void Succeeded(AdResponseModel response) => Finish(response.data.ads ?? new AdModel[0]);

        protected override void Failed() => Finish(new AdModel[0]);

        void Finish(AdModel[] ads)
        {
            if (pending.Remove(this))
            {
                callback(ads);
            }
        }
    }
}
