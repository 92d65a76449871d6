/*
 * Chooses the token renewal strategy factory for a camera stream and wraps it in a
 * SecurityInformationSource with the media router and client certificates. A builder without a
 * proxy yields sources and strategies that supply no tokens. The static Build passes no service
 * domain, so it never picks service tokens or sets a client certificate.
 */
using Lantedor.ServiceModel;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using System;

namespace Lantedor.StreamManagement.Security
{
  public class SecurityInformationSourceBuilder
  {
    private readonly IDatastoreProxy m_proxy;
    private readonly IServiceDomain m_currentServiceDomain;

    public SecurityInformationSourceBuilder(
        IDatastoreProxy proxy,
        IServiceDomain currentDomain = null)
    {
      m_proxy = proxy;
      m_currentServiceDomain = currentDomain;
    }

    public static SecurityInformationSource Build(
        string friendlyName,
        IDatastoreProxy proxy,
        Guid cameraGuid,
        bool isForPtzAgent = false)
    {
      return new SecurityInformationSourceBuilder(proxy).Build(friendlyName, cameraGuid, isForPtzAgent);
    }

    public SecurityInformationSource Build(
        string friendlyName,
        Guid cameraGuid,
        bool isForPtzAgent = false)
    {
      if (m_proxy == null)
        return new SecurityInformationSource(friendlyName, new NoStrategy());
      // Without the router certificate no source is built, and the exception reports a log off.
      if (m_proxy.NetworkManager.MediaRouterServerCertificate == null)
        throw new SecurityValidationDuringLogOffException("Security information cannot be retrieved during log off.");
      ITokenRenewalStrategyFactory strategyFactory;
      // The PTZ agent case wins; service tokens need the configuration flag, a service login and a
      // known domain, otherwise directory tokens are used.
      if (isForPtzAgent)
      {
        strategyFactory = new DirectoryPtzStreamAccessTokenRenewalStrategy(m_proxy, cameraGuid);
      }
      else if (SecurityInformationSourceConfiguration.Default.UseServiceMediaAccessTokens && m_proxy.Login.IsService && m_currentServiceDomain != null)
      {
        strategyFactory = new ServiceMediaAccessTokenRenewalStrategy(m_proxy, m_currentServiceDomain.ServerGuid);
      }
      else
      {
        strategyFactory = new DirectoryMediaAccessTokenRenewalStrategy(m_proxy, cameraGuid);
      }
      // Without RTSPS the router certificate stays empty, so ApplySecurityHeadersAsync adds no
      // token header.
      var source = new SecurityInformationSource(friendlyName, strategyFactory, m_proxy.NetworkManager.SupportsRtsps ? Convert.ToBase64String(m_proxy.NetworkManager.MediaRouterServerCertificate.RawData) : string.Empty);
      if (m_currentServiceDomain?.ServerCertificate != null)
        source.ClientCertificateBase64 = Convert.ToBase64String(m_currentServiceDomain?.ServerCertificate.RawData);
      return source;
    }

    public ITokenRenewalStrategyFactory BuildMediaAnnounceStrategy(Guid entity)
    {
      if (m_proxy == null)
        return new NoStrategy();
      return new DirectoryAnnounceTokenRenewalStrategy(m_proxy, entity);
    }
  }
}
