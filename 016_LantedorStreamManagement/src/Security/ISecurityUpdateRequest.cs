namespace Lantedor.StreamManagement.Security
{
    /// <summary>
    /// A request that a security information source passes on to the sources that share its
    /// propagator: an invalidation or new certificates.
    /// </summary>
    public interface ISecurityUpdateRequest
    {
    }
}
