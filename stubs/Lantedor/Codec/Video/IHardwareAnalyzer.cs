// Stand-in for the framework's hardware analysis (the framework assembly is not here): what the machine has for
// hardware decoding.
using System.Collections.Generic;

namespace Lantedor.Codec.Video
{
    public interface IHardwareAnalyzer
    {
        IEnumerable<NvidiaDeviceInfo> NvidiaDevices { get; }

        IReadOnlyDictionary<GlobalCapability, Capability> Capabilities { get; }
    }
}
