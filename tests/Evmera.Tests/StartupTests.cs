using UnityEngine;
using Xunit;

namespace Evmera.Tests
{
    public class StartupTests : HostTest
    {
        [Fact]
        public void UnityVersionCheck_FollowsTheSupportedLines_AndTheEntryLogsAnUnsupportedOne()
        {
            Assert.True(Utils.IsUnityVersionSupported("5.6.6f2"));
            Assert.False(Utils.IsUnityVersionSupported("5.6.5f3"));
            Assert.True(Utils.IsUnityVersionSupported("2017.4.10f1"));
            Assert.False(Utils.IsUnityVersionSupported("2017.3.1f1"));
            Assert.True(Utils.IsUnityVersionSupported("2018.2.0b2"));
            Assert.False(Utils.IsUnityVersionSupported("2018.2.0a9"));
            Assert.True(Utils.IsUnityVersionSupported("2018.1.0p1"));
            Assert.False(Utils.IsUnityVersionSupported("2018.1.0b9"));
            Assert.True(Utils.IsUnityVersionSupported("2018.3.0a1"));
            Assert.True(Utils.IsUnityVersionSupported("2019.1.0a1"));
            Assert.False(Utils.IsUnityVersionSupported("5.5.0f3"));
            Assert.False(Utils.IsUnityVersionSupported("unknown"));

            Assert.Contains(StartupLog, l => l.StartsWith("Error:") && l.Contains($"Unity {UNSUPPORTED_UNITY_VERSION} modules"));
        }

        [Fact]
        public void ApplicationKeys_AreSetValidatedAndCleared_PerEnvironmentInAndOutOfTheEditor()
        {
            var sandboxKey = ApplicationKey("game", "http://127.0.0.1:7001");
            var releaseKey = ApplicationKey("game", "http://127.0.0.1:7002");
            Assert.True(EnvironmentSettings.ValidateApplicationKey(sandboxKey));
            Assert.False(EnvironmentSettings.ValidateApplicationKey("not base64"));
            Assert.False(EnvironmentSettings.ValidateApplicationKey(System.Convert.ToBase64String(new byte[] { 65, 66 })));

            EnvironmentSettings.SetApplicationKey(sandboxKey, EnvironmentSettings.Type.SANDBOX);
            EnvironmentSettings.SetApplicationKey(releaseKey, EnvironmentSettings.Type.RELEASE);
            try
            {
                EnvironmentSettings.Environment = EnvironmentSettings.Type.RELEASE;
                Assert.Equal("http://127.0.0.1:7002/{0}", EnvironmentSettings.HostUrl);
                Assert.Equal(releaseKey, EnvironmentSettings.ApplicationKey);

                Application.platform = RuntimePlatform.WindowsEditor;
                Assert.Equal("http://127.0.0.1:7001/{0}", EnvironmentSettings.HostUrl);
                Assert.Equal(sandboxKey, EnvironmentSettings.ApplicationKey);

                EnvironmentSettings.ClearApplicationKey(EnvironmentSettings.Type.SANDBOX);
                Assert.Equal(string.Empty, EnvironmentSettings.ApplicationKey);
                Assert.Equal(releaseKey, EnvironmentSettings.GetApplicationKey(EnvironmentSettings.Type.RELEASE));
            }
            finally
            {
                EnvironmentSettings.Environment = EnvironmentSettings.Type.SANDBOX;
            }
        }
    }
}
