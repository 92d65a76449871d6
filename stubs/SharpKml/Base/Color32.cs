// Stand-in for SharpKml (not served by a registry): a KML color, written in the file as aabbggrr hexadecimal.
using System.Globalization;

namespace SharpKml.Base
{
    public struct Color32
    {
        public Color32(byte alpha, byte blue, byte green, byte red)
        {
            Alpha = alpha;
            Blue = blue;
            Green = green;
            Red = red;
        }

        public byte Alpha { get; }

        public byte Blue { get; }

        public byte Green { get; }

        public byte Red { get; }

        /// <summary>
        /// The color packed as alpha, red, green, blue from the high byte down.
        /// </summary>
        public int Argb => (Alpha << 24) | (Red << 16) | (Green << 8) | Blue;

        public static Color32 Parse(string value)
        {
            uint abgr = uint.Parse(value.Trim().TrimStart('#'), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            return new Color32((byte)(abgr >> 24), (byte)(abgr >> 16), (byte)(abgr >> 8), (byte)abgr);
        }
    }
}
