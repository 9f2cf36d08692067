using UnityEngine;

namespace Evmera.Checks
{
    /// <summary>
    /// Every check interval, while a camera is available, completes the last round of checks and runs a new one
    /// on the units that show an ad.
    /// </summary>
    internal class ChecksManager : IDestroyable
    {
        #region Fields
        private IUnitsCheck[] strategies;
        private UnityEngine.Camera strategiesCamera;
        private float lastCheckTime;
        private bool isRoundRunning;
        private bool isDestroyed;
        #endregion

        #region Constructors
        public ChecksManager()
        {
            lastCheckTime = Time.unscaledTime;
            Evmera.MBEventsManager.UpdateEvent.Constant += OnUpdate;
        }
        #endregion

        #region Methods
        public void Destroy()
        {
            isDestroyed = true;
            Evmera.MBEventsManager.UpdateEvent.Constant -= OnUpdate;
        }

        private void OnUpdate()
        {
            // Destroyed during this frame's Update, it is still called by it once.
            if (isDestroyed || !Evmera.Camera.IsAvailable || Time.unscaledTime - lastCheckTime < Const.Check.CHECK_INTERVAL) return;
            lastCheckTime = Time.unscaledTime;

            var camera = Evmera.Camera.Get();
            // A destroyed main camera takes its checks camera with it: the checks go on with the one made in its place.
            if (strategies == null || camera != strategiesCamera)
            {
                strategiesCamera = camera;
                isRoundRunning = false;
                strategies = new IUnitsCheck[] { new VisibilityCheckStrategy(camera), new VROverlapCheckStrategy(camera) };
                foreach (var strategy in strategies)
                {
                    strategy.UnitCheckDoneEvent += OnUnitCheckDone;
                }
            }

            if (isRoundRunning)
            {
                foreach (var strategy in strategies)
                {
                    strategy.Complete();
                }
            }

            var units = Evmera.AdSessionsManager.RenderedUnits;
            isRoundRunning = units.Length > 0;
            if (!isRoundRunning) return;

            foreach (var strategy in strategies)
            {
                strategy.Setup(units);
                strategy.Execute();
            }
        }

        private void OnUnitCheckDone(CheckResult result)
        {
            var session = Evmera.AdSessionsManager.GetSession(result.OwnerId);
            if (session == null || session.Data == null) return;

            session.DataHandler.AddResult(session.Data, result);
            session.DataHandler.CheckState(session);
        }
        #endregion
    }
}
