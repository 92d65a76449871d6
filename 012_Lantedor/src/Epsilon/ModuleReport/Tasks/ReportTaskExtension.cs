/*
 * Wraps a report descriptor as a task. The constructor copies the descriptor's identity and
 * display data. CanExecute and IsValid both delegate to GetCanExecute, and Execute asks the
 * workspace's IReportService to create the report by Id. GetCanExecute checks, in order, the
 * workspace, whether the report type is supported on this platform, the connection state against
 * the report configuration, and privileges once the workspace is initialized.
 */
using System;
using System.Collections.Generic;
using Lantedor.Epsilon.Common.Interfaces.Reporting;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Reporting;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Lantedor.Synergis.Windows.Data.Tasks;

namespace Lantedor.Epsilon.ModuleReport.Tasks
{
    /// <summary>
    /// Task to run a report.
    /// </summary>
    public sealed class ReportTaskExtension : TaskExtension
    {
        #region properties

        /// <summary>
        /// Gets if the task can be executed.
        /// </summary>
        public override bool CanExecute => GetCanExecute(false);

        /// <summary>
        /// Gets if the task is valid to be displayed.
        /// </summary>
        public override bool IsValid => (GetCanExecute(true) && IsVisible);

        /// <summary>
        /// Gets the task types.
        /// </summary>
        public override List<Guid> TaskTypes => new List<Guid>() { Id };

        #endregion

        #region ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportTaskExtension"/> class.
        /// </summary>
        /// <param name="descriptor">The report descriptor.</param>
        public ReportTaskExtension(ReportDescriptor descriptor)
        {
            // Id serves as the report identifier for every lookup below and is the only entry in
            // TaskTypes.
            Id = descriptor.Identifier;
            Category = descriptor.Category;
            Priority = descriptor.Order;
            Name = descriptor.Name;
            Description = descriptor.Description;
            Icon = descriptor.Thumbnail;
            Technology = descriptor.Technology;
        }

        #endregion

        #region methods

        /// <summary>
        /// Method to override to perform the task's action.
        /// </summary>
        /// <param name="name">Name of the task to execute.</param>
        public override bool Execute(string name)
        {
            // An uninitialized workspace has no services to resolve, so execution returns false
            // without attempting anything.
            if (Workspace.IsInitialized == false)
                return false;

            var reportWorkspaceService = Workspace.Services.Get<IReportService>();
            // Returns false when no report service is registered; otherwise the service's own
            // result is passed through.
            return reportWorkspaceService != null && reportWorkspaceService.CreateReport(Id);
        }

        /// <summary>
        /// requiresChangingWorkspace is true only when called from IsValid, and it adds the
        /// ChangeWorkspace privilege check only on the path where offlineReport is set.
        /// </summary>
        private bool GetCanExecute(bool requiresChangingWorkspace)
        {
            if (Workspace == null)
                return false;

            var offlineReport = false;
            var reportType = ReportsProvider.GetReportType(Id);

            // A report with no known type, or whose type is not supported on this platform, is
            // never executable.
            if (reportType == null || !SupportedPlatformAttribute.IsSupported(reportType))
                return false;

            var reportConfiguration = ReportsProvider.GetReportConfiguration(Id);
            // offlineReport stays false for any configuration that is not a
            // DefaultReportConfiguration.
            var defaultReportConfiguration = reportConfiguration as DefaultReportConfiguration;
            if (defaultReportConfiguration != null)
            {
                offlineReport = !defaultReportConfiguration.SupportsOffline;
            }

            // For example, a disconnected workspace with a report whose SupportsOffline is false
            // is rejected here; with SupportsOffline true, the checks continue.
            if (!Workspace.IsConnected && offlineReport)
            {
                return false;
            }

            if (Workspace.IsInitialized)
            {
                var reportService = Workspace.Services.Get<IReportService>();
                if (reportService == null)
                    return false;

                // This path requires both the report privilege and custom security clearance,
                // while the other path checks feature availability instead.
                if (offlineReport)
                    return reportService.HasPrivilege(Id) &&
                           reportService.HasCustomSecurityClearance(Id) &&
                           (!requiresChangingWorkspace || ((IWorkspace)Workspace).Privileges.HasPrivilege(Privilege.ChangeWorkspace));
                return reportService.HasPrivilege(Id) && FeatureAvailabilityManager.Instance.IsAvailable(Id);
            }

            // Before the workspace is initialized, privilege checks are skipped and the task
            // counts as executable.
            return true;
        }

        #endregion
    }
}
