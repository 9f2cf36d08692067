using System;
using Evmera.AdUnit.Behavior;
using Evmera.Communication.Models;
using Evmera.Extensions;

namespace Evmera.AdUnit
{
    /// <summary>
    /// The ad shown on one unit: its stages, the data its checks collect and its expiry.
    /// </summary>
    internal class AdSession : IDestroyable
    {
        #region Events
        public static event Action<AdSession> ActivatedEvent;
        public static event Action<AdSession> FailedActivationEvent;
        public static event Action<AdSession> DeactivatedEvent;
        #endregion

        #region Fields
        private readonly Action<AdSession> requestAd;
        private AdBehavior nextBehaviour;
        private AdExpirationTimer expirationTimer;
        #endregion

        #region Properties
        public Unit Owner { get; private set; }
        public AdSessionData Data { get; private set; }
        public AdBehavior Behaviour { get; private set; }
        public IAdSessionDataHandler DataHandler { get; private set; }
        public bool IsRequested { get; set; }
        #endregion

        #region Constructors
        /// <param name="requestAd">Asks for a fresh ad for this session</param>
        public AdSession(Unit owner, Action<AdSession> requestAd)
        {
            Owner = owner;
            DataHandler = new AdSessionDataHandler();
            this.requestAd = requestAd;

            Owner.VisibilityChangedEvent += OnVisibilityChanged;
        }
        #endregion

        #region Methods
        public void Activate(AdModel model)
        {
            if (model.IsEmpty())
            {
                FailedActivationEvent.SafeInvoke(this);
                return;
            }

            var adData = model.ToAdData();
            Behaviour = CreateBehaviour(0, adData);
            Behaviour.ReadyEvent += OnReady;
            Behaviour.FailedEvent += OnFailed;
            Behaviour.Prepare();
        }

        public void Destroy()
        {
            Owner.VisibilityChangedEvent -= OnVisibilityChanged;
            Deactivate();
        }

        private void Deactivate()
        {
            if (expirationTimer != null)
            {
                expirationTimer.Stop();
            }
            if (nextBehaviour != null)
            {
                nextBehaviour.Destroy();
            }
            if (Behaviour != null)
            {
                Behaviour.Destroy();
            }
            expirationTimer = null;
            nextBehaviour = null;
            Behaviour = null;
            Owner.IsRendered = false;
        }

        private void OnReady()
        {
            Behaviour.ReadyEvent -= OnReady;
            Behaviour.Apply();

            var adData = Behaviour.AdData;
            if (adData.Stages.Length > 1)
            {
                nextBehaviour = CreateBehaviour(1, adData);
                nextBehaviour.Apply();
                Behaviour.DoneEvent += nextBehaviour.Prepare;
            }

            Data = new AdSessionData();
            Owner.IsRendered = true;

            var settings = Session.Settings;
            expirationTimer = new AdExpirationTimer(
                Converter.MillisecondsToSeconds(settings.adSessionInterval),
                Converter.MillisecondsToSeconds(settings.adSessionDuration));
            expirationTimer.ExpiredEvent += OnExpired;
            expirationTimer.Start();

            ActivatedEvent.SafeInvoke(this);
        }

        private void OnFailed()
        {
            Behaviour.Destroy();
            Behaviour = null;
            FailedActivationEvent.SafeInvoke(this);
        }

        private void OnExpired()
        {
            Deactivate();
            Data = null;
            IsRequested = false;
            DeactivatedEvent.SafeInvoke(this);

            requestAd(this);
        }

        private void OnVisibilityChanged(bool isVisible)
        {
            if (Data != null)
            {
                DataHandler.VisibilityChanged(isVisible, this);
            }
            if (isVisible && !IsRequested)
            {
                requestAd(this);
            }
        }

        private static AdBehavior CreateBehaviour(int index, Unit unit, AdData adData)
        {
            switch (adData.Stages[index].Type)
            {
                case AdData.AdType.Image:
                    return new ImageAdBehavior(unit, adData);
                case AdData.AdType.Html:
                    return new HtmlAdBehavior(unit, adData);
                case AdData.AdType.Video:
                    return new VideoWebViewAdBehaviour(index, unit, adData);
                case AdData.AdType.WebPage:
                    return new WebPageWebViewBehaviour(index, unit, adData);
                default:
                    return new ApplicationWebViewAdBehaviour(index, unit, adData);
            }
        }

        private AdBehavior CreateBehaviour(int index, AdData adData) => CreateBehaviour(index, Owner, adData);
        #endregion
    }
}
