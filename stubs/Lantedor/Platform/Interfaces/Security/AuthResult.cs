// Stand-in for the platform's authentication contract (the framework assembly is not here): the outcome of an
// authentication step.
namespace Lantedor.Platform.Interfaces.Security
{
    public enum AuthResult
    {
        Failed,
        Success
    }
}
