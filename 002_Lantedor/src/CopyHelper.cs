/*
 * An empty value type whose CopyFrom does nothing at all.
 */
using System.Runtime.CompilerServices;

[NativeCppClass]
internal struct CopyHelper
{
    public static unsafe void CopyFrom(CopyHelper* destination, CopyHelper* source)
    {
    }
}
