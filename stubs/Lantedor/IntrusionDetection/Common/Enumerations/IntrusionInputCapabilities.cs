// Stand-in for the framework's intrusion detection enumerations (the framework assembly is not here): what an intrusion input supports.
using System;

namespace Lantedor.IntrusionDetection.Common.Enumerations
{
    [Flags]
    public enum IntrusionInputCapabilities : uint
    {
        None = 0,
    }
}
