// Stand-in for the health monitoring client (the server it reports to is not here): tells the health monitoring when
// the application's connection to the directory is lost and recovered.
using System;

namespace Lantedor.HealthMonitoring.Providers
{
    public interface IProxyConnectionStatusProvider : IDisposable
    {
        event EventHandler<ProxyStatusEventArgs> ProxyCommunicationFailed;

        event EventHandler ProxyCommunicationRecovered;

        event EventHandler<ProxyStatusEventArgs> ProxyLoggedOff;

        event EventHandler<ProxyStatusEventArgs> ProxyLoggedOn;

        /// <summary>
        /// Called when the health monitoring session starts listening to the provider.
        /// </summary>
        void ProviderConnected();

        void ProviderDisconnected();
    }
}
