/*
 * Immutable event data for a stream's width, height and decode buffer count; the readonly fields
 * are set only by the constructor.
 */
using System;

namespace Lantedor.QuickSync
{
    public class FrameDimensions: EventArgs
    {
        public readonly int Width;
        public readonly int Height;
        public readonly int NumDecodeBuffers;

        public FrameDimensions(int width, int height, int numDecodeBuffers)
        {
            this.Width = width;
            this.Height = height;
            this.NumDecodeBuffers = numDecodeBuffers;
        }
    }
}
