using System;
using System.Threading;

namespace Lantedor.StreamManagement.Admittance
{
    /// <summary>
    /// Represents a scope that controls the admittance of new sessions.
    /// </summary>
    public class AdmittanceScope : IDisposable
    {
        /// <summary>
        /// Checks the value that indicates if the scope is currently in use.
        /// </summary>
        public bool IsInUse { get; private set; }

        /// <summary>
        /// Creates and returns a new <see cref="AdmittanceScope"/> object.
        /// </summary>
        public AdmittanceScope() { }

        /// <summary>
        /// Marks the scope as in use.
        /// </summary>
        internal void Use()
        {
            Monitor.Enter(this);
            IsInUse = true;
        }

        /// <inheritdoc />
        void IDisposable.Dispose()
        {
            IsInUse = false;
            Monitor.Exit(this);
        }
    }
}
