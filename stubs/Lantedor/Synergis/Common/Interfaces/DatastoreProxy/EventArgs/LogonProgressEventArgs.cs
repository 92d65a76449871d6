// Stand-in for the directory client's event data (the framework assembly is not here): where a log-on request stands
// in the directory's queue.
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs
{
    public class LogonProgressEventArgs : System.EventArgs
    {
        public LogonProgressEventArgs(int yourCurrentPositionInQueue, int currentTotalRequestsCount)
        {
            YourCurrentPositionInQueue = yourCurrentPositionInQueue;
            CurrentTotalRequestsCount = currentTotalRequestsCount;
        }

        /// <summary>
        /// The request's place in the queue, 1 being the one served.
        /// </summary>
        public int YourCurrentPositionInQueue { get; }

        public int CurrentTotalRequestsCount { get; }
    }
}
