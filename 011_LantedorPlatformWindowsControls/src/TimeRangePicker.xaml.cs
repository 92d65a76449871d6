/*
 * Code-behind for a UserControl that holds a time range as dependency properties. The range is
 * either the dates From and To, or an Amount of a Unit, with Mode choosing between them. Amount,
 * From, To, Mode and Unit all share the static OnPropertyChanged callback, which calls OnModified
 * to raise the Modified event. Listeners can therefore react to any edit without watching each
 * property. IsSecondVisible has no callback, so changing it never raises Modified.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Platform.Windows.Controls
{
	/// <summary>
	/// Interaction logic for TimeRangePicker.xaml
	/// </summary>
	public partial class TimeRangePicker : UserControl
	{
		/// <summary>
		/// Each member gets a ResourceId through the Enumeration attribute; the ids are used as
		/// given.
		/// </summary>
		public enum TimeUnit
		{
			[Enumeration(ResourceId = 775)]
			Days,
			[Enumeration(ResourceId = 777)]
			Hours,
			[Enumeration(ResourceId = 3729)]
			Minutes
		}

		public enum RangeMode
		{
			[Enumeration(ResourceId = 339)]
			Between,
			[Enumeration(ResourceId = 7999)]
			Last
		}

		/// <summary>
		/// Defaults to 0. WPF calls OnPropertyChanged only when the effective value changes, so
		/// setting Amount to its current value raises no Modified.
		/// </summary>
		public static readonly DependencyProperty AmountProperty =
				DependencyProperty.Register("Amount", typeof(int), typeof(TimeRangePicker),
										   new PropertyMetadata(0, OnPropertyChanged));

		/// <summary>
		/// Defaults to DateTime.MinValue, the same default as To.
		/// </summary>
		public static readonly DependencyProperty FromProperty =
				DependencyProperty.Register("From", typeof(DateTime), typeof(TimeRangePicker),
										   new PropertyMetadata(DateTime.MinValue, OnPropertyChanged));

		/// <summary>
		/// Registered without a change callback, so unlike the other properties it is not reported
		/// through Modified.
		/// </summary>
		public static readonly DependencyProperty IsSecondVisibleProperty =
				DependencyProperty.Register("IsSecondVisible", typeof(bool), typeof(TimeRangePicker),
										   new PropertyMetadata(true));

		/// <summary>
		/// Defaults to Between; switching to Last raises Modified like any other range edit.
		/// </summary>
		public static readonly DependencyProperty ModeProperty =
				DependencyProperty.Register("Mode", typeof(RangeMode), typeof(TimeRangePicker),
										   new PropertyMetadata(RangeMode.Between, OnPropertyChanged));

		public static readonly DependencyProperty ToProperty =
				DependencyProperty.Register("To", typeof(DateTime), typeof(TimeRangePicker),
										   new PropertyMetadata(DateTime.MinValue, OnPropertyChanged));

		/// <summary>
		/// Defaults to Hours.
		/// </summary>
		public static readonly DependencyProperty UnitProperty =
				DependencyProperty.Register("Unit", typeof(TimeUnit), typeof(TimeRangePicker),
										   new PropertyMetadata(TimeUnit.Hours, OnPropertyChanged));

		/// <summary>
		/// Raised with EventArgs.Empty after any change to Amount, From, To, Mode or Unit, whether
		/// it comes from code, a binding or the XAML controls.
		/// </summary>
		public event EventHandler Modified;

		public TimeRangePicker()
		{
			InitializeComponent();
		}

		public int Amount
		{
			get
			{
				return ((int)GetValue(AmountProperty));
			}

			set
			{
				SetValue(AmountProperty, value);
			}
		}

		public DateTime From
		{
			get
			{
				return ((DateTime)GetValue(FromProperty));
			}

			set
			{
				SetValue(FromProperty, value);
			}
		}

		public bool IsSecondVisible
		{
			get
			{
				return ((bool)GetValue(IsSecondVisibleProperty));
			}

			set
			{
				SetValue(IsSecondVisibleProperty, value);
			}
		}

		public RangeMode Mode
		{
			get
			{
				return ((RangeMode)GetValue(ModeProperty));
			}

			set
			{
				SetValue(ModeProperty, value);
			}
		}

		public DateTime To
		{
			get
			{
				return ((DateTime)GetValue(ToProperty));
			}

			set
			{
				SetValue(ToProperty, value);
			}
		}

		public TimeUnit Unit
		{
			get
			{
				return ((TimeUnit)GetValue(UnitProperty));
			}

			set
			{
				SetValue(UnitProperty, value);
			}
		}

		/// <summary>
		/// Shared change callback for five properties. The `as` cast skips any DependencyObject
		/// that is not a TimeRangePicker.
		/// </summary>
		private static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var timeRangePicker = d as TimeRangePicker;
			if (timeRangePicker != null)
			{
				timeRangePicker.OnModified();
			}
		}

		/// <summary>
		/// The null check skips raising the event when no handler is attached.
		/// </summary>
		private void OnModified()
		{
			if (Modified != null)
			{
				Modified(this, EventArgs.Empty);
			}
		}
	}
}
