/*
 * Converts a decoded frame held in graphics-card memory into ARGB texture data through a native
 * launch call that takes a stored function handle, and disposing releases the module manager.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Lantedor.Nvidia
{
    internal class FramePostProcessor : IDisposable
    {
       private readonly ModuleManager m_moduleManager;

        private unsafe CUfunc_st* m_nv12ToARGB;


        public unsafe void PostProcessFrame(uint ppDecodedFrame, uint nDecodedPitch, uint ppTextureData,
            uint nTexturePitch, int width, int height)
        {

            // Each pitch is the byte stride of one row in its buffer and can exceed the frame
            // width, so source and destination rows are addressed independently.
            Module1.cudaLaunchNV12toARGBDrv(ppDecodedFrame, nDecodedPitch, ppTextureData, nTexturePitch, (uint)width,
                (uint)height,
                m_nv12ToARGB, 0);
        }

        public void aaa()
        {
        }


        #region IDisposable Support
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                }
                finally
                {
                    // The finally block runs even if the try block throws, and the
                    // null-conditional skips a manager that was never set.
                    m_moduleManager?.Dispose();
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
