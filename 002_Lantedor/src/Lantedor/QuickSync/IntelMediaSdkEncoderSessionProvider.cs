/*
 * Keeps one shared session holder in a static field, guarded by a static lock. A failure report
 * releases and clears that holder only when it comes from the current holder with an
 * out-of-memory, unknown or in-execution status. Other codes, and reports from an older holder,
 * leave it in place. The recovery delay is a fixed ten minutes.
 */
using System;

namespace Lantedor.QuickSync
{
    /// <summary>
    /// A provider of valid intel media sdk session for encoders.
    /// We need to create the session in the first encoder and reuse it in the others.
    /// But we cannot open a new HW Media Sdk session for each encoder, otherwise the available
    /// resources would be splitted between all running quick sync encoders.
    /// 
    /// We also need to release the session when all encoders (parent & childs) are destroyed.
    /// </summary>
    public class IntelMediaSdkEncoderSessionProvider
    {
        private static object m_lock = new object();
        private static MfxSessionHolder m_currentSession = null;
        private static DateTime m_lastCrash = DateTime.MinValue;

        public static void NotifyEncoderFailure(MfxSessionHolder holder, mfxStatus errorCode)
        {
            lock (m_lock)
            {
                // This is a reference comparison, so a report from a holder that has already been
                // replaced is ignored.
                if (holder == m_currentSession)
                {
                    if (errorCode == mfxStatus.MFX_ERR_MEMORY_ALLOC || errorCode == mfxStatus.MFX_ERR_UNKNOWN || errorCode == mfxStatus.MFX_WRN_IN_EXECUTION)
                    {
                        m_currentSession.Release();
                        m_currentSession = null;
                        m_lastCrash = DateTime.UtcNow;
                    }
                }
            }
        }

        /// <summary>
        /// The shared session, opened on the hardware when there is none; the caller owns one reference. Within the
        /// recovery delay after a failure no new session is opened.
        /// </summary>
        public static unsafe MfxSessionHolder AcquireSession()
        {
            lock (m_lock)
            {
                if (m_currentSession == null)
                {
                    if (DateTime.UtcNow - m_lastCrash < MinimalCrashRecoveryDelay())
                    {
                        throw new IntelMediaSdkException("The QuickSync encoder is recovering from a failure", IntelMediaSdkException.IntelMediaSdkStatusCode.MFX_ERR_DEVICE_FAILED);
                    }
                    var session = (_mfxSession**)Module1.@new((ulong)sizeof(_mfxSession*));
                    var version = new mfxVersion { Major = 1, Minor = 0 };
                    mfxStatus status = Module1.MFXInit(Module1.MFX_IMPL_HARDWARE_ANY, &version, session);
                    if (status < 0)
                    {
                        Module1.delete(session, (ulong)sizeof(_mfxSession*));
                        throw new IntelMediaSdkException(Module1.GetErrorString(status), (IntelMediaSdkException.IntelMediaSdkStatusCode)status);
                    }
                    m_currentSession = new MfxSessionHolder(session);
                }
                m_currentSession.AddRef();
                return m_currentSession;
            }
        }

        public static TimeSpan MinimalCrashRecoveryDelay()
        {
            return TimeSpan.FromMinutes(10);
        }
    }
}
