/*
 * Reports transfer progress through two record kinds that share the TransferState base. Group
 * states add name, schedule, requesting user and type. Item states add camera and error details.
 * TransferStateEventArgs always exposes both lists as non-null. Each constructor fills at most one
 * list and leaves the other empty, so handlers can iterate both without null checks.
 */
namespace Lantedor.VideoSurveillance.Interfaces.Services
{
    using System;
    using System.Collections.Generic;

    using Lantedor.VideoSurveillance.Common.Enumerations;

    public sealed class TransferGroupState : TransferState
    {
        public string Name { get; set; }

        public DateTime NextTransferStart { get; set; }

        public Guid RequestingUser { get; set; }

        public TransferGroupType Type { get; set; }
    }

    public sealed class TransferItemState : TransferState
    {
        public Guid CameraId { get; set; }

        public string CameraName { get; set; }

        public int ErrorCode { get; set; }

        public string ErrorDetails { get; set; }
    }

    public class TransferState
    {
        public Guid ArchiveSourceId { get; set; }

        public double Bitrate { get; set; }

        /// <summary>
        /// Derived from Status alone: true only when Status is 5 or 6. For example, Status 4 or 7
        /// gives false.
        /// </summary>
        public bool IsActive
        {
            get { return this.Status == 5 || this.Status == 6; }
        }

        public DateTime LastTransferEnd { get; set; }

        public DateTime LastTransferStart { get; set; }

        public int LastTransferStatus { get; set; }

        public double Progress { get; set; }

        public Guid RoleId { get; set; }

        public int Status { get; set; }

        public Guid TransferGroupId { get; set; }

        public long TransferredDataSize { get; set; }

        public Guid TransferGuid { get; set; }
    }

    public sealed class TransferStateEventArgs : EventArgs
    {
        public IList<TransferGroupState> TransferGroupStates { get; private set; }

        public IList<TransferItemState> TransferItemStates { get; private set; }

        public TransferStateEventArgs()
        {
            this.TransferGroupStates = new List<TransferGroupState>();
            this.TransferItemStates = new List<TransferItemState>();
        }

        /// <summary>
        /// Copies the groups into a new list, so later changes to the source don't show here. A
        /// null argument makes the List constructor throw.
        /// </summary>
        public TransferStateEventArgs(IEnumerable<TransferGroupState> transferGroupStates)
        {
            this.TransferGroupStates = new List<TransferGroupState>(transferGroupStates);
            this.TransferItemStates = new List<TransferItemState>();
        }

        /// <summary>
        /// Chosen over the group overload by the sequence's element type. The items are copied into
        /// a new list, and the group list starts empty.
        /// </summary>
        public TransferStateEventArgs(IEnumerable<TransferItemState> transferItemStates)
        {
            this.TransferGroupStates = new List<TransferGroupState>();
            this.TransferItemStates = new List<TransferItemState>(transferItemStates);
        }
    }
}
