// Stand-in for the framework's benchmark definitions (the framework assembly is not here): the hardware a benchmark
// ran on; two configurations are equal when the same decoders are there on the same driver and boards.
namespace Lantedor.VideoSurveillance.Common.Definitions
{
    public class HardwareConfiguration
    {
        public HardwareConfiguration()
        {
        }

        public HardwareConfiguration(NvidiaConfiguration nvidia, bool isNvidiaAvailable, bool isQuickSyncAvailable)
        {
            Nvidia = nvidia;
            IsNvidiaAvailable = isNvidiaAvailable;
            IsQuickSyncAvailable = isQuickSyncAvailable;
        }

        public NvidiaConfiguration Nvidia { get; set; }

        public bool IsNvidiaAvailable { get; set; }

        public bool IsQuickSyncAvailable { get; set; }

        public override bool Equals(object obj)
        {
            return obj is HardwareConfiguration other
                && other.IsNvidiaAvailable == IsNvidiaAvailable
                && other.IsQuickSyncAvailable == IsQuickSyncAvailable
                && Equals(other.Nvidia, Nvidia);
        }

        public override int GetHashCode() => (IsNvidiaAvailable ? 1 : 0) + (IsQuickSyncAvailable ? 2 : 0);
    }
}
