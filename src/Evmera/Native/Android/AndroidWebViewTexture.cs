using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace Evmera.Native.Android
{
    internal class AndroidWebViewTexture : WebViewTexture
    {
        #region Constants
        private const string JAVA_CLASS_NAME = "com.evmera.webview.WebViewTexture";
        private const string LOAD_URL_METHOD_NAME = "loadUrl";
        private const string DESTROY_METHOD_NAME = "destroy";
        #endregion

        #region Fields
        private readonly AndroidJavaObject androidJavaObject;
        #endregion

        #region Constructors
        public AndroidWebViewTexture(Point size) : base(size)
        {
            Id = NativeEventsListener.Add<IWebViewTextureNativeEventsListener, AndroidWebViewTextureNativeEventsHandler>(this);
            androidJavaObject = new AndroidJavaObject(JAVA_CLASS_NAME, size.x, size.y, Id);
        }
        #endregion

        #region Inherited methods
        public override void Load(string url)
        {
            androidJavaObject.Call(LOAD_URL_METHOD_NAME, url);
            Texture = Texture2D.CreateExternalTexture(Size.x, Size.y, TextureFormat.RGBA32, false, false, TextureIntPtr);
        }

        public override void Render() =>
            NativeClassSingleton<IAndroidWebViewTexture>.Instance.NativeIssuePluginEvent(Id);

        public override void Destroy()
        {
            base.Destroy();
            androidJavaObject.Call(DESTROY_METHOD_NAME);
        }
        #endregion
    }

    /// <summary>
    /// On Android the texture update carries the id of the texture that the plugin drew.
    /// </summary>
    internal class AndroidWebViewTextureNativeEventsHandler : WebViewTextureNativeEventsHandler
    {
        private const int TEXTURE_UPDATE_AVALABLE_EVENT_ID = 1;

        public override void Handle(NativeEventArgs args)
        {
            if (args.EventId == TEXTURE_UPDATE_AVALABLE_EVENT_ID)
            {
                Listener.TextureUpdateAvalable(args.ParseArgs<int>());
                return;
            }
            base.Handle(args);
        }
    }

    /// <summary>
    /// Binding to the Android web view texture plugin.
    /// </summary>
    internal class AndroidWebViewTextureBinding : IAndroidWebViewTexture
    {
        private const string LIBRARY = "EvmeraWebViewTexture";

        [DllImport(LIBRARY)] private static extern void NativeInitPlugin(IntPtr glIssuePluginEvent, IntPtr enqueueBitmapData, IntPtr getAvailableBitmapDataCount, IntPtr dequeueBitmapData, IntPtr setTextureId);
        [DllImport(LIBRARY)] private static extern void NativeIssuePluginEvent(int eventId);

        void IAndroidWebViewTexture.NativeInitPlugin(IntPtr glIssuePluginEvent, IntPtr enqueueBitmapData, IntPtr getAvailableBitmapDataCount, IntPtr dequeueBitmapData, IntPtr setTextureId) =>
            NativeInitPlugin(glIssuePluginEvent, enqueueBitmapData, getAvailableBitmapDataCount, dequeueBitmapData, setTextureId);
        void IAndroidWebViewTexture.NativeIssuePluginEvent(int eventId) => NativeIssuePluginEvent(eventId);
    }
}
