/*
 * Keeps one process-wide instance, created by the static constructor and returned by Instance,
 * that holds a native encode API function list and a loaded library handle. When the instance is
 * finalized, the function list is deleted and the library is freed.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using NV_ENCODE_API_FUNCTION_LIST = _NV_ENCODE_API_FUNCTION_LIST;
using static NativeMethods;

namespace Lantedor.Nvidia
{
    public sealed partial class EncoderBuilder : IDisposable
    {
        private static EncoderBuilder m_instance;
        static EncoderBuilder()
        {
            m_instance = new EncoderBuilder();
        }

        [HandleProcessCorruptedStateExceptions]
        protected void Dispose([MarshalAs(UnmanagedType.U1)] bool p_disposing)
        {
           if (!p_disposing)
            {
                FinalizeImpl();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~EncoderBuilder()
        {
            Dispose(false);
        }

        private unsafe void FinalizeImpl()
        {
            // Each pointer is checked for null and then set to null after it is released, so a
            // second pass over FinalizeImpl skips anything already released.
            NV_ENCODE_API_FUNCTION_LIST* pEncodeAPI = this.m_pEncodeAPI;
            if (pEncodeAPI != null)
            {
                delete(pEncodeAPI, (ulong)((long)sizeof(NV_ENCODE_API_FUNCTION_LIST)));
                this.m_pEncodeAPI = null;
            }
            HINSTANCE__* hinstLib = this.m_hinstLib;
            if (hinstLib != null)
            {
                FreeLibrary(hinstLib);
                this.m_hinstLib = null;
            }
        }

        public static EncoderBuilder Instance()
        {
            // Returns the same object on every call. It was created when the type was first
            // initialized.
            return m_instance;
        }
        private unsafe NV_ENCODE_API_FUNCTION_LIST* m_pEncodeAPI;
        private unsafe HINSTANCE__* m_hinstLib;
    }
}
