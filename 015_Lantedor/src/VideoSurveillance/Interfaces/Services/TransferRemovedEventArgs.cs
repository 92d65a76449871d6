namespace Lantedor.VideoSurveillance.Interfaces.Services
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Provides transfer removed event arguments
    /// </summary>
    public sealed class TransferRemovedEventArgs
    {
        /// <summary>
        /// Gets the transfer group ids of the removed transfers.
        /// </summary>
        /// <value>The transfer group id.</value>
        public IList<Guid> TransferGroupIds { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="TransferRemovedEventArgs"/> class.
        /// </summary>
        /// <param name="transferGroupIds">The Guid of transfer groups that were removed.</param>
        public TransferRemovedEventArgs(IEnumerable<Guid> transferGroupIds)
        {
            // The ids are copied into a new list; null throws.
            this.TransferGroupIds = new List<Guid>(transferGroupIds);
        }
    }
}
