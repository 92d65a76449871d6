// Stand-in for the SDK's enumeration (the framework assembly is not here): the kinds of units, members as the code names them.
namespace Lantedor.Synergis.Common.Enumerations
{
    public enum UnitType
    {
        None,
        Camera
    }
}
