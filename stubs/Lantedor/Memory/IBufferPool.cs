// Stand-in for the framework's pooled memory (the framework assembly is not here): lends buffers.
namespace Lantedor.Memory
{
    public interface IBufferPool
    {
        IBuffer GetBuffer(int size, string owner);
    }
}
