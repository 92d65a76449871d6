// Stand-in for the SDK's enumeration (the framework assembly is not here): HealthEventType, members as the code names them (none).
namespace Lantedor.Synergis.Common.Enumerations
{
    public enum HealthEventType
    {
    }
}
