// Stand-in for the framework's enumeration (the framework assembly is not here): the state of an input; the states
// that a map shows in color carry their default color.
namespace Lantedor.Synergis.Common.Enumerations
{
    public enum InputState
    {
        Normal,

        [Color(255, 255, 0, 0)]
        Active,

        [Color(255, 255, 165, 0)]
        Trouble,

        [Color(255, 128, 128, 128)]
        Undefined,

        [Color(255, 255, 215, 0)]
        Undetermined,

        [Color(255, 0, 128, 0)]
        Inactive,

        [Color(255, 255, 0, 255)]
        ForcedOpen,

        [Color(255, 255, 140, 0)]
        Held,

        [Color(255, 139, 0, 0)]
        Timeout
    }
}
