// Stand-in for the framework's intrusion detection enumerations (the framework assembly is not here): what an intrusion unit's extension supports.
using System;

namespace Lantedor.Synergis.Common.Enumerations
{
    [Flags]
    public enum IntrusionUnitCapabilities
    {
        None = 0,
    }
}
