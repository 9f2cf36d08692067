using UnityEngine.XR;

namespace Evmera.Native
{
    internal class PlatformVRSettings : IPlatformVRSettings
    {
        #region Methods
        public bool IsEnabled() => XRSettings.enabled;
        public string GetModel() => XRDevice.model;
        #endregion
    }
}
