/*
 * Immutable request with new media router and client certificates; the source stores a null client
 * certificate as empty and resets its token state.
 */
namespace Lantedor.StreamManagement.Security
{
  public class UpdateSecurityInformationsRequest : ISecurityUpdateRequest
  {
    public string MediaRouterCertificate { get; }

    public string ClientCertificate { get; }

    public UpdateSecurityInformationsRequest(
      string mediaRouterCertificate,
      string clientCertificate = null)
    {
      MediaRouterCertificate = mediaRouterCertificate;
      ClientCertificate = clientCertificate;
    }
  }
}
