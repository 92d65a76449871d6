namespace Lantedor.StreamManagement.Security
{
    /// <summary>
    /// Factory class for <see cref="ITokenRenewalStrategy"/>.
    /// </summary>
    public interface ITokenRenewalStrategyFactory
    {
        ITokenRenewalStrategy Create();
    }
}
