// Stand-in for the NVIDIA video decoder API (no GPU or NVIDIA driver here): the format the parser found in a
// sequence header.
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
public struct CUVIDEOFORMAT
{
    public cudaVideoCodec_enum codec;
    public uint coded_width;
    public uint coded_height;
    public int display_left;
    public int display_top;
    public int display_right;
    public int display_bottom;
    public byte min_num_decode_surfaces;
    public int display_aspect_ratio_x;
    public int display_aspect_ratio_y;
}
