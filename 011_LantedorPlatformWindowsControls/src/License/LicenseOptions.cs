/*
 * Defines the view models behind the license pages. LicensePagePresenter carries a bindable name,
 * icon and supported-licenses flag. OptionsLicensePagePresenter owns a LicenseOptionList and
 * recomputes that flag on each change to the list. It refills the list through the subclass's
 * SetLicenceOptions when UpdateLicense receives non-null info, and pushes live usage into each row
 * through UpdateLicenseUsage. LicenseOption turns a bool, date, count or selection into the
 * GrantedResult text and tracks the limit-reached and limit-busted flags.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Media;
using Lantedor.Platform.Interfaces.License;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Common.Interfaces.License;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Platform.Windows.Controls.License
{
	public abstract class LicensePagePresenter : DependencyObject
	{
		public static readonly DependencyProperty IsContainingSupportedLicensesProperty = DependencyProperty.Register("IsContainingSupportedLicenses", typeof(bool), typeof(OptionsLicensePagePresenter), new PropertyMetadata(false));

		public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(string), typeof(LicensePagePresenter), new PropertyMetadata(string.Empty));

		public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon", typeof(ImageSource), typeof(LicensePagePresenter), new PropertyMetadata(null));

		public bool IsContainingSupportedLicenses
		{
			get
			{
				return (bool)GetValue(IsContainingSupportedLicensesProperty);
			}
			set
			{
				SetValue(IsContainingSupportedLicensesProperty, value);
			}
		}

		public string Name
		{
			get
			{
				return (string)GetValue(NameProperty);
			}
			set
			{
				SetValue(NameProperty, value);
			}
		}

		public ImageSource Icon
		{
			get
			{
				return (ImageSource)GetValue(IconProperty);
			}
			set
			{
				SetValue(IconProperty, value);
			}
		}

		/// <summary>
		/// Implementations rebuild the page's rows from the given license info.
		/// </summary>
		public abstract void UpdateLicense(ITLicenseInfo licenseInfo);

		/// <summary>
		/// The default does nothing; OptionsLicensePagePresenter overrides it to read usage for
		/// each item.
		/// </summary>
		public virtual void UpdateLicenseUsage(IBOSystemConfiguration config)
		{
		}
	}
	/// <summary>
	/// One row on a license page. Only GrantedResult, IsSupported and the two limit flags are
	/// dependency properties, so only those notify bindings when they change. Name, Image, counts
	/// and the expiration date are plain properties read once at binding time.
	/// </summary>
	public sealed class LicenseOption : DependencyObject
	{
		public static readonly DependencyProperty FeatureGuidProperty = DependencyProperty.Register("FeatureGuid", typeof(Guid), typeof(LicenseOption));

		public static readonly DependencyProperty GrantedResultProperty = DependencyProperty.Register("GrantedResult", typeof(string), typeof(LicenseOption), new PropertyMetadata(string.Empty));

		public static readonly DependencyProperty IsSupportedProperty = DependencyProperty.Register("IsSupported", typeof(bool), typeof(LicenseOption), new UIPropertyMetadata(true));

		public static readonly DependencyProperty LicenseLimitBustedProperty = DependencyProperty.Register("LicenseLimitBusted", typeof(bool), typeof(LicenseOption), new UIPropertyMetadata(false));

		public static readonly DependencyProperty LicenseLimitReachedProperty = DependencyProperty.Register("LicenseLimitReached", typeof(bool), typeof(LicenseOption), new UIPropertyMetadata(false));

		/// <summary>
		/// Starts at -1 in every constructor and changes only through Update on a numeric option.
		/// </summary>
		public int CurrentUsageCount
		{
			get;
			set;
		}

		public DateTime? ExpirationDate
		{
			get;
			set;
		}

		public string GrantedResult
		{
			get
			{
				return (string)GetValue(GrantedResultProperty);
			}
			set
			{
				SetValue(GrantedResultProperty, value);
			}
		}

		public string Image
		{
			get;
			set;
		}

		public bool IsSupported
		{
			get
			{
				return (bool)GetValue(IsSupportedProperty);
			}
			set
			{
				SetValue(IsSupportedProperty, value);
			}
		}

		public LicenseItem LicenseItem
		{
			get;
			private set;
		}

		public bool LicenseLimitBusted
		{
			get
			{
				return (bool)GetValue(LicenseLimitBustedProperty);
			}
			set
			{
				SetValue(LicenseLimitBustedProperty, value);
			}
		}

		public bool LicenseLimitReached
		{
			get
			{
				return (bool)GetValue(LicenseLimitReachedProperty);
			}
			set
			{
				SetValue(LicenseLimitReachedProperty, value);
			}
		}

		/// <summary>
		/// Non-null only for rows built from a count. That makes the row numeric and lets Update
		/// overwrite it.
		/// </summary>
		public int? MaximumCount
		{
			get;
			set;
		}

		public string Name
		{
			get;
			set;
		}

		private bool IsNumericOption => MaximumCount.HasValue;

		/// <summary>
		/// Leaves LicenseItem at its default enum value and MaximumCount null, so Update never
		/// changes this row.
		/// </summary>
		public LicenseOption(string accessRight, bool granted, string image, bool isSupported)
		{
			Name = accessRight;
			Image = image;
			GrantedResult = GetGrantedResult(granted);
			MaximumCount = null;
			CurrentUsageCount = -1;
			IsSupported = isSupported;
			ExpirationDate = null;
		}

		/// <summary>
		/// Granted and not granted map to the same two localized strings that
		/// GetGrantedResult(bool) returns.
		/// </summary>
		public LicenseOption(LicenseItem licenseItem, string accessRight, bool granted, string image, bool isSupported)
			: this(licenseItem, accessRight, granted ? Lantedor.Sentinel.Resources.TLanguage.GetString(429) : Lantedor.Sentinel.Resources.TLanguage.GetString(4651), image, null, isSupported, null)
		{
		}

		/// <summary>
		/// The chained constructor receives null text, which is then replaced by the year, month
		/// and day, zero-padded to four, two and two digits and separated by slashes.
		/// </summary>
		public LicenseOption(LicenseItem licenseItem, string accessRight, DateTime expirationDate, string image, bool isSupported)
			: this(licenseItem, accessRight, null, image, null, isSupported, expirationDate)
		{
			GrantedResult = $"{expirationDate.Year:0###}/{expirationDate.Month:0#}/{expirationDate.Day:0#}";
		}

		/// <summary>
		/// The initial text comes from GetGrantedResult(-1, count), so it has no usage prefix:
		/// count 10 shows "10", count 0 shows the not-granted text.
		/// </summary>
		public LicenseOption(LicenseItem licenseItem, string accessRight, int count, string image, bool isSupported)
			: this(licenseItem, accessRight, string.Empty, image, count, isSupported, null)
		{
			GrantedResult = GetGrantedResult(-1, count);
		}

		/// <summary>
		/// A null or empty selection is replaced by a fixed localized string.
		/// </summary>
		public LicenseOption(LicenseItem licenseItem, string accessRight, string selection, string image, bool isSupported)
			: this(licenseItem, accessRight, string.IsNullOrEmpty(selection) ? Lantedor.Sentinel.Resources.TLanguage.GetString(570) : selection, image, null, isSupported, null)
		{
		}

		private LicenseOption(LicenseItem licenseItem, string accessRight, string grantedResult, string image, int? maximumCount, bool isSupported, DateTime? expirationDate)
		{
			LicenseItem = licenseItem;
			Name = accessRight;
			GrantedResult = grantedResult;
			Image = image;
			MaximumCount = maximumCount;
			CurrentUsageCount = -1;
			IsSupported = isSupported;
			ExpirationDate = expirationDate;
		}

		/// <summary>
		/// Only numeric rows react; for other rows this is a no-op. Usage 12 with max 10 gives
		/// Reached false, Busted true and the text "12 / 10". Usage 10 with max 10 gives Reached
		/// true and Busted false.
		/// </summary>
		public void Update(int usage, int maxCount)
		{
			if (IsNumericOption)
			{
				MaximumCount = maxCount;
				CurrentUsageCount = usage;
				LicenseLimitReached = (usage == MaximumCount);
				// A maximum of -1 never counts as busted, however high the usage.
				LicenseLimitBusted = (usage > MaximumCount && MaximumCount != -1);
				GrantedResult = GetGrantedResult(usage, maxCount);
			}
		}

		private static string GetGrantedResult(bool granted)
		{
			if (!granted)
			{
				return Lantedor.Sentinel.Resources.TLanguage.GetString(4651);
			}
			return Lantedor.Sentinel.Resources.TLanguage.GetString(429);
		}

		/// <summary>
		/// For licenseCount -1 the text is one localized string. A licenseCount of 0 with no
		/// positive usage gives the not-granted text with no prefix. Any other count shows the
		/// number. A non-negative current count is then prefixed: (3, 10) gives "3 / 10", (-1, 10)
		/// gives "10", (2, 0) gives "2 / 0", and (0, 0) gives only the not-granted text.
		/// </summary>
		private static string GetGrantedResult(int currentCount, int licenseCount)
		{
			string text;
			bool flag = licenseCount == -1;
			bool flag2 = licenseCount == 0 && currentCount <= 0;
			if (flag)
			{
				text = Lantedor.Sentinel.Resources.TLanguage.GetString(1411);
			}
			else if (flag2)
			{
				text = Lantedor.Sentinel.Resources.TLanguage.GetString(4651);
			}
			else
			{
				text = licenseCount.ToString();
			}
			if (!flag2 && currentCount >= 0)
			{
				text = $"{currentCount} / {text}";
			}
			return text;
		}
	}
	/// <summary>
	/// Each overload builds one LicenseOption and appends it, and the overload also sets
	/// IsSupported. Bool rows are supported only when granted, count rows only when the count is
	/// nonzero, and date and selection rows always.
	/// </summary>
	public sealed class LicenseOptionList : ObservableCollection<LicenseOption>
	{
		public void AddLicenseInfo(string name, bool granted, string image)
		{
			LicenseOption licenseOption = new LicenseOption(name, granted, image, granted);
			Add(licenseOption);
		}

		public void AddLicenseInfo(LicenseItem licenseItem, string name, bool granted, string image)
		{
			LicenseOption licenseOption = new LicenseOption(licenseItem, name, granted, image, granted);
			Add(licenseOption);
		}

		public void AddLicenseInfo(LicenseItem licenseItem, string name, DateTime expirationDate, string image)
		{
			LicenseOption licenseOption = new LicenseOption(licenseItem, name, expirationDate, image, true);
			Add(licenseOption);
		}

		public void AddLicenseInfo(LicenseItem licenseItem, string name, int count, string image)
		{
			LicenseOption licenseOption = new LicenseOption(licenseItem, name, count, image, count != 0);
			Add(licenseOption);
		}

		public void AddLicenseInfo(LicenseItem licenseItem, string name, string selection, string image)
		{
			LicenseOption licenseOption = new LicenseOption(licenseItem, name, selection, image, true);
			Add(licenseOption);
		}
	}
	public abstract class OptionsLicensePagePresenter : LicensePagePresenter
	{
		/// <summary>
		/// The static callback raises LicenseLimitBustedChanged with the new value. WPF calls it
		/// only when the value actually changes, so setting the same value again raises nothing.
		/// </summary>
		public static readonly DependencyProperty IsLicenseLimitBustedProperty = DependencyProperty.Register("IsLicenseLimitBusted", typeof(bool), typeof(OptionsLicensePagePresenter), new UIPropertyMetadata(false, OnIsLicenseLimitBustedPropertyChanged));

		public bool IsLicenseLimitBusted
		{
			get
			{
				return (bool)GetValue(IsLicenseLimitBustedProperty);
			}
			set
			{
				SetValue(IsLicenseLimitBustedProperty, value);
			}
		}

		/// <summary>
		/// The constructor subscribes only to the list it creates itself; a list assigned later
		/// through this setter has no handler attached.
		/// </summary>
		public LicenseOptionList LicenseList
		{
			get;
			set;
		}

		public event EventHandler<EventArgs<bool>> LicenseLimitBustedChanged;

		public virtual event NotifyCollectionChangedEventHandler LicenseListChanged;

		protected OptionsLicensePagePresenter()
		{
			LicenseList = new LicenseOptionList();
			LicenseList.CollectionChanged += OnLicenseListCollectionChanged;
		}

		private static void OnIsLicenseLimitBustedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			OptionsLicensePagePresenter optionsLicensePagePresenter = d as OptionsLicensePagePresenter;
			if (optionsLicensePagePresenter != null)
			{
				optionsLicensePagePresenter.OnIsLicenseLimitBustedPropertyChanged(e);
			}
		}

		private void OnIsLicenseLimitBustedPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			if (this.LicenseLimitBustedChanged != null)
			{
				this.LicenseLimitBustedChanged(this, new EventArgs<bool>((bool)e.NewValue));
			}
		}

		/// <summary>
		/// The loop stops at the first supported row, and an empty list, as right after Clear, sets
		/// the flag to false. LicenseListChanged is forwarded with the original args only after the
		/// flag has been updated.
		/// </summary>
		private void OnLicenseListCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			bool flag = false;
			foreach (LicenseOption licenseList in LicenseList)
			{
				flag |= licenseList.IsSupported;
				if (flag)
				{
					break;
				}
			}
			IsContainingSupportedLicenses = flag;
			if (this.LicenseListChanged != null)
			{
				this.LicenseListChanged(this, e);
			}
		}

		protected abstract void SetLicenceOptions(ITLicenseInfo licenseInfo);

		public override void UpdateLicense(ITLicenseInfo licenseInfo)
		{
			ExtractLicenseInfo(licenseInfo);
		}

		/// <summary>
		/// Asks config for the usage and maximum of each row's LicenseItem, and skips the row when
		/// usage is -1. The page counts as busted when any usage exceeds a maximum other than -1:
		/// 12 over 10 counts, while 5 with a maximum of -1 does not. The busted check also runs for
		/// non-numeric rows, even though their Update ignores the values.
		/// </summary>
		public override void UpdateLicenseUsage(IBOSystemConfiguration config)
		{
			bool flag = false;
			foreach (LicenseOption licenseOption in LicenseList)
			{
				int num = config.GetLicenseItemUsage(licenseOption.LicenseItem);
				int num2 = config.GetLicenseItemMaxUsage(licenseOption.LicenseItem);
				if (num != -1)
				{
					licenseOption.Update(num, num2);
					if (num > num2 && num2 != -1)
					{
						flag = true;
					}
				}
			}
			IsLicenseLimitBusted = flag;
		}

		/// <summary>
		/// Null info leaves the current list as it is. Otherwise the list is cleared before the
		/// subclass adds its rows, so rows never pile up across updates; the new rows show no usage
		/// until UpdateLicenseUsage runs again.
		/// </summary>
		private void ExtractLicenseInfo(Lantedor.Sentinel.Common.Interfaces.License.ITLicenseInfo licenseInfo)
		{
			if (licenseInfo != null)
			{
				LicenseList.Clear();
				SetLicenceOptions(licenseInfo);
			}
		}
	}
}
