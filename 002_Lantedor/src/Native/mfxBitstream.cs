// Stand-in for the Intel Media SDK (not here): the encoded data given to a decoder; DataOffset and DataLength mark
// what it has not read yet.
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
public unsafe struct mfxBitstream
{
    public byte* Data;
    public uint DataOffset;
    public uint DataLength;
    public uint MaxLength;
    public ulong TimeStamp;
}
