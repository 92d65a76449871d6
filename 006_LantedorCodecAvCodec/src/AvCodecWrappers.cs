/*
 * Wraps native FFmpeg frames, decoders and encoders in disposable .NET objects, and provides a
 * scoped lock over a shared Mutex. AvFrame reads and writes the fields of a native AVFrame, and
 * maps pixel formats and colour spaces between FFmpeg enums and the product's
 * enums. Every handle class releases its native memory through Cleanup, from both Dispose and the
 * finalizer. The EncodingType stored on a frame changes how Format is written, so it must be set
 * before Format.
 */
using System;
using System.Threading;
using FFmpeg.AutoGen;
using Lantedor.VideoSurveillance.Common.Enumerations;

namespace Lantedor.Codec.AvCodec
{
	public partial class AvFrame : IDisposable
	{
		/// <summary>
		/// Takes an existing native frame pointer, and this wrapper's Cleanup path then handles it.
		/// </summary>
		private unsafe AvFrame(AVFrame* frame)
		{
			this.m_frame = frame;
		}

		/// <summary>
		/// Allocates a fresh native frame and fails fast instead of keeping a null pointer that
		/// every accessor would dereference.
		/// </summary>
		public unsafe AvFrame()
		{
			AVFrame* avframe = Lantedor_Codec_AvCodec_ffmpeg_module.av_frame_alloc();
			if (avframe == null)
			{
				throw new InvalidOperationException("Could not allocate a frame");
			}
			this.m_frame = avframe;
		}

		/// <summary>
		/// Runs only when Dispose was never called, because Dispose suppresses finalization.
		/// </summary>
		~AvFrame()
		{
			this.Dispose(false);
		}

		public unsafe VideoFrameFormat Format
		{
			get
			{
				if (this.m_isDisposed)
				{
					throw new ObjectDisposedException(base.GetType().FullName);
				}
				// Reads the native pixel-format integer and maps it to the managed enum; a native
				// format outside the mapped set throws InvalidOperationException instead of
				// returning a value.
				return ToVideoFrameFormat((AVPixelFormat)this.m_frame->format);
			}
			// Writes the format as mapped through the current EncodingType, so I420 becomes
			// YUVJ420P for Mjpeg frames and YUV420P otherwise.
			set
			{
				if (this.m_isDisposed)
				{
					throw new ObjectDisposedException(base.GetType().FullName);
				}
				this.m_frame->format = (int)ToAVPixelFormat(value, this.m_encodingType);
			}
		}

		public unsafe int Width
		{
			get
			{
				if (this.m_isDisposed)
				{
					throw new ObjectDisposedException(base.GetType().FullName);
				}
				return this.m_frame->width;
			}
			set
			{
				this.m_frame->width = value;
			}
		}

		public unsafe int Height
		{
			get
			{
				if (this.m_isDisposed)
				{
					throw new ObjectDisposedException(base.GetType().FullName);
				}
				return this.m_frame->height;
			}
			set
			{
				this.m_frame->height = value;
			}
		}

		public unsafe bool IsKeyFrame
		{
			get
			{
				if (this.m_isDisposed)
				{
					throw new ObjectDisposedException(base.GetType().FullName);
				}
				// Treats only the exact value 1 as a key frame.
				return this.m_frame->key_frame == 1;
			}
			set
			{
				this.m_frame->key_frame = value ? 1 : 0;
			}
		}

		/// <summary>
		/// Kept only on the managed side and used solely by the Format setter to choose the
		/// full-range J formats for Mjpeg.
		/// </summary>
		public EncodingType EncodingType
		{
			get
			{
				return this.m_encodingType;
			}
			set
			{
				this.m_encodingType = value;
			}
		}

		public unsafe bool IsInterlaced
		{
			get
			{
				return this.m_frame->interlaced_frame == 1;
			}
		}

		/// <summary>
		/// Returns the raw pointer to one plane of pixel data; the caller must not use it after the
		/// frame is disposed.
		/// </summary>
		public unsafe byte* GetData(int planeIndex)
		{
			if (this.m_isDisposed)
			{
				throw new ObjectDisposedException(base.GetType().FullName);
			}
			// Casting to uint makes negative indexes huge, so this one comparison admits only 0 to
			// 3; for example, -1 becomes 4294967295 and is rejected.
			if ((uint)planeIndex <= 3U)
			{
				return this.m_frame->data[(uint)planeIndex];
			}
			throw new IndexOutOfRangeException();
		}

		public unsafe void SetData(int planeIndex, byte* data)
		{
			if (this.m_isDisposed)
			{
				throw new ObjectDisposedException(base.GetType().FullName);
			}
			if ((uint)planeIndex <= 3U)
			{
				this.m_frame->data[(uint)planeIndex] = data;
				return;
			}
			throw new IndexOutOfRangeException();
		}

		public unsafe int GetLineSize(int planeIndex)
		{
			if (this.m_isDisposed)
			{
				throw new ObjectDisposedException(base.GetType().FullName);
			}
			if ((uint)planeIndex <= 3U)
			{
				return this.m_frame->linesize[(uint)planeIndex];
			}
			throw new IndexOutOfRangeException();
		}

		public unsafe void SetLineSize(int planeIndex, int lineSize)
		{
			if (this.m_isDisposed)
			{
				throw new ObjectDisposedException(base.GetType().FullName);
			}
			if ((uint)planeIndex <= 3U)
			{
				this.m_frame->linesize[(uint)planeIndex] = lineSize;
				return;
			}
			throw new IndexOutOfRangeException();
		}

		public unsafe long PresentationTimeStamp
		{
			get
			{
				if (this.m_isDisposed)
				{
					throw new ObjectDisposedException(base.GetType().FullName);
				}
				return this.m_frame->pts;
			}
			set
			{
				if (this.m_isDisposed)
				{
					throw new ObjectDisposedException(base.GetType().FullName);
				}
				this.m_frame->pts = value;
			}
		}

		public unsafe YuvColorSpace ColorSpace
		{
			get
			{
				if (this.m_isDisposed)
				{
					throw new ObjectDisposedException(base.GetType().FullName);
				}
				// Asks FFmpeg for the frame's colour space instead of reading an offset directly.
				return ToColorSpace(Lantedor_Codec_AvCodec_ffmpeg_module.av_frame_get_colorspace(this.m_frame));
			}
		}

		/// <summary>
		/// Exposes the native pointer to the decoder and encoder in this assembly for passing to
		/// FFmpeg calls.
		/// </summary>
		internal unsafe AVFrame* Frame
		{
			get
			{
				if (this.m_isDisposed)
				{
					throw new ObjectDisposedException(base.GetType().FullName);
				}
				return this.m_frame;
			}
		}

		/// <summary>
		/// Only Mjpeg affects the mapping, and only for the I420 and YUV422 planar formats; the
		/// other formats map the same for every encoding type.
		/// </summary>
		internal static AVPixelFormat ToAVPixelFormat(VideoFrameFormat format, EncodingType encodingType)
		{
			bool isMjpeg = encodingType == EncodingType.Mjpeg;
			switch (format)
			{
			case VideoFrameFormat.I420:
				return isMjpeg ? AVPixelFormat.AV_PIX_FMT_YUVJ420P : AVPixelFormat.AV_PIX_FMT_YUV420P;
			case VideoFrameFormat.BGRA:
				return AVPixelFormat.AV_PIX_FMT_BGRA;
			case VideoFrameFormat.RGB24:
				return AVPixelFormat.AV_PIX_FMT_BGR24;
			case VideoFrameFormat.NV12:
				return AVPixelFormat.AV_PIX_FMT_NV12;
			case VideoFrameFormat.YUV422:
				return isMjpeg ? AVPixelFormat.AV_PIX_FMT_YUVJ422P : AVPixelFormat.AV_PIX_FMT_YUV422P;
			default:
				throw new InvalidOperationException("Unknown frame format: " + format.ToString());
			}
		}

		/// <summary>
		/// Maps both the normal and the J variant back to one managed format, so the Mjpeg
		/// distinction is lost when reading and is supplied again by EncodingType when writing.
		/// </summary>
		internal static VideoFrameFormat ToVideoFrameFormat(AVPixelFormat format)
		{
			VideoFrameFormat result;
			if (format == AVPixelFormat.AV_PIX_FMT_YUV420P || format == AVPixelFormat.AV_PIX_FMT_YUVJ420P)
			{
				result = VideoFrameFormat.I420;
			}
			else
			{
				if (format == AVPixelFormat.AV_PIX_FMT_BGRA)
				{
					result = VideoFrameFormat.BGRA;
				}
				else
				{
					if (format == AVPixelFormat.AV_PIX_FMT_NV12)
					{
						result = VideoFrameFormat.NV12;
					}
					else
					{
						if (format == AVPixelFormat.AV_PIX_FMT_YUV422P || format == AVPixelFormat.AV_PIX_FMT_YUVJ422P)
						{
							result = VideoFrameFormat.YUV422;
						}
						else
						{
							if (format != AVPixelFormat.AV_PIX_FMT_BGR24)
							{
								throw new InvalidOperationException("Unknown frame format: " + ((int)format).ToString());
							}
							result = VideoFrameFormat.RGB24;
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Anything other than BT709 or SMPTE170M, including an unspecified colour space, becomes
		/// Unknown.
		/// </summary>
		internal static YuvColorSpace ToColorSpace(AVColorSpace colorspace)
		{
			YuvColorSpace result;
			if (colorspace == AVColorSpace.AVCOL_SPC_BT709)
			{
				result = YuvColorSpace.BT_709;
			}
			else
			{
				if (colorspace == AVColorSpace.AVCOL_SPC_SMPTE170M)
				{
					result = YuvColorSpace.BT_601;
				}
				else
				{
					result = YuvColorSpace.Unknown;
				}
			}
			return result;
		}

		/// <summary>
		/// Calls Cleanup whether or not disposing is true, so the finalizer also frees the native
		/// frame.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			this.Cleanup();
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		private unsafe AVFrame* m_frame;

		private EncodingType m_encodingType;

		private bool m_isDisposed;
	}

	public partial class AvCodecNativeDecoder : IDisposable
	{
		/// <summary>
		/// Frees the native codec context and packet through Cleanup if the owner never disposed
		/// the decoder.
		/// </summary>
		~AvCodecNativeDecoder()
		{
			this.Dispose(false);
		}

		/// <summary>
		/// Discards frames and packets that the codec still holds internally, such as before
		/// feeding data from a new position, without closing the decoder.
		/// </summary>
		public unsafe void FlushBuffers()
		{
			if (this.m_isDisposed)
			{
				throw new ObjectDisposedException(base.GetType().FullName);
			}
			Lantedor_Codec_AvCodec_ffmpeg_module.avcodec_flush_buffers(this.m_avCodecContext);
		}

		protected virtual void Dispose(bool disposing)
		{
			this.Cleanup();
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		private unsafe AVCodec* m_avCodec;

		private unsafe AVCodecContext* m_avCodecContext;

		private unsafe AVPacket* m_packet;

		private bool m_isDisposed;
	}

	public partial class AvCodecNativeEncoder : IDisposable
	{
		~AvCodecNativeEncoder()
		{
			this.Dispose(false);
		}

		protected virtual void Dispose(bool disposing)
		{
			this.Cleanup();
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		private unsafe AVCodec* m_avCodec;

		private unsafe AVCodecContext* m_avCodecContext;

		private unsafe AVPacket* m_packet;

		private bool m_isDisposed;
	}

	/// <summary>
	/// Intended for a using block: the constructor acquires the mutex and Dispose releases it.
	/// </summary>
	internal class AutoMutex : IDisposable
	{
		public AutoMutex(Mutex mutex)
		{
			this.m_mutex = mutex;
			// Blocks until the calling thread owns the mutex.
			this.m_mutex.WaitOne();
		}

		protected virtual void Dispose(bool disposing)
		{
			// ReleaseMutex must run on the owning thread and once per acquisition, so Dispose
			// should be called once, from the thread that built the object.
			if (disposing)
			{
				this.m_mutex.ReleaseMutex();
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		private Mutex m_mutex;
	}
}
