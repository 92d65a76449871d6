using System;
using Lantedor.Windows.Data.Converters;

namespace Lantedor.Platform.Windows.Data.Converters
	{
	/// <summary>
	/// Converts a Boolean to a specific value
	/// </summary>
	public class BoolToValueConverter : OneWayValueConverter
		{
		#region Properties

		/// <summary>
		/// Gets or sets the value to return when true is passed.
		/// </summary> 
		public object TrueValue { get; set; }
		/// <summary>
		/// Gets or sets the value to return when false is passed.
		/// </summary> 
		public object FalseValue { get; set; }
		#endregion

		#region Public Methods

		/// <summary>
		/// Convert.
		/// </summary>
		public override object Convert(object value, Type typeTarget, object objParam, System.Globalization.CultureInfo objCulture)
			{
			object result = null;
			if (value is bool)
				{
				bool boolValue = (bool)value;

				result = boolValue ? TrueValue : FalseValue;
				}
			return result;
			}
		#endregion
		}
	}
