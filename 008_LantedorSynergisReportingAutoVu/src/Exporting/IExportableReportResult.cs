namespace Lantedor.Synergis.Reporting.AutoVu.Exporting
{
    using System;

    /// <summary>
    /// A report result that tells when it is being exported (printed), so that its images are exported too.
    /// </summary>
    public interface IExportableReportResult
    {
        event EventHandler ExportStarted;

        event EventHandler ExportCompleted;

        event EventHandler<ConversionStartedEventargs> ConversionStarted;
    }
}
