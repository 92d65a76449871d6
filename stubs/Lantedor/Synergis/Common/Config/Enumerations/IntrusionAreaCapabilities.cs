// Stand-in for the framework's intrusion detection enumerations (the framework assembly is not here): what an intrusion area supports.
using System;

namespace Lantedor.Synergis.Common.Config.Enumerations
{
    [Flags]
    public enum IntrusionAreaCapabilities
    {
        None = 0,
        All = ~0,
    }
}
