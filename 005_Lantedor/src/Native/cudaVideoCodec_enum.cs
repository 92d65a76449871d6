// Stand-in for the NVIDIA video decoder API (no GPU or NVIDIA driver here): its codecs.
public enum cudaVideoCodec_enum
{
    cudaVideoCodec_MPEG1 = 0,
    cudaVideoCodec_MPEG2 = 1,
    cudaVideoCodec_MPEG4 = 2,
    cudaVideoCodec_VC1 = 3,
    cudaVideoCodec_H264 = 4,
    cudaVideoCodec_JPEG = 5,
    cudaVideoCodec_HEVC = 8,
}
