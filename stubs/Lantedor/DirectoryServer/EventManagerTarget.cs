// Stand-in for the directory client (the directory server is not rebuilt here): answers the event manager's members.
// A transaction's actions go to the in-process directory when it ends: a DeleteEntitiesAction removes its entities,
// the LPR actions are carried out (see LprActions).
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Routables.Actions;

namespace Lantedor.DirectoryServer
{
    public sealed class EventManagerTarget
    {
        readonly DirectoryClient m_client;
        readonly Dictionary<int, List<RoutableAction>> m_transactions = new Dictionary<int, List<RoutableAction>>();
        int m_lastTransactionId;

        public EventManagerTarget(DirectoryClient client)
        {
            m_client = client;
        }

        public int BeginEventTransaction()
        {
            lock (m_transactions)
            {
                m_transactions.Add(++m_lastTransactionId, new List<RoutableAction>());
                return m_lastTransactionId;
            }
        }

        public void AddAction(int transactionId, RoutableAction action)
        {
            lock (m_transactions)
            {
                if (!m_transactions.TryGetValue(transactionId, out List<RoutableAction> actions))
                {
                    throw new ArgumentException("No transaction " + transactionId, nameof(transactionId));
                }
                actions.Add(action);
            }
        }

        public void AddAction(int transactionId, RoutableAction action, bool isLocal)
        {
            AddAction(transactionId, action);
        }

        public string GetEventSourceName(Guid source)
        {
            DirectoryEntity entity = m_client.Directory.Find(source);
            return entity == null ? string.Empty : entity.Name;
        }

        public void EndEventTransaction(int transactionId)
        {
            List<RoutableAction> actions;
            lock (m_transactions)
            {
                if (!m_transactions.TryGetValue(transactionId, out actions))
                {
                    throw new ArgumentException("No transaction " + transactionId, nameof(transactionId));
                }
                m_transactions.Remove(transactionId);
            }
            foreach (RoutableAction action in actions)
            {
                var delete = action as DeleteEntitiesAction;
                if (delete != null)
                {
                    foreach (DeleteEntitiesAction.DeleteEntity entity in delete.Entities)
                    {
                        m_client.Proxy.EntityManager.RemoveEntity(entity.EntityId);
                    }
                }
                else
                {
                    LprActions.Apply(m_client.Directory, action);
                }
            }
        }
    }
}
