/*
 * Carries an invalidation request; the optional factory replaces the renewal strategy, and null
 * only drops the current token.
 */
namespace Lantedor.StreamManagement.Security
{
  public class InvalidateRequest : ISecurityUpdateRequest
  {
    public ITokenRenewalStrategyFactory StrategyUpdate { get; }

    public InvalidateRequest(ITokenRenewalStrategyFactory strategyUpdate = null)
    {
      StrategyUpdate = strategyUpdate;
    }
  }
}
