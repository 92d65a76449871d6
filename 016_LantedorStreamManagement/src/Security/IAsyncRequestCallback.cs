namespace Lantedor.StreamManagement.Security
{
    using System.Threading.Tasks;

    /// <summary>
    /// Async callback interface.
    /// </summary>
    /// <typeparam name="T">The generic type to use.</typeparam>
    public interface IAsyncRequestCallback<T>
    {
        /// <summary>
        /// Propagates the RTSP request to callback as an asynchronous call.
        /// </summary>
        /// <param name="args">RTSP request object.</param>
        /// <returns>The asynchronous task associated to this callback.</returns>
        Task PropagateRequest(T args);
    }
}
