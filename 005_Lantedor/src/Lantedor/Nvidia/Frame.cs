/*
 * Immutable description of one frame: the surface index, timestamp, pixel size, cropping,
 * generation and aspect ratio. Every field is readonly and set only by the constructor, so a Frame
 * cannot change after it is built.
 */
namespace Lantedor.Nvidia
{
    using System;
    using Lantedor.Media.Common;

    public class Frame
    {
        public readonly int SurfaceIndex;
        public readonly Int64 TimeStamp;
        public readonly System.Drawing.Size Dimensions;
        public readonly CropDimension Cropping;
        public readonly int Generation;
        /// <summary>
        /// The ratio is kept as two integers rather than one computed value, so 16:9 is stored as
        /// 16 and 9.
        /// </summary>
        public readonly int AspectRatioNumerator;
        public readonly int AspectRatioDenominator;

        public Frame(int surfaceIndex, Int64 timeStamp, System.Drawing.Size dimensions,
            CropDimension cropping, int generation, int aspectRatioNumerator, int aspectRatioDenominator)
        {
            SurfaceIndex = surfaceIndex;
            TimeStamp = timeStamp;
            Dimensions = dimensions;
            Cropping = cropping;
            Generation = generation;
            AspectRatioNumerator = aspectRatioNumerator;
            AspectRatioDenominator = aspectRatioDenominator;
        }
    }
}
