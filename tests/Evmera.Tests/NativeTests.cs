using System;
using System.Collections.Generic;
using System.Globalization;
using Evmera.Native;
using Evmera.Native.Android;
using UnityEngine;
using Xunit;

namespace Evmera.Tests
{
    public class NativeTests : HostTest
    {
        [Fact]
        public void NativeEvents_SentToTheSdkObject_ReachTheWebViewOfTheirId_UntilItIsRemoved()
        {
            Application.platform = RuntimePlatform.Android;
            StartSdk("{\"ads\":[]}");
            var webView = new AndroidWebView();
            var received = new List<string>();
            webView.ErrorEvent += () => received.Add("error");
            webView.PageLoadedEvent += () => received.Add("page loaded");
            webView.DoneEvent += () => received.Add("done");

            webView.Open("https://p.invalid/");
            SendNativeEvent(webView.Id, 0);
            SendNativeEvent(webView.Id, 1);
            SendNativeEvent(webView.Id, 3);
            Assert.False(WebView.IsOpen);
            webView.Open("https://p.invalid/");
            SendNativeEvent(webView.Id, 2);
            Assert.False(WebView.IsOpen);
            Assert.Equal(new[] { "error", "page loaded", "done" }, received);
            Assert.Equal(new[] { "web view opened", "web view closed", "web view opened", "web view closed" }, Events);

            NativeEventsListener.Remove(webView.Id);
            SendNativeEvent(webView.Id, 1);
            Assert.Equal(3, received.Count);
        }

        [Fact]
        public void NativeUtils_WindowsLocaleComesFromTheCulture_AndroidGoesThroughItsJavaClasses()
        {
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("en-US");
            try
            {
                Assert.Equal("en_US", new NativeUtilsFactory().Create().GetSystemLocale());
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }

            var calls = new List<string>();
            Application.platform = RuntimePlatform.Android;
            AndroidJavaObject.Host = (className, method, args) =>
            {
                calls.Add($"{className}.{method}({string.Join(",", args)})");
                return method == "getSystemLanguage" ? "pt_BR" : null;
            };
            var android = new NativeUtilsFactory().Create();
            Assert.Equal("pt_BR", android.GetSystemLocale());
            android.SetUnityReceiverObjectName("receiver");
            Assert.Contains("com.evmera.utils.SystemLocale.getSystemLanguage()", calls);
            Assert.Contains("com.evmera.utils.Unity.setUnityReceiverObjectName(receiver)", calls);
        }

        [Fact]
        public void WebViewTextureFactory_MakesEachSupportedPlatformsTexture_AndThrowsForAnother()
        {
            var size = new Point { x = 4, y = 2 };
            Application.platform = RuntimePlatform.Android;
            var texture = Assert.IsType<AndroidWebViewTexture>(new WebViewTextureFactory().Create(size));
            Assert.Equal(4, texture.Size.x);
            texture.Destroy();
            foreach (var platform in new[] { RuntimePlatform.WindowsEditor, RuntimePlatform.OSXEditor, RuntimePlatform.WindowsPlayer, RuntimePlatform.OSXPlayer })
            {
                Application.platform = platform;
                Assert.IsType<StandaloneWebViewTexture>(new WebViewTextureFactory().Create(size));
            }
            Application.platform = RuntimePlatform.LinuxPlayer;
            Assert.Throws<NotImplementedException>(() => new WebViewTextureFactory().Create(size));
        }
    }
}
