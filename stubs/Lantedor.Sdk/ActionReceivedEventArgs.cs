// Stand-in for the directory server's client API (not available here): an action that another client sent to this one (none does in the in-process directory).
using System;

namespace Lantedor.Sdk
{
    public class ActionReceivedEventArgs : EventArgs
    {
    }
}
