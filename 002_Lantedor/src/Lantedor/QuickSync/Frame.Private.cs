/*
 * Describes one decoded picture for managed callers: the caller's Reference, the resolution,
 * cropping and aspect ratio, plus native addresses Y and UV sharing a single Stride value. All
 * fields are readonly, so a Frame never changes after it is built.
 */
using Lantedor.Media.Common;

namespace Lantedor.QuickSync
{
	public struct Frame
	{
		public readonly long Reference;

		public readonly Resolution Resolution;

		public readonly CropDimension Cropping;

		public readonly int imageAspectRatioNumerator;

		public readonly int imageAspectRatioDenominator;

		public readonly int Stride;

		public readonly nint Y;

		public readonly nint UV;

		/// <summary>
		/// Internal, so only this assembly can read it.
		/// </summary>
		internal readonly int SurfaceIndex;

		/// <summary>
		/// Only this assembly can construct a Frame. Note the argument order: the aspect ratio
		/// comes before cropping, unlike the field order.
		/// </summary>
		internal Frame(long reference, Resolution resolution, int aspectRatioNum, int aspectRatioDenom, CropDimension cropping, int stride, nint y, nint uv, int surfaceIndex)
		{
			Reference = reference;
			Resolution = resolution;
			Cropping = cropping;
			imageAspectRatioNumerator = aspectRatioNum;
			imageAspectRatioDenominator = aspectRatioDenom;
			Stride = stride;
			Y = y;
			UV = uv;
			SurfaceIndex = surfaceIndex;
		}
	}
}
