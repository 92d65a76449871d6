// Stand-in for the framework's network helpers (the framework assembly is not here): a bit rate in bits per second.
using System.Globalization;

namespace Lantedor.Network
{
    public struct BitRate
    {
        public BitRate(double bitsPerSecond)
        {
            BitsPerSecond = bitsPerSecond;
        }

        public double BitsPerSecond { get; }

        public static BitRate operator +(BitRate first, BitRate second)
        {
            return new BitRate(first.BitsPerSecond + second.BitsPerSecond);
        }

        public override string ToString()
        {
            return BitsPerSecond.ToString(CultureInfo.InvariantCulture) + " bps";
        }
    }
}
