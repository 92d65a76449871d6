/*
 * Bit flags for implicit-use targets; WithMembers sets both bits (3), and Default equals Itself.
 */
namespace Lantedor.Platform.Maps.Annotations
{
    [System.Flags]
    public enum ImplicitUseTargetFlags
    {
        Default = Itself,
        Itself = 1,
        Members = 2,
        WithMembers = Itself | Members
    }
}
