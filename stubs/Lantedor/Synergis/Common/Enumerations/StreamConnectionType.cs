// Stand-in for the framework's enumerations (the framework assembly is not here): how a stream reaches its receiver.
namespace Lantedor.Synergis.Common.Enumerations
{
    public enum StreamConnectionType
    {
        Undefined = 0,
    }
}
