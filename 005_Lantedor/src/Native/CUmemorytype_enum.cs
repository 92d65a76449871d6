// Stand-in for the CUDA driver API (no GPU or NVIDIA driver here): where a copy reads or writes.
public enum CUmemorytype_enum
{
    CU_MEMORYTYPE_HOST = 1,
    CU_MEMORYTYPE_DEVICE = 2,
    CU_MEMORYTYPE_ARRAY = 3,
}
