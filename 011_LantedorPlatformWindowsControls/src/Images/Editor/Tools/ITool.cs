using System;

namespace Lantedor.Platform.Windows.Controls.Images.Editor.Tools
{
	/// <summary>
	/// A tool of the image editor: while active, it modifies the editor's image and tells of each modification.
	/// </summary>
	internal interface ITool
	{
		event EventHandler<ContentModifiedEventArgs> ContentModified;

		bool CanApply { get; }

		void Activate(ImageEditorDlg editorDlg);

		void Deactivate();

		void GenerateModification();
	}
}
