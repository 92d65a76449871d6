// Stand-in for the LPR contracts (not available here): whether the watermark of an LPR image is intact.
namespace Lantedor.Synergis.Common.Interfaces.AutoVu
{
    public enum WatermarkState
    {
        None,
        Valid,
        Invalid
    }
}
