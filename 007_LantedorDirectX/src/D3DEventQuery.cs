using System;
using SharpDX.Direct3D9;

namespace Lantedor.DirectX
{
    /// <summary>
    /// Represents an event query held in D3D
    /// </summary>
    public class D3DEventQuery : IDisposable
    {
        #region Fields

        private readonly Query m_query;
        private bool m_disposed;

        #endregion

        #region Constructors

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="deviceNativePointer">a pointer to a Direct3DEx device object</param>
        public D3DEventQuery(IntPtr deviceNativePointer)
        {
            m_query = new Query(new DeviceEx(deviceNativePointer), QueryType.Event);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Begins the query.
        /// </summary>
        public void Begin()
        {
            m_query.Issue(Issue.End);
        }

        /// <summary>
        /// Ends the query.
        /// </summary>
        public bool TryEnd()
        {
            return m_query.GetData(out bool _, true);
        }

        #endregion

        #region IDisposable members

        public void Dispose()
        {
            if (!m_disposed)
            {
                m_query.Dispose();
                m_disposed = true;
            }
        }

        #endregion
    }
}
