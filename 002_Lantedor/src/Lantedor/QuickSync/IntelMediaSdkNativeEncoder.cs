/*
 * Encoder shell around native encode state. The properties expose settings kept in fields (input
 * format, output encoding, hardware flag, output buffer size), while the native parameters, the
 * shared parent session holder, a child session and the encoder object sit behind pointers. Both
 * dispose paths call DisposeNativeResources, because everything needing release is native. A
 * debug-only hook sets a static flag that applies to every instance.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

using Lantedor.Diagnostics.Logging;
using Lantedor.Media.Common;

namespace Lantedor.QuickSync
{
    public partial class IntelMediaSdkNativeEncoder : IDisposable
    {
        #region Public Methods

        static IntelMediaSdkNativeEncoder()
        {
            // Runs once before the type is first used; the field stays public and writable, so
            // later assignments replace 60.
            DefaultImageQuality = 60;
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Both branches do the same thing because no managed member is disposed here, so the
            // finalizer path needs no separate handling.
            if (disposing)
            {
                DisposeNativeResources();
            }
            else
            {
                DisposeNativeResources();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion Public Methods

        #region Public Properties

        public Resolution VideoResolution
        {
            get { return m_frameDimension.RenderingResolution; }
        }

        public VideoFrameFormat InputFrameFormat
        {
            get { return m_inputFrameFormat; }
        }

        public EncodingType OutputEncodingType
        {
            get { return m_encodingType; }
        }

        public bool IsHardware
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return m_isHardware; }
        }

        public int RequiredOutputBufferSize
        {
            get
            {
                return m_requiredOutputBufferSize;
            }
        }
        #endregion Public Properties

        #region Public Fields

        public static int DefaultImageQuality;
        #endregion Public Fields

        #region Private Fields
        private Lantedor.Diagnostics.Logging.ILogger m_logger;
        private Lantedor.Media.Common.VideoFrameFormat m_inputFrameFormat;

        unsafe mfxVideoParam* m_mfxEncParams;
        /// <summary>
        /// Shared with other encoders through the session provider; failures reported on it may
        /// make the provider release it.
        /// </summary>
        private MfxSessionHolder m_parentSession;
        unsafe _mfxSession** m_pmfxChildSession;
        unsafe MFXVideoENCODE* m_mfxEncoder;

        private Lantedor.Media.Common.VideoFrameDimension m_frameDimension;
        private Lantedor.Media.Common.EncodingType m_encodingType;
        private int m_targetBitrate;
        private int m_gopSize;
        private bool m_isHardware;
        private bool m_isDisposed;
        private bool m_isCbr;
        private int m_imageQuality;
        private int m_requiredOutputBufferSize;

        /// <summary>
        /// Static, so once set it holds for all encoders in the process; only
        /// IntelMediaSdkTriggerAllocationFailure sets it.
        /// </summary>
        private static bool s_debugMemoryAllocFailure;
        private int m_targetFrameRate;
        #endregion Private Fields

        #region Private Methods

        [DebugMethod]
        static void IntelMediaSdkTriggerAllocationFailure()
        {
            s_debugMemoryAllocFailure = true;
        }
        #endregion Private Methods
    }
}
