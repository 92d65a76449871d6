namespace Lantedor.StreamManagement
{
    using System.Collections.Generic;

    /// <summary>
    /// Task is to allocate unique server ports for live and playback stream sessions.
    /// The iteration of new port numbers must be designed so that no port number
    /// is reused as soon as the port is given back to the pool, nor when
    /// the pool rolls back to its 0 position from the end of the port range.
    /// </summary>
    /// <remarks>The choice here is made so the range of ports to use is closed (end of range is inclusive). That's why there is a check on the range size that excludesor requires <code>> 1</code> rather than <code>> 0</code>.</remarks>
    public interface IPortDispenser
    {
        /// <summary>
        /// Gets the next port.
        /// </summary>
        /// <param name="exclusions">The list of ports already attributed to sessions, that should never be attributed again.</param>
        /// <returns>An unused port from the range.</returns>
        int GetNextPort(ICollection<int> exclusions);

        /// <summary>
        /// Returns the value of what the next session setup will lead to as a port allocation, if Get Next port were to be called
        /// </summary>
        /// <returns>The port number that is likely to be given if GetNextPort was called.</returns>
        int PeekNextPort();
    }
}
