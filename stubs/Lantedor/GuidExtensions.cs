// Stand-in for the framework's Guid helpers (the framework assembly is not here).
using System;

namespace Lantedor
{
    public static class GuidExtensions
    {
        /// <summary>
        /// A hash taken from all sixteen bytes (see FairGuidComparer).
        /// </summary>
        public static int GetFairHashCode(this Guid guid)
        {
            return FairGuidComparer.Default.GetHashCode(guid);
        }
    }
}
