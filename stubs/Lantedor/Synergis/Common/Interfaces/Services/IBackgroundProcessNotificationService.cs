// Stand-in for the client's background process notification contract (the host framework is not here; the workspace
// hands the service in): shows a process that runs in the background (an upload...), its progress and its outcome.
using System;
using System.Windows.Media;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Common.Interfaces.Services
{
    public interface IBackgroundProcessNotificationService
    {
        /// <summary>
        /// Shows a new background process; the token returned names it in the calls below.
        /// </summary>
        Guid AddProcess(string name, ImageSource icon);

        /// <summary>
        /// Shows how far the process went, in percent.
        /// </summary>
        void UpdateProgress(Guid token, int progress);

        /// <summary>
        /// Shows that the process ended, with its outcome and a message.
        /// </summary>
        void EndProcess(Guid token, Result result, string message);
    }
}
