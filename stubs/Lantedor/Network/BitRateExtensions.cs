// Stand-in for the framework's network helpers (the framework assembly is not here): the sum of bit rates.
using System.Collections.Generic;

namespace Lantedor.Network
{
    public static class BitRateExtensions
    {
        public static BitRate Sum(this IEnumerable<BitRate> bitRates)
        {
            var total = new BitRate(0);
            foreach (BitRate bitRate in bitRates)
            {
                total += bitRate;
            }
            return total;
        }
    }
}
