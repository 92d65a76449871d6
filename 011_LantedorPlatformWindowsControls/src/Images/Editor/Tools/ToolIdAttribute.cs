using System;

namespace Lantedor.Platform.Windows.Controls.Images.Editor.Tools
{
	/// <summary>
	/// Identifies an image editor tool.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = false)]
	internal sealed class ToolIdAttribute : Attribute
	{
		public ToolIdAttribute(string id)
		{
			Id = new Guid(id);
		}

		public Guid Id { get; private set; }
	}
}
