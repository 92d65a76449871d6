using System;

namespace Lantedor.Platform.Windows.Controls.Images.Editor.Tools
{
	/// <summary>
	/// Reads the identifier that a tool's <see cref="ToolIdAttribute"/> gives it.
	/// </summary>
	internal static class ToolExtensions
	{
		public static Guid GetId(this ITool tool)
		{
			return tool == null ? Guid.Empty : GetId(tool.GetType());
		}

		public static Guid GetId(Type toolType)
		{
			var attribute = (ToolIdAttribute)Attribute.GetCustomAttribute(toolType, typeof(ToolIdAttribute));
			return attribute == null ? Guid.Empty : attribute.Id;
		}
	}
}
