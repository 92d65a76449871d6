/*
 * Thrown by the KML import when the KML and KMZ entries of an archive add up to more than the allowed
 * size.
 */
using System;

namespace Lantedor.Platform.Maps.Kml
{
    public sealed class KmzFileSizeExceedLimitException : Exception
    {
        public KmzFileSizeExceedLimitException(string message)
            : base(message)
        {
        }
    }
}
