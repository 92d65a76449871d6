using System;
using SharpDX.Direct3D9;

namespace Lantedor.DirectX
{
    /// <summary>
    /// YUV textures.
    /// Encapsulates the three textures representing a YUV data set.
    /// </summary>
    public class YUVTextures : IDisposable
    {
        /// <summary>
        /// Y texture.
        /// </summary>
        public readonly Texture YTexture;

        /// <summary>
        /// U texture.
        /// </summary>
        public readonly Texture UTexture;


        /// <summary>
        /// V texture.
        /// </summary>
        public readonly Texture VTexture;

        /// <summary>
        /// Initializes a new instance of the <see cref="YUVTextures"/> class.
        /// </summary>
        /// <remarks>
        /// Takes ownership of the supplied texture.
        /// </remarks>
        /// <param name="yTexture">Y plane.</param>
        /// <param name="uTexture">U plane.</param>
        /// <param name="vTexture">V plane.</param>
        public YUVTextures(Texture yTexture, Texture uTexture, Texture vTexture)
        {
            YTexture = yTexture;
            UTexture = uTexture;
            VTexture = vTexture;
        }

        /// <summary>
        /// Disposes of the textures held.
        /// </summary>
        public void Dispose()
        {
            YTexture?.Dispose();
            UTexture?.Dispose();
            VTexture?.Dispose();
        }
    }
}
