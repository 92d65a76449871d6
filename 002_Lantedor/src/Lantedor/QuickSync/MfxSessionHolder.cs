/*
 * Wraps a pointer to a native session pointer in a reference-counted object so several encoders
 * can share one session. Get returns the stored pointer unchanged. NotifyEncoderFailure passes
 * this holder to the provider, which releases it only if it is still current and the status is one
 * of three failure codes.
 */
using Lantedor.Memory;

namespace Lantedor.QuickSync
{
    /// <summary>
    /// Used for variable duration management of the mfxSession handler.
    /// </summary>
    public class MfxSessionHolder : ReferenceCountedBase
    {
        #region Public Constructors

        public unsafe MfxSessionHolder(_mfxSession** session)
        {
            m_session = session;
        }
        #endregion Public Constructors
        
        #region Public Methods
        public unsafe _mfxSession** Get()
        {
            return m_session;
        }

        public void NotifyEncoderFailure(mfxStatus errorCode)
        {
            IntelMediaSdkEncoderSessionProvider.NotifyEncoderFailure(this, errorCode);
        }

        /// <summary>
        /// The last reference closes the session and frees the pointer that holds it.
        /// </summary>
        protected override unsafe void Cleanup(bool disposing)
        {
            if (m_session != null)
            {
                Module1.MFXClose(*m_session);
                Module1.delete(m_session, (ulong)sizeof(_mfxSession*));
                m_session = null;
            }
        }
        #endregion Public Methods

        #region Private Fields
        private unsafe _mfxSession** m_session = null;
        #endregion Private Fields
    }
}
