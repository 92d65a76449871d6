// Stand-in for NVAPI (no GPU or NVIDIA driver here): the kinds of GPU.
public enum _NV_GPU_TYPE
{
    NV_SYSTEM_TYPE_GPU_UNKNOWN = 0,
    NV_SYSTEM_TYPE_IGPU = 1,
    NV_SYSTEM_TYPE_DGPU = 2,
}
