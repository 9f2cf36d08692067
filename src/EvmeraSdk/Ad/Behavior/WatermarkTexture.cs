using UnityEngine;

namespace Evmera.AdUnit.Behavior
{
    /// <summary>
    /// The session's watermark text as a texture, in the font and padding of the settings, made once.
    /// </summary>
    internal static class WatermarkTexture
    {
        private static Texture2D texture;

        public static Texture2D Get()
        {
            if (texture == null)
            {
                texture = Create();
            }
            return texture;
        }

        private static Texture2D Create()
        {
            var settings = Session.Settings;
            var text = Session.LocalizationData.adWatermark ?? string.Empty;
            var padding = (int)settings.watermarkTextPadding;

            var font = Font.CreateDynamicFontFromOSFont(settings.watermarkFontName, settings.watermarkFontSize);
            font.RequestCharactersInTexture(text, settings.watermarkFontSize);

            var width = 2 * padding;
            foreach (var character in text)
            {
                CharacterInfo info;
                font.GetCharacterInfo(character, out info, settings.watermarkFontSize);
                width += info.advance;
            }
            return new Texture2D(width, font.lineHeight + 2 * padding);
        }
    }
}
