using Evmera.Native;
using UnityEngine;

namespace Evmera.Communication.Models
{
  /// <summary>
  /// Serializable request model opening a session for the application
  /// </summary>
  internal class LoginRequestModel : RequestModel
  {
    public string applicationKey { get; set; }
    public string sdkVersion { get; set; }
    public string apiVersion { get; set; }
    public HardwareModel hardware { get; set; }

    /// <param name="key">Application key of the current environment</param>
    public LoginRequestModel(string key)
    {
      var vrSettings = NativeClassSingleton<IPlatformVRSettings>.Instance;

      applicationKey = key;
      sdkVersion = EnvironmentSettings.VERSION;
      apiVersion = EnvironmentSettings.API_VERSION;
      hardware = new HardwareModel
      {
        os = SystemInfo.operatingSystem,
        platform = Application.platform.ToString(),
        deviceModel = SystemInfo.deviceModel,
        deviceType = SystemInfo.deviceType.ToString(),
        gpuName = SystemInfo.graphicsDeviceName,
        gpuID = SystemInfo.graphicsDeviceID,
        cpu = SystemInfo.processorType,
        hmd = vrSettings.IsEnabled() ? vrSettings.GetModel() : string.Empty,
        supportsComputeShaders = SystemInfo.supportsComputeShaders,
        locale = Utils.NativeUtils.GetSystemLocale()
      };
    }
  }
}
