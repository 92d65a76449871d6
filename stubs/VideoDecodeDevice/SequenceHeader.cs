// Stand-in for the hardware video decoder (no GPU here): what a stream header says of the pictures that follow.
namespace VideoDecodeDevice
{
    public sealed class SequenceHeader
    {
        public SequenceHeader(DeviceCodec codec, int codedWidth, int codedHeight, int cropLeft, int cropTop, int cropRight, int cropBottom, int referenceFrames)
        {
            Codec = codec;
            CodedWidth = codedWidth;
            CodedHeight = codedHeight;
            CropLeft = cropLeft;
            CropTop = cropTop;
            CropRight = cropRight;
            CropBottom = cropBottom;
            ReferenceFrames = referenceFrames;
        }

        public DeviceCodec Codec { get; }

        /// <summary>The size the decoder works in (whole macroblocks or coding blocks).</summary>
        public int CodedWidth { get; }

        public int CodedHeight { get; }

        /// <summary>The visible part of the coded picture: left and top included, right and bottom excluded.</summary>
        public int CropLeft { get; }

        public int CropTop { get; }

        public int CropRight { get; }

        public int CropBottom { get; }

        public int DisplayWidth => CropRight - CropLeft;

        public int DisplayHeight => CropBottom - CropTop;

        public int ReferenceFrames { get; }

        public bool SameFormat(SequenceHeader other)
        {
            return other != null && other.Codec == Codec && other.CodedWidth == CodedWidth && other.CodedHeight == CodedHeight
                && other.CropLeft == CropLeft && other.CropTop == CropTop && other.CropRight == CropRight && other.CropBottom == CropBottom;
        }
    }
}
