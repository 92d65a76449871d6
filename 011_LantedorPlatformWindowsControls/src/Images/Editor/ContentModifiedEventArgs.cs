using System;
using System.Windows.Media.Imaging;

namespace Lantedor.Platform.Windows.Controls.Images.Editor
{
	/// <summary>
	/// A tool's modification of the image: a preview, or the final image that replaces the editor's source.
	/// </summary>
	internal class ContentModifiedEventArgs : EventArgs
	{
		public ContentModifiedEventArgs(BitmapSource modification, bool isFinal)
		{
			Modification = modification;
			IsFinal = isFinal;
		}

		public BitmapSource Modification { get; private set; }

		public bool IsFinal { get; private set; }
	}
}
