namespace Lantedor.Synergis.Reporting.AutoVu
{
    using System;
    using System.Collections.Generic;
    using System.Data;

    using Lantedor.Synergis.Reporting.AutoVu.Exporting;

    /// <summary>
    /// Wrapper specific to the custom reports between LPE and LPds to alert they are currently being exported and disable
    /// some of the actions.
    /// </summary>
    public abstract class AutoVuExportableReportResult : ProxyReportResult, IExportableReportResult
    {
        #region Events

        /// <inheritdoc/>
        public event EventHandler ExportCompleted;

        /// <inheritdoc/>
        public event EventHandler ExportStarted;

        /// <inheritdoc/>
        event EventHandler<ConversionStartedEventargs> IExportableReportResult.ConversionStarted
        {
            add
            {
                this.ConversionStarted += value;
            }

            remove
            {
                this.ConversionStarted -= value;
            }
        }

        #endregion

        #region Methods

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.Report.Started -= this.OnReportStarted;
                this.Report.Completed -= this.OnReportCompleted;
            }

            // Base dispose is done last, because it sets datatable to null.
            base.Dispose(disposing);
        }

        /// <inheritdoc/>
        protected override void OnConversionCompleted(DataTable datatable, DataTable footer, bool success)
        {
            // Let the LRR detail know when data is ready. Only do the following if we are dealing with partial exports,
            // else we are fire the completed event when processing the preview query.
            base.OnConversionCompleted(datatable, footer, success);
            if (!this.Report.IsExportFullReport)
            {
                this.ExportCompleted?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <inheritdoc/>
        protected override void OnConversionStarted(int totalRows)
        {
            base.OnConversionStarted(totalRows);
            if (!this.Report.IsExportFullReport)
            {
                this.ExportStarted?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Called when [report completed].
        /// </summary>
        protected virtual void OnReportCompleted(object sender, ReportCompletedEventArg reportCompletedEventArg)
        {
            // Only full report exports should trigger this event, because the result.completed of partial exports is overridden
            // to also include the full report completed event.
            if (this.Report.IsExportFullReport)
            {
                this.ExportCompleted?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Called when [report started].
        /// </summary>
        protected virtual void OnReportStarted(object sender, EventArgs eventArgs)
        {
            if (this.Report.IsExportFullReport)
            {
                this.ExportStarted?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <inheritdoc/>
        public override DataTable ConvertForPrinting(DataTable data, ReportPrintSettings settings)
        {
            settings.ConversionBuffer = GetConversionBufferSettings();
            return base.ConvertForPrinting(data, settings);
        }

        /// <inheritdoc/>
        public override DataTable ConvertForPrinting(IList<string> fields, ReportPrintSettings settings)
        {
            settings.ConversionBuffer = GetConversionBufferSettings();
            return base.ConvertForPrinting(fields, settings);
        }

        /// <inheritdoc/>
        protected internal override void Initialize(ReportBase report)
        {
            // Base initialize.
            base.Initialize(report);
            this.Report.Started += this.OnReportStarted;
            this.Report.Completed += this.OnReportCompleted;
        }

        private static int GetConversionBufferSettings()
        {
            return Lantedor.Synergis.Configuration.ApplicationSettings.Reporting.Settings.ConversionBuffer;
        }

        #endregion
    }
}
