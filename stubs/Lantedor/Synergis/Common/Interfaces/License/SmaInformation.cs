// Stand-in for the client workspace's licensing service (the host framework is not here): a maintenance agreement as
// the maker's web service gives it.
using System;

namespace Lantedor.Synergis.Common.Interfaces.License
{
    public class SmaInformation
    {
        /// <summary>
        /// The agreement's end, null when the web service does not give it.
        /// </summary>
        public DateTime? EndDate { get; set; }
    }
}
