// Stand-in for the SDK's enumeration (the framework assembly is not here): whether a cardholder or credential is granted
// access.
namespace Lantedor.Synergis.Common.Enumerations
{
    public enum AccessStatus
    {
        Normal,
        Inactive
    }
}
