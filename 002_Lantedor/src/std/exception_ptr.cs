/*
 * A 16-byte value whose contents only native helpers read or write: CopyFrom copies into a
 * non-null destination and silently skips a null one, and Destroy passes target straight through.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace std
{
    [NativeCppClass]
    [StructLayout(LayoutKind.Sequential, Size = 16)]
    internal struct exception_ptr
    {
#pragma warning disable 169
        private long m_value;
#pragma warning restore 169

        public static unsafe void CopyFrom(exception_ptr* destination, exception_ptr* source)
        {
            if (destination != null)
            {
                NativeMethods.__ExceptionPtrCopy(destination, source);
            }
        }

        public static unsafe void Destroy(exception_ptr* target)
        {
            NativeMethods.__ExceptionPtrDestroy(target);
        }
    }
}
