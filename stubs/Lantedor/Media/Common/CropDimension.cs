// Stand-in for the framework's media types (the framework assembly is not here): the visible part of a decoded picture.
namespace Lantedor.Media.Common
{
    public struct CropDimension
    {
        public CropDimension(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public int Left { get; }

        public int Top { get; }

        public int Right { get; }

        public int Bottom { get; }

        public int Width => Right - Left;

        public int Height => Bottom - Top;
    }
}
