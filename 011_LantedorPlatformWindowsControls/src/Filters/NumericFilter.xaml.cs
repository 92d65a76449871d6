using System.Windows;
using System.Reflection;
using Lantedor.Synergis.Common.Interfaces.Reporting;
using Lantedor.Sentinel.Resources;
using System;
using Lantedor.Windows.Controls;
using System.Windows.Controls;

namespace Lantedor.Platform.Windows.Controls.Filters
{
	/// <summary>
	/// Interaction logic for NumericFilter.xaml
	/// </summary>
	[Obfuscation(ApplyToMembers=true, Exclude=true)]
	public partial class NumericFilter : FilterBase
	{
		public NumericCriteria NumericSearch
		{
			get
			{
				return (NumericCriteria)GetValue(NumericSearchProperty);
			}
			set
			{
				SetValue(NumericSearchProperty, value);
			}
		}

		public static readonly DependencyProperty NumericSearchProperty = DependencyProperty.Register("NumericSearch",
																		  typeof(NumericCriteria),
																		  typeof(NumericFilter),
																		  new PropertyMetadata(OnPropertyNumericSearchChanged));

		public NumericFilter()
		{
			InitializeComponent();
			NumericSearch = new NumericCriteria();
		}

		/// <summary>
		/// Called when [property numeric search changed].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
		private static void OnPropertyNumericSearchChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			var numeric = sender as NumericFilter;
			numeric?.OnNumericSearchChanged();
		}

		/// <summary>
		/// Called when [numeric search changed].
		/// </summary>
		protected void OnNumericSearchChanged()
		{
			RefreshValue();

			if (NumericSearch != null)
			{
				NumericSearch.PropertyChanged += OnNumericSearch_PropertyChanged;
			}
		}

		private void OnNumericSearch_PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			RefreshValue();
		}

		/// <summary>
		/// Resets this instance.
		/// </summary>
		public override void Reset()
		{
			// Reset default search parameters.
			NumericSearch = new NumericCriteria();
		}

		/// <summary>
		/// Sets the parameters.
		/// </summary>
		/// <param name="objParams">The obj params.</param>
		public override void SetParameters(params object[] objParams)
		{
			if (objParams == null || objParams.Length == 0)
			{
				return;
			}

			if(objParams[0] is Type)
			{
				var configType = ((Type)objParams[0]);

				if (configType.IsSubclassOf(typeof(NumericFilterConfig)))
				{
					var filterConfig = (NumericFilterConfig)Activator.CreateInstance(configType);
					if (filterConfig != null)
					{
						SetNumericUpDownSettings(m_numericUpDownFrom, filterConfig.SettingsFrom);
						if(filterConfig.SettingsTo != null)
						{
							SetNumericUpDownSettings(m_numericUpDownTo, filterConfig.SettingsTo);
							m_numericUpDownTo.Visibility = System.Windows.Visibility.Visible;
							m_chFrom.Visibility = System.Windows.Visibility.Visible;
							m_chTo.Visibility = System.Windows.Visibility.Visible;
						}
					}
				}
			}
		}

		/// <summary>
		/// Initializes the value.
		/// </summary>
		protected override void InitializeValue()
		{
			if (Value is NumericCriteria)
			{
				NumericSearch = Value as NumericCriteria;
			}
		}

		protected override void RefreshValue()
		{
			base.RefreshValue();
			Value = NumericSearch;
			ValidateState();
		}

		/// <summary>
		/// Validates the state.
		/// </summary>
		protected override void ValidateState()
		{
			bool isValid = true;
			Warnings.Clear();

			// Validate only if enabled
			if (IsApplied && NumericSearch != null)
			{
				// At least one item must be checked
				if (!NumericSearch.IsFromChecked && !NumericSearch.IsToChecked)
				{
					isValid = false;
				}

				// If all items are checked then validte if range is correct
				if (NumericSearch.IsFromChecked && NumericSearch.IsToChecked)
				{
					isValid = NumericSearch.To >= NumericSearch.From;
				}

				if (!isValid)
				{
					Warnings.Add(new Warning(Title, TLanguage.GetString(3623)));
				}
			}

			IsStateValid = isValid;
		}

		/// <summary>
		/// Sets the numeric up down settings.
		/// </summary>
		/// <param name="numUpDown">The num up down.</param>
		/// <param name="settings">The settings.</param>
		private void SetNumericUpDownSettings(NumericUpDown numUpDown, NumericFilterConfig.NumericFilterSettings settings)
		{
			numUpDown.Minimum = settings.Minimum;
			numUpDown.Maximum = settings.Maximum;
			numUpDown.Increment = settings.Increment;
			numUpDown.NumberDecimalDigits = settings.NumberDecimalDigits;
			numUpDown.MaxLength = settings.MaxLength;
		}


	}

	/// <summary>
	/// Defines the settings of a numeric filter.
	/// </summary>
	public abstract class NumericFilterConfig
	{
		public virtual NumericFilterSettings SettingsFrom
		{
			get
			{
				return new NumericFilterSettings(0, 0, 0, 0, 1);
			}
		}

		public virtual NumericFilterSettings SettingsTo
		{
			get
			{
				return null;
			}
		}

		public class NumericFilterSettings
		{
			public decimal Increment;
			public decimal Maximum;
			public int MaxLength;
			public decimal Minimum;
			public int NumberDecimalDigits;

			public NumericFilterSettings(decimal nMin, decimal nMax, decimal nIncrement, int nNumberDecimalDigits, int nMaxLength)
			{
				Minimum = nMin;
				Maximum = nMax;
				Increment = nIncrement;
				NumberDecimalDigits = nNumberDecimalDigits;
				MaxLength = nMaxLength;
			}
		}
	}
}
