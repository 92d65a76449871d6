// Stand-in for the SDK's enumeration (the framework assembly is not here): the kinds of access control units, members as
// the code names them.
namespace Lantedor.Synergis.Common.Config.Enumerations
{
    public enum AccessControlUnitType
    {
        Unknown = 0,
        Synergis = 1,
        HID = 2
    }
}
