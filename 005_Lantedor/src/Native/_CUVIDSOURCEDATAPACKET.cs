// Stand-in for the NVIDIA video decoder API (no GPU or NVIDIA driver here): a packet of stream data for the parser.
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
public unsafe struct _CUVIDSOURCEDATAPACKET
{
    /// <summary>CUVID_PKT_ENDOFSTREAM (1), CUVID_PKT_TIMESTAMP (2).</summary>
    public uint flags;
    public uint payload_size;
    public byte* payload;
    public long timestamp;
}
