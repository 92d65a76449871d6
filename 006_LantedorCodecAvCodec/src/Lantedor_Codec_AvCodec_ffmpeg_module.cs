/*
 * The FFmpeg functions that the frame, decoder and encoder wrappers call, handed on to the FFmpeg.AutoGen bindings.
 */
using FFmpeg.AutoGen;

internal static class Lantedor_Codec_AvCodec_ffmpeg_module
{
	public static unsafe AVFrame* av_frame_alloc()
	{
		return ffmpeg.av_frame_alloc();
	}

	public static unsafe void av_frame_free(AVFrame** frame)
	{
		ffmpeg.av_frame_free(frame);
	}

	/// <summary>
	/// The accessor of the FFmpeg releases that had one; the colour space is a field of the frame.
	/// </summary>
	public static unsafe AVColorSpace av_frame_get_colorspace(AVFrame* frame)
	{
		return frame->colorspace;
	}

	public static unsafe void avcodec_flush_buffers(AVCodecContext* context)
	{
		ffmpeg.avcodec_flush_buffers(context);
	}

	public static unsafe void avcodec_free_context(AVCodecContext** context)
	{
		ffmpeg.avcodec_free_context(context);
	}

	public static unsafe void av_packet_free(AVPacket** packet)
	{
		ffmpeg.av_packet_free(packet);
	}
}
