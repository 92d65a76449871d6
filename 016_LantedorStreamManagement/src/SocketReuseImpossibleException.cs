using System;

/// <summary>
/// This exception is thrown when someone attempts to use the same SocketAddress to connect to the streaming source.
/// This is possible since if 2 clients try to connect to 2 different agents of the same entity, the first request to come,
/// that'll be the socket address that'll eventually have issues.
/// </summary>
namespace Lantedor.StreamManagement
{
    /// <summary>
    /// Carries no message or inner exception; the type alone tells the caller that the socket
    /// address could not be reused.
    /// </summary>
    public class SocketReuseImpossibleException : Exception
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public SocketReuseImpossibleException()
        {
        }
    }
}
