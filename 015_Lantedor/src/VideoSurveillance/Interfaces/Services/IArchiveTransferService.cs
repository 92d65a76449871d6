using Lantedor.Synergis.Routables.Actions;
using Lantedor.VideoSurveillance.Common.Enumerations;
using Lantedor.Workspace;
using Lantedor.Workspace.Services;
using System;
using System.Collections.Generic;

namespace Lantedor.VideoSurveillance.Interfaces.Services
{
    /// <summary>
    /// Represents the method that will handle backup results received events.
    /// </summary>
    /// <param name="sender">The sender of the event.</param>
    /// <param name="e">The event arguments</param>
    public delegate void BackupResultsEventHandler(object sender, BackupResultsEventArgs e);

    /// <summary>
    /// Represents the method that will handle the transfer removed event event.
    /// </summary>
    /// <param name="sender">The sender of the event.</param>
    /// <param name="e">Event arguments with instance ids.</param>
    public delegate void TransferRemovedEventHandler(object sender, TransferRemovedEventArgs e);

    /// <summary>
    /// Represents the method that will handle a transfer state events.
    /// </summary>
    /// <param name="sender">The sender of the event.</param>
    /// <param name="e">Event arguments with new transfer states and transfer groups states.</param>
    public delegate void TransferStateEventHandler(object sender, TransferStateEventArgs e);

    /// <summary>
    /// The <see cref="IArchiveTransferService"/> class provides UI <see cref="IService"/> features to the <see cref="IArchiveTransferManager"/> object.
    /// </summary>
    public interface IArchiveTransferService : IService, IWorkspaceExtension
    {
        /// <summary>
        /// Occurs when new backup results arrive.
        /// </summary>
        event BackupResultsEventHandler BackupResultsReceived;

        /// <summary>
        /// Occurs when the state of one single transfer changes.
        /// </summary>
        event TransferStateEventHandler TransferDetailsStateChanged;

        /// <summary>
        /// Occurs when transfer groups are removed.
        /// </summary>
        event TransferRemovedEventHandler TransferGroupsRemoved;

        /// <summary>
        /// Occurs when one or more groups state changes.
        /// </summary>
        event TransferStateEventHandler TransferGroupsStateChanged;

        /// <summary>
        /// Cancels the asynchronous call to <see cref="GetBackups(System.Collections.Generic.IList{System.Guid},System.Collections.Generic.IList{System.Guid},Lantedor.VideoSurveillance.Common.Enumerations.RestoreType,System.Guid,string,System.DateTime,System.DateTime)"/>.
        /// </summary>
        void CancelBackupQuery();

        /// <summary>
        /// Queries the available backup for the specified entity, start and end time.
        /// </summary>
        /// <param name="includedEntities">Entities to include in the query. Can be <see langword="null"/>.</param>
        /// <param name="excludedEntities">Entities to exclude in the query. Can be <see langword="null"/>.</param>
        /// <param name="restoreType">Type of restore requested.</param>
        /// <param name="customAgentId">Agent Id used to filter results if restore type is <see cref="Lantedor.VideoSurveillance.Common.Enumerations"/>.<see cref="RestoreType.TransferSpecificArchiver">TransferSpecificArchiver</see>
        /// otherwise it must be <see cref="System.Guid.Empty"/>.</param>
        /// <param name="customPath">Directory path used to filter results if restore type is <see cref="Lantedor.VideoSurveillance.Common.Enumerations"/>.<see cref="RestoreType.Manual">Manual</see>,
        /// otherwise, it must be null.</param>
        /// <param name="startTime">Start time.</param>
        /// <param name="endTime">End time. Can not be <see cref="DateTime.MaxValue"/>.</param>
        void GetBackups(IList<Guid> includedEntities, IList<Guid> excludedEntities, RestoreType restoreType,
            Guid customAgentId, string customPath, DateTime startTime, DateTime endTime);

        /// <summary>
        /// Shows the dialog to transfer only a single entity.
        /// </summary>
        void ShowManualTransferDlg();

        /// <summary>
        /// Shows the dialog to restore backups.
        /// </summary>
        void ShowRestoreArchivesDlg();

        /// <summary>
        /// Shows the transfer monitoring dialog on a specific transfer group.
        /// </summary>
        /// <param name="transferGroupId">Transfer group to monitor.</param>
        void ShowTransferGroupDetailsDlg(Guid transferGroupId);

        /// <summary>
        /// Requests asynchronous notifications about changes to the detailed transfer entries.
        /// </summary>
        /// <param name="transferGroupId">Transfer group to monitor.</param>
        void StartMonitoringTransferDetails(Guid transferGroupId);

        /// <summary>
        /// Requests asynchronous notifications about changes to the transfer groups.
        /// </summary>
        void StartMonitoringTransferGroups();

        /// <summary>
        /// Starts restoring a list of archives.
        /// </summary>
        /// <param name="restores">List of restore requests. We can invoke the same archive.</param>
        /// <param name="protectionPeriod">Time length of protection following session start time.</param>
        void StartRestore(IList<ArchiveInfo> restores, TimeSpan protectionPeriod);

        /// <summary>
        /// Starts a single transferGroup manually.
        /// </summary>
        /// <param name="transferGroupId">Transfer group to start manually. If is equal to <see cref="Guid.Empty"/> the custom transfer group will be used (allowing to manual transfer).</param>
        /// <param name="action">Action to initiate the transfer. Must be a <see cref="StartCameraTransfer"/> or <see cref="StartMultipleCamerasTransfer"/>.</param>
        void StartManualTransfer(Guid transferGroupId, Synergis.Routables.Actions.RoutableAction action);

        /// <summary>
        /// Starts a transfer group.
        /// </summary>
        /// <param name="transferGroupIds">Transfer group ids to start.</param>
        void StartTransfer(IEnumerable<Guid> transferGroupIds);

        /// <summary>
        /// Starts a transfer group.
        /// </summary>
        /// <param name="transferGroupId">Transfer group id to start.</param>
        void StartTransfer(Guid transferGroupId);

        /// <summary>
        /// Stops an ongoing restore.
        /// </summary>
        /// <param name="restoreId">Restore to stop.</param>
        /// <param name="agentIds">Source agent of each restore.</param>
        void StopRestore(Guid restoreId, IEnumerable<Guid> agentIds);

        /// <summary>
        /// Stops an ongoing transfer.
        /// </summary>
        /// <param name="transferGroupId">Transfer group to stop.</param>
        void StopTransfer(Guid transferGroupId);

        /// <summary>
        /// Stops ongoing transfers.
        /// </summary>
        /// <param name="transferGroupIds">Transfer groups to stop.</param>
        void StopTransfer(IEnumerable<Guid> transferGroupIds);

        /// <summary>
        /// Stops sending asynchronous notifications about changes to the detailed transfer entries.
        /// </summary>
        void StopMonitoringTransferDetails();

        /// <summary>
        /// Stops sending asynchronous notifications about changes to the transfer groups.
        /// </summary>
        void StopMonitoringTransferGroups();
    }
}
