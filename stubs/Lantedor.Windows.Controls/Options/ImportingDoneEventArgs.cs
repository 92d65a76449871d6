// Stand-in for the WPF toolkit's options dialog (not available here): an import of options ended.
using System;

namespace Lantedor.Windows.Controls.Options
{
    public class ImportingDoneEventArgs : EventArgs
    {
        public ImportingDoneEventArgs(bool wasSuccessful, string log)
        {
            WasSuccessful = wasSuccessful;
            Log = log;
        }

        public bool WasSuccessful { get; }

        public string Log { get; }
    }
}
