using System;

namespace Lantedor.VideoSurveillance.Interfaces.Services
{
    /// <summary>
    /// IHttpVideoStreamerService interface.
    /// </summary>
    public interface IHttpVideoStreamerService : IDisposable
    {
        /// <summary>
        /// Gets the directory where files to serve reside.
        /// </summary>
        string Directory { get; }

        /// <summary>
        /// Gets a a value indicating whether the component is running.
        /// </summary>
        bool IsStarted { get; }

        /// <summary>
        /// Gets the port used to serve requests.
        /// </summary>
        int Port { get; }

        /// <summary>
        /// Displays the internal streamer status in the classic UI
        /// </summary>
        /// <returns>The status as a string</returns>
        string DisplayStatus();

        /// <summary>
        /// Starts the HTTP video streaming.
        /// </summary>
        /// <param name="directory">Directory of files to serve.</param>
        /// <param name="port">Port used to serve HTTP requests.</param>
        void Start(string directory, int port);

        /// <summary>
        /// Stops the HTTP video streaming.
        /// </summary>
        void Stop();
    }
}
