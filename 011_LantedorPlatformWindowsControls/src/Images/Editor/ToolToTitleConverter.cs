using System;
using System.Windows.Data;
using System.Globalization;
using Lantedor.Platform.Windows.Controls.Images.Editor.Tools;
using Lantedor.Sentinel.Resources;

namespace Lantedor.Platform.Windows.Controls.Images.Editor
{
	internal class ToolToTitleConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			ITool tool = value as ITool;
			if (tool != null)
			{
				// We could use a switch statement, but it would require a parameter affectation every time we add a new tool.
				// By using "ifs" with Guids as conditions, we shouldn't have to modify this class.
				if (tool.GetId() == ToolExtensions.GetId(typeof(ImageTool)))
				{
					return TLanguage.GetString(2221);
				}

				if (tool.GetId() == ToolExtensions.GetId(typeof(BlurTool)))
				{
					return TLanguage.GetString(3643);
				}

				if (tool.GetId() == ToolExtensions.GetId(typeof(BrightnessTool)))
				{
					return TLanguage.GetString(13118);
				}

				if (tool.GetId() == ToolExtensions.GetId(typeof(TransparencyTool)))
				{
					return TLanguage.GetString(8734);
				}

				if (tool.GetId() == ToolExtensions.GetId(typeof(CroppingTool)))
				{
					return TLanguage.GetString(8733);
				}
			}

			return string.Empty;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
