using System;
using System.Runtime.InteropServices;

namespace Evmera.Native.IOS
{
    /// <summary>
    /// Bindings to the iOS plugins, linked into the player.
    /// </summary>
    internal class IosWebViewBinding : IIosWebView
    {
        private const string LIBRARY = "__Internal";

        [DllImport(LIBRARY)] private static extern IntPtr CWebViewPlugin_Open(int id, string url, string closeButtonPath, string backButtonPath, string forwardButtonPath);
        [DllImport(LIBRARY)] private static extern void CWebViewPlugin_Close(IntPtr instance);
        [DllImport(LIBRARY)] private static extern void CWebViewPlugin_SetVisibility(IntPtr instance, bool visibility);
        [DllImport(LIBRARY)] private static extern void CWebViewPlugin_LoadURL(IntPtr instance, string url);
        [DllImport(LIBRARY)] private static extern void CWebViewPlugin_Mute(IntPtr instance);
        [DllImport(LIBRARY)] private static extern void CWebViewPlugin_SetScrollEnabled(IntPtr instance, bool isScrollEnabled);
        [DllImport(LIBRARY)] private static extern void CWebViewPlugin_SetZoomEnabled(IntPtr instance, bool isZoomEnabled);
        [DllImport(LIBRARY)] private static extern void CWebViewPlugin_SetPageNavigationEnabled(IntPtr instance, bool isNavigationEnabled);

        IntPtr IIosWebView.CWebViewPlugin_Open(int id, string url, string closeButtonPath, string backButtonPath, string forwardButtonPath) =>
            CWebViewPlugin_Open(id, url, closeButtonPath, backButtonPath, forwardButtonPath);
        void IIosWebView.CWebViewPlugin_Close(IntPtr instance) => CWebViewPlugin_Close(instance);
        void IIosWebView.CWebViewPlugin_SetVisibility(IntPtr instance, bool visibility) => CWebViewPlugin_SetVisibility(instance, visibility);
        void IIosWebView.CWebViewPlugin_LoadURL(IntPtr instance, string url) => CWebViewPlugin_LoadURL(instance, url);
        void IIosWebView.CWebViewPlugin_Mute(IntPtr instance) => CWebViewPlugin_Mute(instance);
        void IIosWebView.CWebViewPlugin_SetScrollEnabled(IntPtr instance, bool isScrollEnabled) => CWebViewPlugin_SetScrollEnabled(instance, isScrollEnabled);
        void IIosWebView.CWebViewPlugin_SetZoomEnabled(IntPtr instance, bool isZoomEnabled) => CWebViewPlugin_SetZoomEnabled(instance, isZoomEnabled);
        void IIosWebView.CWebViewPlugin_SetPageNavigationEnabled(IntPtr instance, bool isNavigationEnabled) => CWebViewPlugin_SetPageNavigationEnabled(instance, isNavigationEnabled);
    }

    internal class IosWebViewTextureBinding : IIosWebViewTexture
    {
        private const string LIBRARY = "__Internal";

        [DllImport(LIBRARY)] private static extern IntPtr CWebViewTexturePlugin_Create(int width, int height, int eventListenerId);
        [DllImport(LIBRARY)] private static extern IntPtr CWebViewTexturePlugin_GetTexturePointer(IntPtr instance);
        [DllImport(LIBRARY)] private static extern void CWebViewTexturePlugin_UpdateTexture(IntPtr instance, float delay);
        [DllImport(LIBRARY)] private static extern void CWebViewTexturePlugin_LoadURL(IntPtr instance, string html);
        [DllImport(LIBRARY)] private static extern void CWebViewTexturePlugin_Destroy(IntPtr instance);

        IntPtr IIosWebViewTexture.CWebViewTexturePlugin_Create(int width, int height, int eventListenerId) =>
            CWebViewTexturePlugin_Create(width, height, eventListenerId);
        IntPtr IIosWebViewTexture.CWebViewTexturePlugin_GetTexturePointer(IntPtr instance) => CWebViewTexturePlugin_GetTexturePointer(instance);
        void IIosWebViewTexture.CWebViewTexturePlugin_UpdateTexture(IntPtr instance, float delay) => CWebViewTexturePlugin_UpdateTexture(instance, delay);
        void IIosWebViewTexture.CWebViewTexturePlugin_LoadURL(IntPtr instance, string html) => CWebViewTexturePlugin_LoadURL(instance, html);
        void IIosWebViewTexture.CWebViewTexturePlugin_Destroy(IntPtr instance) => CWebViewTexturePlugin_Destroy(instance);
    }

    internal class IosNativeUtilsBinding : IIosNativeUtils
    {
        private const string LIBRARY = "__Internal";

        [DllImport(LIBRARY)] private static extern string GetSystemLocale();
        [DllImport(LIBRARY)] private static extern void SetUnityReceiverGameObjectName(string name);

        string IIosNativeUtils.GetSystemLocale() => GetSystemLocale();
        void IIosNativeUtils.SetUnityReceiverGameObjectName(string name) => SetUnityReceiverGameObjectName(name);
    }
}
