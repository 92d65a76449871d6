/*
 * Bit flags for kinds of implicit use; Default combines bits 1, 2 and 4 into 7.
 */
namespace Lantedor.Platform.Maps.Annotations
{
    [System.Flags]
    public enum ImplicitUseKindFlags
    {
        Default = Access | Assign | InstantiatedWithFixedConstructorSignature,
        Access = 1,
        Assign = 2,
        InstantiatedWithFixedConstructorSignature = 4,
        InstantiatedNoFixedConstructorSignature = 8
    }
}
