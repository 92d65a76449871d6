// Stand-in for the framework's utilities (the framework assembly is not here): the bytes of a bit array, bit 0 in the
// lowest bit of the first byte.
using System.Collections;

namespace Lantedor.Utils
{
    public static class BitArrayExtensions
    {
        public static byte[] ToByteArray(this BitArray bits)
        {
            var bytes = new byte[(bits.Length + 7) / 8];
            bits.CopyTo(bytes, 0);
            return bytes;
        }
    }
}
