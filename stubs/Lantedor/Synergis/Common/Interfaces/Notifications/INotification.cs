// Stand-in for the SDK's notification contract (the framework assembly is not here): a message shown to the user.
using System;
using System.Windows.Forms;

namespace Lantedor.Synergis.Common.Interfaces.Notifications
{
    public interface INotification
    {
        string Header { get; }

        string Body { get; }

        Guid Source { get; }

        DateTime EventTimestamp { get; }

        MessageBoxIcon MessageType { get; }
    }
}
