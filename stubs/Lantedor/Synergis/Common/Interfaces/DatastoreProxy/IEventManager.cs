// Stand-in for the directory client (the framework assembly is not here): sends events and actions to the directory
// in transactions.
using Lantedor.Synergis.Routables.Actions;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy
{
    public interface IEventManager
    {
        /// <summary>
        /// Starts a transaction; returns its id.
        /// </summary>
        int BeginEventTransaction();

        /// <summary>
        /// Adds an action to a transaction.
        /// </summary>
        void AddAction(int transactionId, RoutableAction action);

        /// <summary>
        /// Adds an action to a transaction; with <paramref name="isLocal"/> it is carried out by this client only.
        /// </summary>
        void AddAction(int transactionId, RoutableAction action, bool isLocal);

        /// <summary>
        /// The name under which an entity appears as the source of events (empty for an unknown entity).
        /// </summary>
        string GetEventSourceName(System.Guid source);

        /// <summary>
        /// Sends the transaction's actions to the directory.
        /// </summary>
        void EndEventTransaction(int transactionId);
    }
}
