/*
 * Lets the user pick a firmware file and an upgrade time for a set of access control units, and
 * exposes the choices as dependency properties for the XAML bindings and for the code that opens
 * the dialog. Initialize turns the given ids into AcUnits. InitializeUpgradeDownstream and
 * InitializeUpgradeMainController read the first unit in that list, so they only take effect after
 * AcUnits is filled. Changing IsSpecificTimeActive or SpecificTime recomputes CurrentDate and
 * UpgradeTime together. The converters turn the unit list, file path and flags into display text
 * and an enabled state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Windows.Controls;
using Lantedor.Windows.Data.Converters;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;

namespace Lantedor.Platform.Windows.Controls.Unit;

/// <summary>
/// Firmware upgrade scheduler
/// </summary>
public partial class FirmwareUpgradeSchedulerDlg : WorkspaceWindow
{
	/// <summary>
	/// Holds the units resolved by Initialize. The converters below cast the bound value to
	/// List&lt;IBOAccessControlUnit&gt;, which is the type Initialize assigns.
	/// </summary>
	public static readonly DependencyProperty AcUnitsProperty = DependencyProperty.Register("AcUnits", typeof(IList), typeof(FirmwareUpgradeSchedulerDlg), new PropertyMetadata(new List<IBOAccessControlUnit>()));

	/// <summary>
	/// The DateTime.Now defaults here and on SpecificTime and UpgradeTime are evaluated once, when
	/// the property is registered, which is why the constructor sets fresh values.
	/// </summary>
	public static readonly DependencyProperty CurrentDateProperty = DependencyProperty.Register("CurrentDate", typeof(DateTime), typeof(FirmwareUpgradeSchedulerDlg), new PropertyMetadata(DateTime.Now));

	public static readonly DependencyProperty FilePathProperty = DependencyProperty.Register("FilePath", typeof(string), typeof(FirmwareUpgradeSchedulerDlg), new PropertyMetadata(string.Empty));

	public static readonly DependencyProperty ShowAdvancedProperty = DependencyProperty.Register("ShowAdvanced", typeof(bool), typeof(FirmwareUpgradeSchedulerDlg), new PropertyMetadata(false));

	public static readonly DependencyProperty IsSpecificTimeActiveProperty = DependencyProperty.Register("IsSpecificTimeActive", typeof(bool), typeof(FirmwareUpgradeSchedulerDlg), new PropertyMetadata(false, OnPropertyIsSpecificTimeActiveChanged));

	/// <summary>
	/// Its callback recomputes UpgradeTime as well, so edits to the chosen time reach UpgradeTime
	/// even while the switch is already on.
	/// </summary>
	public static readonly DependencyProperty SpecificTimeProperty = DependencyProperty.Register("SpecificTime", typeof(DateTime), typeof(FirmwareUpgradeSchedulerDlg), new PropertyMetadata(DateTime.Now, OnPropertySpecificTimeChanged));

	public static readonly DependencyProperty UpgradeTimeProperty = DependencyProperty.Register("UpgradeTime", typeof(DateTime), typeof(FirmwareUpgradeSchedulerDlg), new PropertyMetadata(DateTime.Now));

	public static readonly DependencyProperty IsUpgradeDownstreamActiveProperty = DependencyProperty.Register("IsUpgradeDownstreamActive", typeof(bool), typeof(FirmwareUpgradeSchedulerDlg), new PropertyMetadata(false));

	public static readonly DependencyProperty ShowUpgradeDownstreamProperty = DependencyProperty.Register("ShowUpgradeDownstream", typeof(bool), typeof(FirmwareUpgradeSchedulerDlg), new PropertyMetadata(false));

	private static readonly Style LabelHintWarning = (Style)System.Windows.Application.Current.Resources["LabelHintWarning"];

	public static readonly DependencyProperty UpgradeMainControllerProperty = DependencyProperty.Register("UpgradeMainController", typeof(bool), typeof(FirmwareUpgradeSchedulerDlg), new PropertyMetadata(false));

	public static readonly DependencyProperty UpgradeMainControllerAvailableProperty = DependencyProperty.Register("UpgradeMainControllerAvailable", typeof(bool), typeof(FirmwareUpgradeSchedulerDlg), new PropertyMetadata(false));

	public IList<IBOAccessControlUnit> AcUnits
	{
		get
		{
			return (IList<IBOAccessControlUnit>)GetValue(AcUnitsProperty);
		}
		set
		{
			SetValue(AcUnitsProperty, value);
		}
	}

	public DateTime CurrentDate
	{
		get
		{
			return (DateTime)GetValue(CurrentDateProperty);
		}
		set
		{
			SetValue(CurrentDateProperty, value);
		}
	}

	public List<Guid> EntityGuids { get; set; }

	public string FilePath
	{
		get
		{
			return (string)GetValue(FilePathProperty);
		}
		set
		{
			SetValue(FilePathProperty, value);
		}
	}

	public bool ShowAdvanced
	{
		get
		{
			return (bool)GetValue(ShowAdvancedProperty);
		}
		set
		{
			SetValue(ShowAdvancedProperty, value);
		}
	}

	public bool IsSpecificTimeActive
	{
		get
		{
			return (bool)GetValue(IsSpecificTimeActiveProperty);
		}
		set
		{
			SetValue(IsSpecificTimeActiveProperty, value);
		}
	}

	public DateTime SpecificTime
	{
		get
		{
			return (DateTime)GetValue(SpecificTimeProperty);
		}
		set
		{
			SetValue(SpecificTimeProperty, value);
		}
	}

	public DateTime UpgradeTime
	{
		get
		{
			return (DateTime)GetValue(UpgradeTimeProperty);
		}
		set
		{
			SetValue(UpgradeTimeProperty, value);
		}
	}

	public bool ShowUpgradeDownstream
	{
		get
		{
			return (bool)GetValue(ShowUpgradeDownstreamProperty);
		}
		set
		{
			SetValue(ShowUpgradeDownstreamProperty, value);
		}
	}

	public bool IsUpgradeDownstreamActive
	{
		get
		{
			return (bool)GetValue(IsUpgradeDownstreamActiveProperty);
		}
		set
		{
			SetValue(IsUpgradeDownstreamActiveProperty, value);
		}
	}

	public bool UpgradeMainController
	{
		get
		{
			return (bool)GetValue(UpgradeMainControllerProperty);
		}
		set
		{
			SetValue(UpgradeMainControllerProperty, value);
		}
	}

	public bool UpgradeMainControllerAvailable
	{
		get
		{
			return (bool)GetValue(UpgradeMainControllerAvailableProperty);
		}
		set
		{
			SetValue(UpgradeMainControllerAvailableProperty, value);
		}
	}

	public FirmwareUpgradeSchedulerDlg()

    {
        InitializeComponent();
        CurrentDate = DateTime.Now;
        // When the new value differs from the stored one, setting SpecificTime fires its change
        // callback. That callback rounds CurrentDate down to the minute and recomputes
        // UpgradeTime, so the value just written to CurrentDate is replaced.
        SpecificTime = DateTime.Now;
    }

	private static void OnPropertyIsSpecificTimeActiveChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		if (d is FirmwareUpgradeSchedulerDlg firmwareUpgradeSchedulerDlg)
		{
			firmwareUpgradeSchedulerDlg.OnIsSpecificTimeActiveChanged();
		}
	}

	private static void OnPropertySpecificTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		if (d is FirmwareUpgradeSchedulerDlg firmwareUpgradeSchedulerDlg)
		{
			firmwareUpgradeSchedulerDlg.OnIsSpecificTimeActiveChanged();
		}
	}

	private void OnBrowseButtonClick(object sender, RoutedEventArgs e)
	{
		string filter = "";
		using (OpenFileDialog openFileDialog = new OpenFileDialog())
		{
			openFileDialog.DefaultExt = ".rpm";
			// Only the first unit's type picks the filter; with no units the filter stays an empty
			// string.
			if (AcUnits != null && AcUnits.Count > 0)
			{
				if (AcUnits[0].AccessControlUnitType == AccessControlUnitType.Synergis)
				{
					filter = "Firmware (*.sfw, *.smc)|*.sfw;*.smc";
				}
				else
				{
					filter = "Firmware (*.rpm)|*.rpm";
				}
			}
			openFileDialog.Filter = string.Format(filter);
			openFileDialog.FilterIndex = 0;
			openFileDialog.RestoreDirectory = true;
			if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				FilePath = openFileDialog.FileName;
			}
		}
		// Marks the click handled so the routed event does not bubble further up the element tree.
		e.Handled = true;
	}

	private void OnCancelClicked(object sender, RoutedEventArgs e)
	{
		Close();
	}

	private void OnIsSpecificTimeActiveChanged()
	{
		DateTime now = DateTime.Now;
		// Seconds and smaller parts are dropped, so a call at 14:37:52.8 gives a CurrentDate of
		// 14:37:00.
		CurrentDate = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0);
		// With the switch on, UpgradeTime takes SpecificTime unchanged; with it off, UpgradeTime
		// takes the rounded current minute.
		UpgradeTime = (IsSpecificTimeActive ? SpecificTime : CurrentDate);
	}

	private void OnLinkShowHideClicked(object sender, RoutedEventArgs e)
	{
		ShowAdvanced = !ShowAdvanced;
		// ShowAdvanced is flipped first, then the link text is read from the language table using
		// one id per state.
		m_lnkShowHide.Text = TLanguage.GetString(ShowAdvanced ? 4325 : 5290);
	}

	private void OnOkClicked(object sender, RoutedEventArgs e)
	{
		// Setting DialogResult to true is what tells the ShowDialog caller to apply the choices;
		// Cancel closes without setting it.
		DialogResult = true;
		Close();
	}

	public void InitializeUpgradeDownstream()
	{
		// With no units, nothing is shown or preselected, and both flags keep their previous
		// values.
		if (AcUnits == null || AcUnits.Count == 0)
		{
			return;
		}
		// Only the first unit's model decides. For other models the option is shown but not
		// preselected, and neither flag is ever set back to false here.
		if(AcUnits[0].Model == "Edge EH400" || AcUnits[0].Model == "V2000")
		{
			IsUpgradeDownstreamActive = true;
		}
		ShowUpgradeDownstream = true;
	}

	public void InitializeUpgradeMainController()
	{
		if (AcUnits != null && AcUnits.Count > 0)
		{
			// Whenever there is a unit the option starts checked, but it is only made available
			// when the first unit's manufacturer is not HID.
			UpgradeMainController = true;
			UpgradeMainControllerAvailable = AcUnits[0].Manufacturer != "HID";
		}
	}

	public void Initialize(IWorkspace workspace, List<Guid> ids)
	{
		// The base workspace initialization runs before any entity is looked up through Proxy.
		Initialize(workspace);
		EntityGuids = ids;
		List<IBOAccessControlUnit> list = new List<IBOAccessControlUnit>();
		foreach (Guid id in ids)
		{
			// The pattern skips ids that do not resolve to an access control unit. Contains stops
			// a unit that is reached through repeated ids from being listed twice.
			if (Proxy.EntityManager.GetEntity<IBOAccessControlUnit>(id) is { } item && !list.Contains(item))
			{
				list.Add(item);
			}
		}
		// Assigning a new list, rather than filling the existing one, raises the property change
		// that the bindings and converters react to.
		AcUnits = list;
	}
}

/// <summary>
/// Shows a single unit by its name, and several units as a count followed by localized text; for
/// example, three units give "3 " plus that text. An empty or null list gives an empty string.
/// </summary>
internal class AcUnitsToNameConverter : OneWayValueConverter
{
	public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
	{
		List<IBOAccessControlUnit> list = (List<IBOAccessControlUnit>)value;
		if (list == null || list.Count == 0)
		{
			return string.Empty;
		}
		if (list.Count == 1)
		{
			return list[0].Name;
		}
		return list.Count + " " + TLanguage.GetString(13390);
	}
}

/// <summary>
/// Returns the shared firmware version when every unit reports the same one, localized text when
/// the versions differ, and an empty string when there are no units.
/// </summary>
internal class AcUnitsToVersionConverter : OneWayValueConverter
{
	public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
	{
		List<IBOAccessControlUnit> list = (List<IBOAccessControlUnit>)value;
		if (list == null || list.Count == 0)
		{
			return string.Empty;
		}
		if (list.Count == 1)
		{
			return list[0].FirmwareVersion;
		}
		string firstFirmwareVersion = list.First().FirmwareVersion;
		if (!list.All((IBOAccessControlUnit x) => x.FirmwareVersion == firstFirmwareVersion))
		{
			return TLanguage.GetString(13389);
		}
		return firstFirmwareVersion;
	}
}

internal class UnitTypeCanUpgradeConverter : OneWayMultiValueConverter
{
	public override object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
	{
		// Expects exactly four bound values, in this order: the unit list, the file path and two
		// flags. Any other count returns false.
		if (values != null && values.Length == 4)
		{
			if (((List<IBOAccessControlUnit>)values[0]).Count <= 0)
			{
				return false;
			}
			string manufacturer = ((List<IBOAccessControlUnit>)values[0])[0].Manufacturer;
			string filePath = (string)values[1];
			bool flag = (bool)values[2];
			bool flag2 = (bool)values[3];
			// For HID units, and for other units when the first flag is set, a firmware file must
			// have been chosen. With the first flag clear, the result is the second flag alone;
			// for example, a non-HID unit with flags false and true gives true with no file
			// chosen.
			if (manufacturer == "HID")
			{
				return !string.IsNullOrEmpty(filePath);
			}
			if (flag)
			{
				return !string.IsNullOrEmpty(filePath);
			}
			return flag2;
		}
		return false;
	}
}
