/*
 * The Cleanup of each wrapper: it frees the native objects it allocated once, whether called from Dispose or the finalizer.
 */
using FFmpeg.AutoGen;

namespace Lantedor.Codec.AvCodec
{
	public partial class AvFrame
	{
		private unsafe void Cleanup()
		{
			// Setting the flag first makes any later Cleanup a no-op.
			if (!this.m_isDisposed)
			{
				this.m_isDisposed = true;
				// av_frame_free takes the pointer's address and clears it, so a local copy is
				// passed and the field is cleared afterwards.
				AVFrame* frame = this.m_frame;
				if (frame != null)
				{
					Lantedor_Codec_AvCodec_ffmpeg_module.av_frame_free(&frame);
				}
				this.m_frame = null;
			}
		}
	}

	public partial class AvCodecNativeDecoder
	{
		private unsafe void Cleanup()
		{
			if (!this.m_isDisposed)
			{
				this.m_isDisposed = true;
				// The context and the packet are each freed only when present; m_avCodec is
				// cleared without any free call.
				AVCodecContext* context = this.m_avCodecContext;
				if (context != null)
				{
					Lantedor_Codec_AvCodec_ffmpeg_module.avcodec_free_context(&context);
				}
				AVPacket* packet = this.m_packet;
				if (packet != null)
				{
					Lantedor_Codec_AvCodec_ffmpeg_module.av_packet_free(&packet);
				}
				this.m_avCodecContext = null;
				this.m_packet = null;
				this.m_avCodec = null;
			}
		}
	}

	public partial class AvCodecNativeEncoder
	{
		private unsafe void Cleanup()
		{
			if (!this.m_isDisposed)
			{
				this.m_isDisposed = true;
				// Same order as the decoder: the flag first, then the context, then the packet,
				// then the fields are cleared.
				AVCodecContext* context = this.m_avCodecContext;
				if (context != null)
				{
					Lantedor_Codec_AvCodec_ffmpeg_module.avcodec_free_context(&context);
				}
				AVPacket* packet = this.m_packet;
				if (packet != null)
				{
					Lantedor_Codec_AvCodec_ffmpeg_module.av_packet_free(&packet);
				}
				this.m_avCodecContext = null;
				this.m_packet = null;
				this.m_avCodec = null;
			}
		}
	}
}
