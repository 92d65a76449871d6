// Stand-in for the CUDA runtime API (no GPU or NVIDIA driver here): the directions of a copy.
public enum cudaMemcpyKind
{
    cudaMemcpyHostToHost = 0,
    cudaMemcpyHostToDevice = 1,
    cudaMemcpyDeviceToHost = 2,
    cudaMemcpyDeviceToDevice = 3,
}
