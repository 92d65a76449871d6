// Stand-in for the health monitoring client (the server it reports to is not here): the providers of this process, and
// the events they report, kept in memory and written to the trace listeners.
using System;
using System.Collections.Generic;

namespace Lantedor.HealthMonitoring
{
    public sealed class HealthMonitoringSession
    {
        readonly List<IHealthStatusProvider> m_providers = new List<IHealthStatusProvider>();
        readonly List<string> m_events = new List<string>();

        public static HealthMonitoringSession SingleInstance { get; } = new HealthMonitoringSession();

        public bool IsClosed { get; private set; }

        public IList<IHealthStatusProvider> Providers => m_providers.AsReadOnly();

        public IList<string> Events => m_events.AsReadOnly();

        public void Register(IHealthStatusProvider provider)
        {
            m_providers.Add(provider);
            IsClosed = false;
        }

        public void Report(IHealthStatusProvider provider, string healthEvent)
        {
            string entry = DateTime.UtcNow.ToString("o") + " " + provider.Name + ": " + healthEvent;
            m_events.Add(entry);
            System.Diagnostics.Trace.WriteLine(entry, "HealthMonitoring");
        }

        /// <summary>
        /// A session of its own for an application that does not share the process's session.
        /// </summary>
        public static HealthMonitoringSession Open(Guid applicationGuid)
        {
            var session = new HealthMonitoringSession();
            session.m_events.Add(DateTime.UtcNow.ToString("o") + " session " + applicationGuid + " opened");
            return session;
        }

        /// <summary>
        /// The directory the session reports the application's health to (its system configuration says how).
        /// </summary>
        public Lantedor.Synergis.Common.Interfaces.DatastoreProxy.IDatastoreProxy Proxy { get; private set; }

        public void ApplyPolicy(Lantedor.Synergis.Common.Interfaces.DatastoreProxy.IDatastoreProxy proxy)
        {
            Proxy = proxy;
        }

        /// <summary>
        /// Listens to the connection of the application to the directory and reports its failures and recoveries.
        /// </summary>
        public void Register(Providers.IProxyConnectionStatusProvider provider)
        {
            provider.ProxyCommunicationFailed += OnProxyCommunicationFailed;
            provider.ProxyCommunicationRecovered += OnProxyCommunicationRecovered;
            provider.ProviderConnected();
        }

        public void Unregister(Providers.IProxyConnectionStatusProvider provider)
        {
            provider.ProxyCommunicationFailed -= OnProxyCommunicationFailed;
            provider.ProxyCommunicationRecovered -= OnProxyCommunicationRecovered;
            provider.ProviderDisconnected();
        }

        void OnProxyCommunicationFailed(object sender, Providers.ProxyStatusEventArgs e)
        {
            m_events.Add(DateTime.UtcNow.ToString("o") + " " + e.ApplicationType + " " + e.ApplicationGuid + " on " + e.MachineName + ": connection to the directory lost");
        }

        void OnProxyCommunicationRecovered(object sender, EventArgs e)
        {
            m_events.Add(DateTime.UtcNow.ToString("o") + " connection to the directory recovered");
        }

        public void Close()
        {
            m_providers.Clear();
            IsClosed = true;
        }
    }
}
