// Stand-in for the framework's video types (the framework assembly is not here): a picture size in pixels.
using System;

namespace Lantedor.VideoSurveillance.Common
{
    public struct Resolution : IEquatable<Resolution>
    {
        public Resolution(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }

        public int Height { get; }

        public bool Equals(Resolution other) => Width == other.Width && Height == other.Height;

        public override bool Equals(object obj) => obj is Resolution other && Equals(other);

        public override int GetHashCode() => Width * 397 ^ Height;

        public override string ToString() => Width + "x" + Height;
    }
}
