using System;
using Evmera.Extensions;
using UnityEngine;

namespace Evmera
{
    /// <summary>
    /// Calls Tick every interval (in seconds) while started, driven by the SDK object's Update.
    /// </summary>
    internal abstract class ExpirationTimer
    {
        #region Events
        public event Action ExpiredEvent;
        #endregion

        #region Fields
        private readonly float interval;
        private readonly float duration;
        private float startTime;
        private float lastTickTime;
        private bool isStarted;
        #endregion

        #region Constructors
        protected ExpirationTimer(float interval, float duration)
        {
            this.interval = interval;
            this.duration = duration;
        }
        #endregion

        #region Methods
        public virtual void Start()
        {
            SetStartTimeToNow();
            lastTickTime = startTime;
            isStarted = true;
            Evmera.MBEventsManager.UpdateEvent.Constant += OnUpdate;
        }

        public virtual void Stop()
        {
            isStarted = false;
            Evmera.MBEventsManager.UpdateEvent.Constant -= OnUpdate;
        }

        public bool HasExpired() => Time.unscaledTime - startTime >= duration;

        protected void SetStartTimeToNow() => startTime = Time.unscaledTime;

        protected abstract void Tick();

        protected virtual void Expired()
        {
            ExpiredEvent.SafeInvoke();
            Stop();
        }

        private void OnUpdate()
        {
            // A timer stopped during this frame's Update is still called by it once.
            if (!isStarted || Time.unscaledTime - lastTickTime < interval) return;

            lastTickTime = Time.unscaledTime;
            Tick();
        }
        #endregion
    }
}
