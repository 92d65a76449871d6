using System;

namespace Lantedor.Platform.Windows.Controls.Images.Editor
{
	/// <summary>
	/// The editor's source image changed; the originator is the id of the tool that changed it, or Guid.Empty.
	/// </summary>
	internal class SourceChangedEventArgs : EventArgs
	{
		public SourceChangedEventArgs(Guid changeOriginator)
		{
			ChangeOriginator = changeOriginator;
		}

		public Guid ChangeOriginator { get; private set; }
	}
}
