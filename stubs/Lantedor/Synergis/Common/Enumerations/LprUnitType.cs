// Stand-in for the framework's enumerations (the framework assembly is not here): the kinds of licence plate recognition units.
namespace Lantedor.Synergis.Common.Enumerations
{
    public enum LprUnitType
    {
        Sharp,
        Fuzori
    }
}
