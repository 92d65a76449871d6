// Stand-in for the NVIDIA video decoder API (no GPU or NVIDIA driver here): a picture that is ready to show.
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
public struct _CUVIDPARSERDISPINFO
{
    public int picture_index;
    public int progressive_frame;
    public int top_field_first;
    public int repeat_first_field;
    public long timestamp;
}
