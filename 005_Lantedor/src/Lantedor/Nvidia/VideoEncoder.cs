/*
 * Holds an encoder session handle and the function table that its native calls go through.
 * Dispose(true) routes to VideoEncoder_Dispose.
 */
using System;
using System.Runtime.InteropServices;
using NV_ENCODE_API_FUNCTION_LIST = _NV_ENCODE_API_FUNCTION_LIST;

namespace Lantedor.Nvidia
{
    public partial class VideoEncoder : IDisposable
    {
        private readonly unsafe NV_ENCODE_API_FUNCTION_LIST* m_pEncodeAPI;
        private readonly unsafe void* m_nvEncoder;
        private int m_EncodeIdx;

        public unsafe VideoEncoder(void* nvEncoder, NV_ENCODE_API_FUNCTION_LIST* encodeAPI)
        {
            m_pEncodeAPI = encodeAPI;
            m_nvEncoder = nvEncoder;
            m_EncodeIdx = 0;
        }

        /// <summary>
        /// Only the disposing path releases anything, and Dispose(false) does nothing.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool p_disposing)
        {
            if (p_disposing)
            {
                VideoEncoder_Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
