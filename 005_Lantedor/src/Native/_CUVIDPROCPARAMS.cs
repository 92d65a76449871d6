// Stand-in for the NVIDIA video decoder API (no GPU or NVIDIA driver here): how a decoded picture is mapped.
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
public struct _CUVIDPROCPARAMS
{
    public int progressive_frame;
    public int second_field;
    public int top_field_first;
    public int unpaired_field;
}
