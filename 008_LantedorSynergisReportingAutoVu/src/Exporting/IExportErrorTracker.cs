namespace Lantedor.Synergis.Reporting.AutoVu.Exporting
{
    using System;

    /// <summary>
    /// Gathers the errors of an export and tells the user of them when it ends.
    /// </summary>
    public interface IExportErrorTracker
    {
        void Reset();

        void AddError(Exception error);

        void ReportErrors();
    }
}
