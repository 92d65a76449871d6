/*
 * Finds free gaps in a set of used ports and checks whether port ranges overlap.
 * FindAvailablePortRanges sorts the used ports, keeps those inside [min, max], and lazily yields
 * each gap between them as an inclusive PortRange. FindFirstAvailablePortRange takes the first gap
 * that is large enough and trims it to the requested size. FindFirstAvailablePort is the size-one
 * case of that. The allocator holds no state and works only from its arguments.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Lantedor.Archiver.Common
{
    /// <summary>
    /// Helper class for IP ports
    /// </summary>
    public static class PortAllocator
    {
        /// <summary>
        /// Finds the first available port range
        /// </summary>
        /// <param name="usedPorts">The ports already in use.</param>
        /// <param name="size">The desired size.</param>
        /// <param name="min">The minimum port number.</param>
        /// <param name="max">The maximum port number.</param>
        /// <returns>
        /// The first port range that is large enough.
        /// </returns>
        /// <exception cref="System.ArgumentException">size</exception>
        public static PortRange? FindFirstAvailablePortRange(IEnumerable<int> usedPorts, int size, int min = 0, int max = 65535)
        {
            // Size must be positive and no larger than the number of ports from min to max;
            // otherwise ArgumentException is thrown before any searching starts.
            if (size <= 0 || size > (max - min + 1))
            {
                throw new ArgumentException("size");
            }

            // ToArray runs the whole gap enumeration, but only its first element is used.
            var ranges = FindAvailablePortRanges(usedPorts, min, max).Where(r => r.Size >= size).ToArray();
            if (ranges.Any())
            {
                var first = ranges.First();
                // The result starts where the gap starts and is cut to exactly size ports; a gap
                // [10, 20] with size 3 gives [10, 12].
                return new PortRange(first.Start, first.Start + size - 1);
            }
            // Null means that no gap within [min, max] holds size ports.
            return null;
        }

        /// <summary>
        /// Finds the first available port.
        /// </summary>
        /// <param name="usedPorts">The ports already in use.</param>
        /// <param name="min">The minimum port number.</param>
        /// <param name="max">The maximum port number.</param>
        /// <returns>The first port in the specified range that isn't in use.</returns>
        public static int? FindFirstAvailablePort(IEnumerable<int> usedPorts, int min = 0, int max = 65535)
        {
            // Size 1 means the start of the first gap is returned, or null when every port in
            // range is used; the same argument check applies.
            var range = FindFirstAvailablePortRange(usedPorts, 1, min, max);
            return range == null ? (int?)null : range.Value.Start;
        }

        /// <summary>
        /// Finds the available port ranges.
        /// </summary>
        /// <param name="usedPorts">The ports already in use.</param>
        /// <param name="min">The minimum port range number.</param>
        /// <param name="max">The maximum port range number.</param>
        /// <returns> A list of available port ranges </returns>
        public static IEnumerable<PortRange> FindAvailablePortRanges(IEnumerable<int> usedPorts, int min = 0, int max = 65535)
        {
            // previous is the lowest port not yet known to be used.
            var previous = min;
            // Sorting lets every gap be found in one pass, and ports below min or above max are
            // dropped. A repeated port is harmless because it only sets previous to the same value
            // again.
            foreach (var port in usedPorts.OrderBy(p => p).SkipWhile(p => p < min).TakeWhile(p => p <= max))
            {
                // Only a port beyond previous leaves a gap; adjacent used ports such as 7 and 8
                // produce none.
                if (port > previous)
                {
                    // Worked example: used ports {5, 9} with min 0 and max 12 yield [0, 4] and [6,
                    // 8] here, and [10, 12] after the loop.
                    yield return new PortRange(previous, port - 1);
                }

                previous = port + 1;
            }
            // Yields the tail after the last used port; nothing is yielded when max itself is
            // used.
            if (previous <= max)
            {
                yield return new PortRange(previous, max);
            }
        }

        /// <summary>
        /// Determines whether port ranges are overlapping.
        /// </summary>
        /// <param name="portRanges">The port ranges.</param>
        /// <returns>
        /// <c>true</c> if there is any overlapping port ranges; otherwise, <c>false</c>.
        /// </returns>
        public static bool ArePortRangesOverlapping(IEnumerable<PortRange> portRanges)
        {
            // Each range becomes a start point and an end point. At equal port numbers starts sort
            // before ends, so a range that begins on the port where another ends counts as
            // overlapping: [1, 5] and [5, 8] give true. A single-port range [5, 5] opens and
            // closes without a false hit.
            var overlapping = from s in portRanges.SelectMany(portRange => new[] { new { Port = portRange.Start, Start = true }, new { Port = portRange.End, Start = false } })
                              orderby s.Port, s.Start ? 0 : 1
                              select s;

            // open records that a start has been seen with no end since.
            bool open = false;
            foreach (var point in overlapping)
            {
                if (point.Start)
                {
                    // A start while another range is still open means the two ranges share a port.
                    if (open) return true;
                    open = true;
                }
                else
                {
                    open = false;
                }
            }

            // Empty input, or ranges that each end before the next one starts, gives false.
            return false;
        }
    }

    /// <summary>
    /// Helper struct for port ranges
    /// </summary>
    public struct PortRange : IEnumerable<int>
    {
        /// <summary>
        /// Gets or sets the start of the port range.
        /// </summary>
        /// <value>The start.</value>
        public int Start { get; set; }

        /// <summary>
        /// Gets or sets the end of the port range.
        /// </summary>
        /// <value>The end.</value>
        public int End { get; set; }

        /// <summary>
        /// Gets the size of the port range.
        /// </summary>
        /// <value>The size.</value>
        public int Size { get { return End - Start + 1; } }

        /// <summary>
        /// Initializes a new instance of the <see cref="PortRange"/> struct.
        /// </summary>
        /// <param name="start">The start of the range.</param>
        /// <param name="end">The end of the range.</param>
        public PortRange(int start, int end)
            : this()
        {
            // C# requires the chain to this() before a struct constructor may set auto-implemented
            // properties. The bounds are not checked, so a Start above End gives a non-positive
            // Size and an empty enumeration.
            Start = start;
            End = end;
        }

        #region IEnumerable<int> Members

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns>
        /// An <see cref="T:System.Collections.IEnumerator"/> object that can be used to iterate through the collection.
        /// </returns>
        public IEnumerator<int> GetEnumerator()
        {
            // Both bounds are inclusive, so [10, 12] yields 10, 11 and 12. A default PortRange is
            // [0, 0] and yields port 0.
            for (int i = Start; i <= End; i++)
            {
                yield return i;
            }
        }

        #endregion

        #region IEnumerable Members

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns>
        /// An <see cref="T:System.Collections.IEnumerator"/> object that can be used to iterate through the collection.
        /// </returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            // Non-generic enumeration reuses the generic iterator.
            return GetEnumerator();
        }

        #endregion
        public override string ToString()
        {
            // The text form is [Start, End], for example [10, 12].
            return string.Format("[{0}, {1}]", Start, End);
        }

        public override int GetHashCode()
        {
            // The hash is taken from that text, so ranges with the same bounds hash alike.
            return ToString().GetHashCode();
        }
    }
}
