using Lantedor.Platform.Windows.Controls.Images.Editor.Tools.Dashboards;

namespace Lantedor.Platform.Windows.Controls.Images.Editor.Tools
{
	/// <summary>
	/// A tool whose settings are shown in a dashboard of the image editor.
	/// </summary>
	internal interface IDashboardEquippedTool : ITool
	{
		ToolDashboard Dashboard { get; }
	}
}
