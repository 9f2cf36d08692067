using Evmera.Communication;
using Evmera.Communication.Models;

namespace Evmera
{
    internal class Session
    {
        #region Fields
        private Heartbeat heartbeat;
        #endregion

        #region Properties
        public static SettingsData Settings { get; private set; }
        public static string AccessToken { get; private set; }
        public static LocalizationData LocalizationData { get; private set; }

        public Event ActivatedEvent { get; private set; }
        public Event ActivationFailedEvent { get; private set; }
        public bool IsActive { get; private set; }
        #endregion

        #region Constructors
        public Session()
        {
            ActivatedEvent = new Event();
            ActivationFailedEvent = new Event();

            LoginRequest.Send(OnLoggedIn, OnLoginFailed);
        }
        #endregion

        #region Methods
        public void Deactivate()
        {
            if (heartbeat != null)
            {
                heartbeat.Stop();
            }
            IsActive = false;
        }

        public void Destroy()
        {
            ActivatedEvent.Clear();
            ActivationFailedEvent.Clear();
            Deactivate();
        }

        /// <summary>
        /// The scene changed before the session became active: the pending login is dropped with the cached cookies.
        /// </summary>
        public void Clear()
        {
            ActivatedEvent.Clear();
            ActivationFailedEvent.Clear();
            Cookies.Clear();
        }

        private void OnLoggedIn(LoginResponseModel response)
        {
            AccessToken = response.data.accessToken;
            Settings = response.data.settings.fields;
            LocalizationData = response.data.localization;

            heartbeat = new Heartbeat(
                Converter.MillisecondsToSeconds(Settings.sessionInterval),
                Converter.MillisecondsToSeconds(Settings.sessionDuration));
            heartbeat.Start();

            IsActive = true;
            ActivatedEvent.SafeInvoke();
        }

        private void OnLoginFailed() => ActivationFailedEvent.SafeInvoke();
        #endregion
    }
}
