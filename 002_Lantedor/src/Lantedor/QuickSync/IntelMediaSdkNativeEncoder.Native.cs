/*
 * Tears down the native encoder in order: the encoder is closed on its session, then the child
 * session is disjoined and closed, then the parameter block is freed and the parent session
 * released. Each pointer is nulled after use, and a flag makes later calls return at once.
 */
namespace Lantedor.QuickSync
{
    public partial class IntelMediaSdkNativeEncoder
    {
        /// <summary>
        /// Closes the encoder and its child session, frees the parameters and gives back the shared parent session,
        /// once.
        /// </summary>
        private unsafe void DisposeNativeResources()
        {
            if (m_isDisposed)
            {
                return;
            }
            m_isDisposed = true;
            if (m_mfxEncoder != null)
            {
                Module1.MFXVideoENCODE_Close(m_mfxEncoder->m_session);
                Module1.delete(m_mfxEncoder, (ulong)sizeof(MFXVideoENCODE));
                m_mfxEncoder = null;
            }
            if (m_pmfxChildSession != null)
            {
                // The child is disjoined from the parent before it is closed.
                Module1.MFXDisjoinSession(*m_pmfxChildSession);
                Module1.MFXClose(*m_pmfxChildSession);
                Module1.delete(m_pmfxChildSession, (ulong)sizeof(_mfxSession*));
                m_pmfxChildSession = null;
            }
            if (m_mfxEncParams != null)
            {
                Module1.delete(m_mfxEncParams, (ulong)sizeof(mfxVideoParam));
                m_mfxEncParams = null;
            }
            if (m_parentSession != null)
            {
                // The parent is not closed here; only Release is called on it.
                m_parentSession.Release();
                m_parentSession = null;
            }
        }
    }
}
