/*
 * Turns an mfxStatus into a readable "NAME: description" string for messages. The table is filled
 * once by the static constructor and afterwards only read. Get casts the status to int and indexes
 * the dictionary with it. A status with no entry makes the indexer throw KeyNotFoundException
 * instead of returning a default text.
 */
using System.Collections.Generic;

internal class StringTable
{
    #region Public Methods

    /// <summary>
    /// For example, Get(mfxStatus.MFX_ERR_MORE_DATA) casts to that member's number and returns
    /// "MFX_ERR_MORE_DATA: expect more data at input".
    /// </summary>
    public static string Get(mfxStatus index)
    {
        return m_table[(int)index];
    }
    #endregion Public Methods

    #region Private Fields

    /// <summary>
    /// Keyed by int, so any two statuses with the same number share one entry.
    /// </summary>
    static Dictionary<int, string> m_table = new Dictionary<int, string>();
    #endregion Private Fields
    #region Static Constructors

    /// <summary>
    /// The runtime runs this once, before the first access to the type, and other threads wait for
    /// it to finish, so Get never sees a partly filled table.
    /// </summary>
    static StringTable()
    {
        // Uses indexer assignment rather than Add, so a repeated key keeps the later text instead
        // of throwing.
        m_table[(int)mfxStatus.MFX_ERR_NONE] = "MFX_ERR_NONE: no error";
        m_table[(int)mfxStatus.MFX_ERR_UNKNOWN] = "MFX_ERR_UNKNOWN: unknown error.";
        m_table[(int)mfxStatus.MFX_ERR_NULL_PTR] = "MFX_ERR_NULL_PTR: null pointer";
        m_table[(int)mfxStatus.MFX_ERR_UNSUPPORTED] = "MFX_ERR_UNSUPPORTED: undeveloped feature";
        m_table[(int)mfxStatus.MFX_ERR_MEMORY_ALLOC] = "MFX_ERR_MEMORY_ALLOC: failed to allocate memory";
        m_table[(int)mfxStatus.MFX_ERR_NOT_ENOUGH_BUFFER] = "MFX_ERR_NOT_ENOUGH_BUFFER: insufficient buffer at input/output";
        m_table[(int)mfxStatus.MFX_ERR_INVALID_HANDLE] = "MFX_ERR_INVALID_HANDLE: invalid handle";
        m_table[(int)mfxStatus.MFX_ERR_LOCK_MEMORY] = "MFX_ERR_LOCK_MEMORY: failed to lock the memory block";
        m_table[(int)mfxStatus.MFX_ERR_NOT_INITIALIZED] = "MFX_ERR_NOT_INITIALIZED: member function called before initialization";
        m_table[(int)mfxStatus.MFX_ERR_NOT_FOUND] = "MFX_ERR_NOT_FOUND: the specified object is not found";
        m_table[(int)mfxStatus.MFX_ERR_MORE_DATA] = "MFX_ERR_MORE_DATA: expect more data at input";
        m_table[(int)mfxStatus.MFX_ERR_MORE_SURFACE] = "MFX_ERR_MORE_SURFACE: expect more surface at output";
        m_table[(int)mfxStatus.MFX_ERR_ABORTED] = "MFX_ERR_ABORTED: operation aborted";
        m_table[(int)mfxStatus.MFX_ERR_DEVICE_LOST] = "MFX_ERR_DEVICE_LOST: lose the HW acceleration device";
        m_table[(int)mfxStatus.MFX_ERR_INCOMPATIBLE_VIDEO_PARAM] = "MFX_ERR_INCOMPATIBLE_VIDEO_PARAM: incompatible video parameters";
        m_table[(int)mfxStatus.MFX_ERR_INVALID_VIDEO_PARAM] = "MFX_ERR_INVALID_VIDEO_PARAM: invalid video parameters";
        m_table[(int)mfxStatus.MFX_ERR_UNDEFINED_BEHAVIOR] = "MFX_ERR_UNDEFINED_BEHAVIOR: undefined behavior";
        m_table[(int)mfxStatus.MFX_ERR_DEVICE_FAILED] = "MFX_ERR_DEVICE_FAILED: device operation failure";
        m_table[(int)mfxStatus.MFX_ERR_MORE_BITSTREAM] = "MFX_ERR_MORE_BITSTREAM: expect more bitstream buffers at output";
        m_table[(int)mfxStatus.MFX_ERR_INCOMPATIBLE_AUDIO_PARAM] = "MFX_ERR_INCOMPATIBLE_AUDIO_PARAM: incompatible audio parameters";
        m_table[(int)mfxStatus.MFX_ERR_INVALID_AUDIO_PARAM] = "MFX_ERR_INVALID_AUDIO_PARAM: invalid audio parameters";
        // These two codes have entries here but no member in IntelMediaSdkException's status enum.
        m_table[(int)mfxStatus.MFX_ERR_GPU_HANG] = "MFX_ERR_GPU_HANG: device operation failure caused by GPU hang";
        m_table[(int)mfxStatus.MFX_ERR_REALLOC_SURFACE] = "MFX_ERR_REALLOC_SURFACE: bigger output surface required";
        // The status names in these texts are written out by hand rather than taken from the enum,
        // so renaming a member leaves its text unchanged.
        m_table[(int)mfxStatus.MFX_WRN_IN_EXECUTION] = "MFX_WRN_IN_EXECUTION: the previous asynchrous operation is in execution";
        m_table[(int)mfxStatus.MFX_WRN_DEVICE_BUSY] = "MFX_WRN_DEVICE_BUSY: the HW acceleration device is busy";
        m_table[(int)mfxStatus.MFX_WRN_VIDEO_PARAM_CHANGED] = "MFX_WRN_VIDEO_PARAM_CHANGED: the video parameters are changed during decoding";
        m_table[(int)mfxStatus.MFX_WRN_PARTIAL_ACCELERATION] = "MFX_WRN_PARTIAL_ACCELERATION: SW is used";
        m_table[(int)mfxStatus.MFX_WRN_INCOMPATIBLE_VIDEO_PARAM] = "MFX_WRN_INCOMPATIBLE_VIDEO_PARAM: incompatible video parameters";
        m_table[(int)mfxStatus.MFX_WRN_VALUE_NOT_CHANGED] = "MFX_WRN_VALUE_NOT_CHANGED: the value is saturated based on its valid range";
        m_table[(int)mfxStatus.MFX_WRN_OUT_OF_RANGE] = "MFX_WRN_OUT_OF_RANGE: the value is out of valid range";
        // No entry is added for MFX_TASK_DONE; looking it up works only if its number equals one
        // already present.
        m_table[(int)mfxStatus.MFX_TASK_WORKING] = "MFX_TASK_WORKING: there is some more work to do";
        m_table[(int)mfxStatus.MFX_TASK_BUSY] = "MFX_TASK_BUSY: task is waiting for resources";
        m_table[(int)mfxStatus.MFX_WRN_FILTER_SKIPPED] = "MFX_WRN_FILTER_SKIPPED: one of requested filters has been skipped";
        m_table[(int)mfxStatus.MFX_WRN_INCOMPATIBLE_AUDIO_PARAM] = "MFX_WRN_INCOMPATIBLE_AUDIO_PARAM: incompatible audio parameters";
    }
    #endregion Static Constructors
}
