/*
 * An ApplicationException that also records which status code caused it. The enum names the
 * numeric codes: zero for success, negatives for errors, and positives for warnings and task
 * states. The code is set once by the constructor and read through StatusCode.
 */
using System;

namespace Lantedor.QuickSync
{
    // The description of all these errors can be found online:
    // https://software.intel.com/en-us/mediasdk-man/__mfxstatus
    public class IntelMediaSdkException : ApplicationException
    {
        #region Public Enums

        /// <summary>
        /// A code with no named member still converts to this enum and prints as its number.
        /// </summary>
        public enum IntelMediaSdkStatusCode
        {
            MFX_ERR_NONE = 0,
            MFX_ERR_UNKNOWN = -1,
            MFX_ERR_NULL_PTR = -2,
            MFX_ERR_UNSUPPORTED = -3,
            MFX_ERR_MEMORY_ALLOC = -4,
            MFX_ERR_NOT_ENOUGH_BUFFER = -5,
            MFX_ERR_INVALID_HANDLE = -6,
            MFX_ERR_LOCK_MEMORY = -7,
            MFX_ERR_NOT_INITIALIZED = -8,
            MFX_ERR_NOT_FOUND = -9,
            MFX_ERR_MORE_DATA = -10,
            MFX_ERR_MORE_SURFACE = -11,
            MFX_ERR_ABORTED = -12,
            MFX_ERR_DEVICE_LOST = -13,
            MFX_ERR_INCOMPATIBLE_VIDEO_PARAM = -14,
            MFX_ERR_INVALID_VIDEO_PARAM = -15,
            MFX_ERR_UNDEFINED_BEHAVIOR = -16,
            MFX_ERR_DEVICE_FAILED = -17,
            MFX_ERR_MORE_BITSTREAM = -18,
            MFX_ERR_INCOMPATIBLE_AUDIO_PARAM = -19,
            MFX_ERR_INVALID_AUDIO_PARAM = -20,
            MFX_WRN_IN_EXECUTION = 1,
            MFX_WRN_DEVICE_BUSY = 2,
            MFX_WRN_VIDEO_PARAM_CHANGED = 3,
            MFX_WRN_PARTIAL_ACCELERATION = 4,
            MFX_WRN_INCOMPATIBLE_VIDEO_PARAM = 5,
            MFX_WRN_VALUE_NOT_CHANGED = 6,
            MFX_WRN_OUT_OF_RANGE = 7,
            MFX_WRN_FILTER_SKIPPED = 10,
            MFX_WRN_INCOMPATIBLE_AUDIO_PARAM = 11,
            /// <summary>
            /// Same value as MFX_ERR_NONE, so the two compare equal and formatting 0 may show
            /// either name.
            /// </summary>
            MFX_TASK_DONE = 0,
            /// <summary>
            /// Task states sit among the warnings at 8 and 9, after MFX_WRN_OUT_OF_RANGE at 7.
            /// </summary>
            MFX_TASK_WORKING = 8,
            MFX_TASK_BUSY = 9,
        }

        #endregion Public Enums

        #region Public Constructors

        public IntelMediaSdkException(string message, IntelMediaSdkStatusCode statusCode)
            : base(message)
        {
            m_statusCode = statusCode;
        }

        #endregion Public Constructors

        #region Public Properties

        public IntelMediaSdkStatusCode StatusCode
        {
            get { return m_statusCode; }
        }

        #endregion Public Properties

        #region Private Fields

        /// <summary>
        /// Written only in the constructor.
        /// </summary>
        private IntelMediaSdkStatusCode m_statusCode;

        #endregion Private Fields
    }
}
