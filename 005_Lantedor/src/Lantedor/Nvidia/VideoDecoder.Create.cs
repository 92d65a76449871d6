/*
 * Builds the hardware decoder for one sequence and maps its decoded pictures. The constructor
 * copies the coded size and display rectangle of a parsed sequence header into the create info. It
 * then calls cuvidCreateDecoder under s_globalLock, with the context made current by
 * CudaContextSelect, and keeps the handle in m_cuVideoDecoder. MapFrame uses that handle to map
 * one decoded picture by its index and returns the device pointer and row pitch.
 */
using Lantedor.Diagnostics.Logging;
using static Module1;

namespace Lantedor.Nvidia
{
    internal sealed partial class VideoDecoder
    {
        /// <summary>
        /// Output surfaces that may be mapped at once.
        /// </summary>
        private const int NumOutputSurfaces = 2;

        /// <summary>
        /// Creates the hardware decoder for the format of a sequence header, on the given context.
        /// </summary>
        public unsafe VideoDecoder(string friendlyName, ICudaContext cudaContext, cudaVideoCodec_enum codec, CUVIDEOFORMAT* format, int numDecodeSurfaces)
        {
            m_cudaContext = cudaContext;
            m_logger = GlobalLogManager.CreateInstanceLogger(this, friendlyName);
            // The target size equals the coded size, so the output keeps the full coded picture
            // unscaled. vidLock stays null, so cuvidCreateDecoder needs a context that is current
            // on this thread.
            var createInfo = new _CUVIDDECODECREATEINFO
            {
                ulWidth = format->coded_width,
                ulHeight = format->coded_height,
                ulNumDecodeSurfaces = (uint)numDecodeSurfaces,
                CodecType = codec,
                display_left = format->display_left,
                display_top = format->display_top,
                display_right = format->display_right,
                display_bottom = format->display_bottom,
                ulTargetWidth = format->coded_width,
                ulTargetHeight = format->coded_height,
                ulNumOutputSurfaces = NumOutputSurfaces,
            };
            void* decoder;
            lock (s_globalLock)
            {
                using (var context = new CudaContextSelect(cudaContext.GetContextNative()))
                {
                    // ThrowOnFailure turns out of memory into OutOfGpuMemoryException; any other
                    // failure becomes InvalidOperationException with this message outside and the
                    // CUDA text inside.
                    ThrowOnFailure(cuvidCreateDecoder(&decoder, &createInfo), "cuvidCreateDecoder failed");
                }
            }
            m_cuVideoDecoder = decoder;
        }

        public unsafe ulong MapFrame(int pictureIndex, out uint pitch)
        {
            var procParams = new _CUVIDPROCPARAMS { progressive_frame = 1 };
            ulong framePointer;
            uint framePitch;
            // In Module1's cuvidMapVideoFrame64, mapping a picture that is already mapped fails,
            // and so does a third map while NumOutputSurfaces (2) frames are still mapped.
            ThrowOnCudaError(cuvidMapVideoFrame64(m_cuVideoDecoder, pictureIndex, &framePointer, &framePitch, &procParams));
            pitch = framePitch;
            return framePointer;
        }
    }
}
