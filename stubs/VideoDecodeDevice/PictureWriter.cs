// Stand-in for the hardware video decoder (no GPU here): writes a decoded picture as NV12 (a Y plane, then the
// interleaved U and V at half size). A JPEG is decoded for real; a picture it cannot decode is mid grey.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace VideoDecodeDevice
{
    public static class PictureWriter
    {
        public static unsafe void WriteNv12(SequenceHeader sequence, byte[] jpeg, byte* y, byte* uv, int pitch)
        {
            int width = sequence.CodedWidth;
            int height = sequence.CodedHeight;
            for (int row = 0; row < height; row++)
            {
                FillRow(y + (long)row * pitch, width, 128);
            }
            for (int row = 0; row < height / 2; row++)
            {
                FillRow(uv + (long)row * pitch, width, 128);
            }
            if (jpeg != null)
            {
                WriteJpeg(jpeg, sequence.DisplayWidth, sequence.DisplayHeight, y, uv, pitch);
            }
        }

        private static unsafe void FillRow(byte* row, int count, byte value)
        {
            for (int i = 0; i < count; i++)
            {
                row[i] = value;
            }
        }

        /// <summary>BT.601 conversion of the decoded image; a JPEG that does not decode stays grey.</summary>
        private static unsafe void WriteJpeg(byte[] jpeg, int width, int height, byte* y, byte* uv, int pitch)
        {
            Bitmap bitmap;
            try
            {
                bitmap = new Bitmap(new MemoryStream(jpeg));
            }
            catch (ArgumentException)
            {
                return;
            }
            using (bitmap)
            {
                width = Math.Min(width, bitmap.Width);
                height = Math.Min(height, bitmap.Height);
                BitmapData locked = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                try
                {
                    for (int row = 0; row < height; row++)
                    {
                        byte* source = (byte*)locked.Scan0 + (long)row * locked.Stride;
                        for (int x = 0; x < width; x++)
                        {
                            int b = source[4 * x], g = source[4 * x + 1], r = source[4 * x + 2];
                            y[(long)row * pitch + x] = (byte)((66 * r + 129 * g + 25 * b + 128 >> 8) + 16);
                            if ((row & 1) == 0 && (x & 1) == 0)
                            {
                                byte* chroma = uv + (long)(row / 2) * pitch + x;
                                chroma[0] = (byte)((-38 * r - 74 * g + 112 * b + 128 >> 8) + 128);
                                chroma[1] = (byte)((112 * r - 94 * g - 18 * b + 128 >> 8) + 128);
                            }
                        }
                    }
                }
                finally
                {
                    bitmap.UnlockBits(locked);
                }
            }
        }
    }
}
