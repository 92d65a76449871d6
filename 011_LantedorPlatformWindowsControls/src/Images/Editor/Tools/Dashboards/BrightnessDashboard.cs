using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Lantedor.Sentinel.Resources;

namespace Lantedor.Platform.Windows.Controls.Images.Editor.Tools.Dashboards
{
	/// <summary>
	/// The dashboard of the <see cref="BrightnessTool"/>: a slider for the brightness and one for the contrast, from
	/// -100 to 100.
	/// </summary>
	internal sealed class BrightnessDashboard : ToolDashboard
	{
		public BrightnessDashboard(BrightnessTool tool)
		{
			Tool = tool;
			AddSlider(TLanguage.GetString(13118), BrightnessTool.BrightnessProperty);
			AddSlider(TLanguage.GetString(13119), BrightnessTool.ContrastProperty);
		}

		public BrightnessTool Tool { get; private set; }

		private void AddSlider(string label, System.Windows.DependencyProperty property)
		{
			var slider = new Slider { Minimum = -100, Maximum = 100, IsSnapToTickEnabled = true, TickFrequency = 1 };
			slider.SetBinding(RangeBase.ValueProperty, new Binding(property.Name) { Source = Tool, Mode = BindingMode.TwoWay });
			Settings.Children.Add(new Label { Content = label });
			Settings.Children.Add(slider);
		}
	}
}
