// Stand-in for the hardware video decoder (no GPU here): reads the bits of a header, with the H.264/H.265
// Exp-Golomb codes.
using System;

namespace VideoDecodeDevice
{
    internal sealed class BitReader
    {
        private readonly byte[] m_data;
        private int m_bit;

        public BitReader(byte[] data)
        {
            m_data = data;
        }

        public uint Read(int count)
        {
            uint value = 0;
            for (int i = 0; i < count; i++)
            {
                int index = m_bit >> 3;
                if (index >= m_data.Length)
                {
                    throw new FormatException("Header ends early");
                }
                value = (value << 1) | (uint)((m_data[index] >> (7 - (m_bit & 7))) & 1);
                m_bit++;
            }
            return value;
        }

        public bool ReadFlag() => Read(1) == 1;

        public void Skip(int count)
        {
            m_bit += count;
        }

        public uint ReadUnsignedExpGolomb()
        {
            int leadingZeros = 0;
            while (Read(1) == 0)
            {
                if (++leadingZeros > 31)
                {
                    throw new FormatException("Bad Exp-Golomb code");
                }
            }
            return (uint)((1L << leadingZeros) - 1 + Read(leadingZeros));
        }

        public int ReadSignedExpGolomb()
        {
            uint code = ReadUnsignedExpGolomb();
            return (code & 1) != 0 ? (int)((code + 1) / 2) : -(int)(code / 2);
        }
    }
}
