// Stand-in for the framework's enumeration (the framework assembly is not here): the state of a zone's inputs.
namespace Lantedor.Synergis.Common.Enumerations
{
    public enum ZoneState
    {
        Normal,
        Active,
        Trouble,
        Inactivated
    }
}
