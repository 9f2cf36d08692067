using Evmera.Checks;
using Evmera.Communication;

namespace Evmera.AdUnit
{
    /// <summary>
    /// Hands each check result to its handler and reports the impression once the view is registered.
    /// </summary>
    internal class AdSessionDataHandler : IAdSessionDataHandler
    {
        #region Fields
        private readonly IResultHandler visibilityHandler = new VisibilityResultHandlerBehavior();
        private readonly IResultHandler overlapHandler = new OverlapResultHandlerBehavior();
        #endregion

        #region Methods
        public void AddResult(AdSessionData adSessionData, CheckResult result)
        {
            var handler = result is VisibilityCheckResult ? visibilityHandler : overlapHandler;
            handler.AddResult(adSessionData, result);
        }

        public void CheckState(AdSession session)
        {
            var data = session.Data;
            if (data.ViewStateChange)
            {
                data.Viewed = true;
                if (!data.Impressioned)
                {
                    data.Impressioned = true;
                    ImpressionRequest.Send(session);
                }
            }
            if (data.Viewed && data.BounceBackCount == 0)
            {
                data.LengthOfFirstView = data.CurrentViewTime;
            }
        }

        public void VisibilityChanged(bool isVisible, AdSession session)
        {
            if (!isVisible)
            {
                session.Data.Reset();
            }
        }
        #endregion
    }
}
