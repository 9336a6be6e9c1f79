using UnityEngine;

namespace Assets.Scripts.Util
{
    /// <summary>
    /// Helpers for textures.
    /// </summary>
    public static class TextureExtensions
    {
        /// <summary>
        /// A copy of the texture scaled to width × height.
        /// </summary>
        public static Texture2D ResizeTexture(this Texture2D texture, int width, int height)
        {
            var resized = new Texture2D(width, height, TextureFormat.RGBA32, false);
            for (var y = 0; y < height; y++)
            {
                for (var x = 0; x < width; x++)
                {
                    resized.SetPixel(x, y, texture.GetPixelBilinear((x + 0.5f) / width, (y + 0.5f) / height));
                }
            }
            resized.Apply();
            return resized;
        }
    }
}
