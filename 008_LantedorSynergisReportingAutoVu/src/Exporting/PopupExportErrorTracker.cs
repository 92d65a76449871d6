namespace Lantedor.Synergis.Reporting.AutoVu.Exporting
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using Lantedor.Epsilon.Common.Interfaces.Workspace;
    using Lantedor.Sentinel.Resources;
    using Lantedor.Windows.Controls;

    /// <summary>
    /// Gathers the errors of an export and tells the user of them in a message box when the export ends.
    /// </summary>
    public sealed class PopupExportErrorTracker : IExportErrorTracker
    {
        readonly IWorkspace m_workspace;
        readonly List<Exception> m_errors = new List<Exception>();

        public PopupExportErrorTracker(IWorkspace workspace)
        {
            m_workspace = workspace;
        }

        public void Reset()
        {
            lock (m_errors)
            {
                m_errors.Clear();
            }
        }

        public void AddError(Exception error)
        {
            lock (m_errors)
            {
                m_errors.Add(error);
            }
        }

        public void ReportErrors()
        {
            string message;
            lock (m_errors)
            {
                if (m_errors.Count == 0)
                {
                    return;
                }
                message = string.Join(Environment.NewLine, m_errors.Select(e => e.Message).Distinct());
                m_errors.Clear();
            }
            ShowMessage(message);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void ShowMessage(string message)
        {
            EmoMessageBox.Show(message, string.Empty, TLanguage.GetString(19), EmoMessageBoxImage.Information, null);
        }
    }
}
