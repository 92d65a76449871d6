// Stand-in for the framework's pooled memory (the framework assembly is not here): a buffer lent by a pool,
// holding DataSize bytes of data, given back by Release.
namespace Lantedor.Memory
{
    public interface IBuffer
    {
        byte[] Data { get; }

        int DataSize { get; set; }

        void Release();
    }
}
