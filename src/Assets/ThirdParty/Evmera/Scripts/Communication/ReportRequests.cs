using Evmera.AdUnit;
using Evmera.Communication.Models;

namespace Evmera.Communication
{
    class AdRenderedRequest : ModelRequest<AdRenderedRequestModel, DefaultResponseModel>
    {
        AdRenderedRequest(string adId) : base("rendered", new AdRenderedRequestModel(adId)) { }

        public static void Send(string adId) => new AdRenderedRequest(adId).Execute();
    }

    class ImpressionRequest : ModelRequest<ImpressionRequestModel, DefaultResponseModel>
    {
        ImpressionRequest(AdSession session) : base("impression", new ImpressionRequestModel(session)) { }

        public static void Send(AdSession session) => new ImpressionRequest(session).Execute();
    }

    class VideoImpressionRequest : ModelRequest<StageImpressionRequestModel, DefaultResponseModel>
    {
        VideoImpressionRequest(string adId) : base("impression/video", new StageImpressionRequestModel(adId)) { }

        public static void Send(string adId) => new VideoImpressionRequest(adId).Execute();
    }

    class WebPageImpressionRequest : ModelRequest<StageImpressionRequestModel, DefaultResponseModel>
    {
        WebPageImpressionRequest(string adId) : base("impression/webpage", new StageImpressionRequestModel(adId)) { }

        public static void Send(string adId) => new WebPageImpressionRequest(adId).Execute();
    }

    class SummaryRequest : ModelRequest<SummaryRequestModel, DefaultResponseModel>
    {
        SummaryRequest(SummaryData[] impressions) : base("summary", new SummaryRequestModel(impressions)) { }

        public static void Send(SummaryData[] impressions) => new SummaryRequest(impressions).Execute();
    }
}
