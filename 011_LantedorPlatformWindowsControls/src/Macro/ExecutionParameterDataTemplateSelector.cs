/*
 * Chooses the editor template for a run parameter by comparing its ProxyParameterType against five
 * fixed types: int, bool, double, DateTime and Guid. Any other type falls back to the string
 * template.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Lantedor.Platform.Windows.Controls.Macro
{
	public class ExecutionParameterDataTemplateSelector : DataTemplateSelector
	{
		#region Properties

		public DataTemplate ParameterBooleanTemplate { get; set; }
		public DataTemplate ParameterDateTimeTemplate { get; set; }
		public DataTemplate ParameterDoubleTemplate { get; set; }
		public DataTemplate ParameterGuidTemplate { get; set; }
		public DataTemplate ParameterIntTemplate { get; set; }
		public DataTemplate ParameterStringTemplate { get; set; }

		#endregion

		#region Methods

		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			ExecutionParameter parameter = item as ExecutionParameter;

			// A null item, or any item that is not an ExecutionParameter, gets the string editor
			// instead of no template.
			if (parameter == null)
			{
				return ParameterStringTemplate;
			}

			// Types must be exactly equal, so a nullable int (typeof(int?)) does not match here
			// and ends up with the string template.
			if (parameter.ProxyParameterType == typeof(int))
			{
				return ParameterIntTemplate;
			}
			else if (parameter.ProxyParameterType == typeof(bool))
			{
				return ParameterBooleanTemplate;
			}
			else if (parameter.ProxyParameterType == typeof(double))
			{
				return ParameterDoubleTemplate;
			}
			else if (parameter.ProxyParameterType == typeof(DateTime))
			{
				return ParameterDateTimeTemplate;
			}
			else if (parameter.ProxyParameterType == typeof(Guid))
			{
				return ParameterGuidTemplate;
			}
			else
			{   //Templates not implemented, return string;
				return ParameterStringTemplate;
			}
		}

		#endregion
	}
}
