// Stand-in for the framework's enumeration (the framework assembly is not here): the state of an output.
namespace Lantedor.Synergis.Common.Enumerations
{
    public enum OutputState
    {
        Off,
        On,
        Active
    }
}
