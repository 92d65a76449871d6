// Stand-in for the workspace host's service collection (the host framework is not here): the services a workspace
// offers, found by the contract they implement.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lantedor.Workspace.Services
{
    public class ServiceCollection
    {
        readonly List<object> m_services = new List<object>();

        /// <summary>
        /// Adds a service; it is found by any of its types and contracts.
        /// </summary>
        public void Add(object service)
        {
            if (service == null)
            {
                throw new ArgumentNullException(nameof(service));
            }
            lock (m_services)
            {
                m_services.Add(service);
            }
        }

        public bool Remove(object service)
        {
            lock (m_services)
            {
                return m_services.Remove(service);
            }
        }

        /// <summary>
        /// The services that are a <typeparamref name="T"/>, in the order they were added.
        /// </summary>
        public IList<T> GetAll<T>() where T : class
        {
            lock (m_services)
            {
                return m_services.OfType<T>().ToList();
            }
        }

        /// <summary>
        /// The first service added that is a <typeparamref name="T"/>, or null.
        /// </summary>
        public T Get<T>() where T : class
        {
            lock (m_services)
            {
                return m_services.OfType<T>().FirstOrDefault();
            }
        }
    }
}
