// Stand-in for the hardware video decoder (no GPU here): the codecs it takes.
namespace VideoDecodeDevice
{
    public enum DeviceCodec
    {
        H264,
        Hevc,
        Jpeg,
    }
}
