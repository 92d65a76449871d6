using System.Linq;
using System.Collections.Concurrent;
using Lantedor.Network;

namespace Lantedor.StreamManagement
{
    /// <summary>
    /// Structure that represente the metrics of a redirector instance
    /// </summary>
    public class RedirectorStatistics
    {
        /// <summary>
        /// Gets or sets the reception bit rate
        /// </summary>
        public BitRate ReceptionBitRate { get; set; }

        /// <summary>
        /// Gets or sets the total packet lost
        /// </summary>
        public long TotalPacketLost { get; set; }

        /// <summary>
        /// Gets or sets the total packet received
        /// </summary>
        public long TotalPacketReceived { get; set; }
    }

    /// <summary>
    /// Extension list of <see cref="RedirectorStatistics"/> Structure
    /// </summary>
    public static class RedirectorStatisticsCollectionExtension
    {
        /// <summary>
        /// Sums the ReceptionBitRate attribute for each redirector statistics entries
        /// </summary>
        /// <param name="instance">Concurrent dictionnary</param>
        /// <returns>The sum of ReceptionBitRate attributes in <see cref="BitRate"/> type</returns>
        public static BitRate GetReceptionBitRateSum(this ConcurrentDictionary<object, RedirectorStatistics> instance)
        {
            return instance.Values.Select(o => o.ReceptionBitRate).Sum();
        }

        /// <summary>
        /// Sums the TotalPacketLost attributes for each redirector statistics entries
        /// </summary>
        /// <param name="instance">Concurrent dictionnary</param>
        public static long GetPacketLostSum(this ConcurrentDictionary<object, RedirectorStatistics> instance)
        {
            return instance.Values.Select(o => o.TotalPacketLost).Sum();
        }

        /// <summary>
        /// Sums the TotalPacketReceived attributes for each redirector statistics entries
        /// </summary>
        /// <param name="instance">Concurrent dictionnary</param>
        public static long GetPacketReceivedSum(this ConcurrentDictionary<object, RedirectorStatistics> instance)
        {
            return instance.Values.Select(o => o.TotalPacketReceived).Sum();
        }
    }
}
