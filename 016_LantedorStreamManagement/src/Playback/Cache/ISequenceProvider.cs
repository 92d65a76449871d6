using System;
using System.Collections.Generic;
using System.Threading;

using Lantedor.Concurrency;

namespace Lantedor.StreamManagement.Playback.Cache
{
    /// <summary>
    /// Supplies recorded sequences per playback source through callflows, along with the expiry
    /// policy that limits how long they stay valid.
    /// </summary>
    public interface ISequenceProvider
    {
        /// <summary>
        /// Gets the expiry policy.
        /// </summary>
        /// <value>
        /// The expiry policy.
        /// </value>
        ISequenceExpiryPolicy ExpiryPolicy { get; }

        /// <summary>
        /// Gets the sequence list.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="range">The range.</param>
        /// <param name="ct">The cancellation token.</param>
        IEnumerator<IContinuation> GetSequenceListCallflow(ICacheContext context, IDateTimeRange range, CancellationToken ct);

        /// <summary>
        /// Gets the nearest sequence.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="boundary">The boundary.</param>
        /// <param name="isForward">Whether to search forward.</param>
        /// <param name="ct">The cancellation token.</param>
        IEnumerator<IContinuation> GetNearestSequenceCallflow(ICacheContext context, DateTime boundary, bool isForward, CancellationToken ct);
    }
}
