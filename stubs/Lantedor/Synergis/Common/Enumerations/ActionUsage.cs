// Stand-in for the framework (the framework assembly is not here): where an action is configured: on an event, at once (hot), from an email; flags.
using System;
namespace Lantedor.Synergis.Common.Enumerations
{
    [Flags]
    public enum ActionUsage
    {
        None = 0,
        OnEvent = 1,
        Hot = 2,
        EmailToActionActionUsage = 4
    }
}
