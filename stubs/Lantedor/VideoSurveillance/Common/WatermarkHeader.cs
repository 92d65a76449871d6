// Stand-in for the video-surveillance framework (not available here): the watermark of a recording: the public key, the
// encryption type and data; a header without a public key means no watermark.
namespace Lantedor.VideoSurveillance.Common
{
    public class WatermarkHeader
    {
        public static readonly WatermarkHeader NotWatermarked = new WatermarkHeader(null, 0, null);

        public WatermarkHeader(byte[] publicKey, short encryptionType, byte[] encryptionData)
        {
            PublicKey = publicKey;
            EncryptionType = encryptionType;
            EncryptionData = encryptionData;
        }

        public byte[] PublicKey { get; }

        public short EncryptionType { get; }

        public byte[] EncryptionData { get; }

        public bool IsWatermarked => PublicKey != null && PublicKey.Length > 0;
    }
}
