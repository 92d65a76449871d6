/*
 * The system memory that holds the decode surfaces, one block for all of them.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
internal unsafe struct AllocatorContext
{
    public byte* Memory;
    public long Bytes;
}
