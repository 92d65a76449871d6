/*
 * A 32-byte value type with only one 8-byte declared field; the explicit size reserves the
 * remaining bytes. CopyFrom hands copying to a native helper and skips a null destination.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

#pragma warning disable 649
#pragma warning disable 169
[StructLayout(LayoutKind.Sequential, Size = 32)]
[UnsafeValueType]
[NativeCppClassAttribute]
internal struct OpaqueValue
{
    private long m_value;

    public static unsafe void CopyFrom(OpaqueValue* destination, OpaqueValue* source)
    {
        if (destination != null)
        {
            NativeMethods.CopyOpaqueValue(destination, source);
        }
    }
}

#pragma warning restore
#pragma warning restore
