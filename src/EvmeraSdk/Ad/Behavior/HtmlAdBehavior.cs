using Evmera.Communication;
using Evmera.Native;
using UnityEngine;

namespace Evmera.AdUnit.Behavior
{
    /// <summary>
    /// Draws an HTML page, rendered by the platform's web view into a texture, on the unit.
    /// </summary>
    internal class HtmlAdBehavior : AdBehavior
    {
        private const int TEXTURE_WIDTH = 1024;

        private IWebViewTexture webViewTexture;

        public HtmlAdBehavior(Unit unit, AdData adData) : base(unit, adData)
        {
        }

        public override void Prepare()
        {
            Vector3 scale = Unit.transform.lossyScale;
            var size = new Point { x = TEXTURE_WIDTH, y = Mathf.RoundToInt(TEXTURE_WIDTH * scale.y / scale.x) };

            webViewTexture = new WebViewTextureFactory().Create(size);
            webViewTexture.PageLoadedEvent += Ready;
            webViewTexture.TextureUpdateAvalableEvent += OnTextureUpdateAvalable;
            webViewTexture.Load(AdStage.Url);
        }

        public override void Apply()
        {
            Unit.MeshRenderer.material.mainTexture = webViewTexture.Texture;
            Unit.MeshRenderer.enabled = true;

            base.Apply();

            AdRenderedRequest.Send(AdData.Id);

            Unit.InteractionEvent += Done;
        }

        public override void Destroy()
        {
            base.Destroy();

            Unit.InteractionEvent -= Done;
            webViewTexture.PageLoadedEvent -= Ready;
            webViewTexture.TextureUpdateAvalableEvent -= OnTextureUpdateAvalable;
            webViewTexture.Destroy();
        }

        private void OnTextureUpdateAvalable()
        {
            webViewTexture.Update();
            webViewTexture.Render();
        }
    }
}
