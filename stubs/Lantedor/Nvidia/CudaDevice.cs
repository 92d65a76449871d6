// Stand-in for the framework's hardware description (the framework assembly is not here): one CUDA device by its ordinal.
namespace Lantedor.Nvidia
{
    public class CudaDevice
    {
        private readonly int m_ordinal;

        public CudaDevice(int ordinal)
        {
            m_ordinal = ordinal;
        }

        public int GetIdentifier()
        {
            return m_ordinal;
        }

        public override bool Equals(object obj) => obj is CudaDevice other && other.m_ordinal == m_ordinal;

        public override int GetHashCode() => m_ordinal;

        public override string ToString() => "CUDA device " + m_ordinal;
    }
}
