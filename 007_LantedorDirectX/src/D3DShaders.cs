using Lantedor.Memory;

namespace Lantedor.DirectX
{
    /// <summary>
    /// Class containing loaded shaders.
    /// </summary>
    public static class D3DShaders
    {
        /// <summary>
        /// Gets Neox base shade rdata.
        /// </summary>
        public static byte[] NeoxBaseShader => ResourcesShaders.neoxBaseShader;
    }
}
