using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Windows;
using Lantedor.Synergis.Windows.Data.Criterias;
using System.Windows;
using System.Xml.Serialization;

namespace Lantedor.Platform.Windows.Controls.Filters
{
	[XmlRoot]
	public class NumericCriteria : Criteria
	{
		[XmlAttribute()]
		public double From
		{
			get
			{
				return (double)GetValue(FromProperty);
			}
			set
			{
				SetValue(FromProperty, value);
			}
		}

		[XmlAttribute()]
		public double To
		{
			get
			{
				return (double)GetValue(ToProperty);
			}
			set
			{
				SetValue(ToProperty, value);
			}
		}

		[XmlAttribute()]
		public bool IsFromChecked
		{
			get
			{
				return (bool)GetValue(IsFromCheckedProperty);
			}
			set
			{
				SetValue(IsFromCheckedProperty, value);
			}
		}

		[XmlAttribute()]
		public bool IsToChecked
		{
			get
			{
				return (bool)GetValue(IsToCheckedProperty);
			}
			set
			{
				SetValue(IsToCheckedProperty, value);
			}
		}

		public static readonly DependencyProperty FromProperty = DependencyProperty.Register("From",
																 typeof(double),
																 typeof(NumericCriteria),
																 new PropertyMetadata(OnPropertyChanged));

		public static readonly DependencyProperty ToProperty = DependencyProperty.Register("To",
															   typeof(double),
															   typeof(NumericCriteria),
															   new PropertyMetadata(OnPropertyChanged));

		public static readonly DependencyProperty IsFromCheckedProperty = DependencyProperty.Register("IsFromChecked",
																		  typeof(bool),
																		  typeof(NumericCriteria),
																		  new PropertyMetadata(true, OnPropertyChanged));

		public static readonly DependencyProperty IsToCheckedProperty = DependencyProperty.Register("IsToChecked",
																		typeof(bool),
																		typeof(NumericCriteria),
																		new PropertyMetadata(false, OnPropertyChanged));

		/// <summary>
		/// Occurs when [property changed].
		/// </summary>
		public event PropertyChangedCallback PropertyChanged;

		/// <summary>
		/// Initializes a new instance of the <see cref="NumericCriteria"/> class.
		/// </summary>
		public NumericCriteria()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="NumericCriteria"/> class.
		/// </summary>
		/// <param name="dValueFrom">The d value from.</param>
		/// <param name="dValueTo">The d value to.</param>
		/// <param name="bFromChecked">if set to <c>true</c> [b from checked].</param>
		/// <param name="bToChecked">if set to <c>true</c> [b to checked].</param>
		public NumericCriteria(double dValueFrom, double dValueTo, bool bFromChecked, bool bToChecked)
		{
			From = dValueFrom;
			To = dValueTo;
			IsFromChecked = bFromChecked;
			IsToChecked = bToChecked;
		}

		/// <summary>
		/// This method returns a plain text representation of the criteria. Note that users should not 
		/// build criteria display text using the properties of the criteria (values, operator, etc.). Instead,
		/// users should leverage this method to obtain a translated display text.
		/// </summary>
		/// <param name="proxy">
		/// A valid datastore proxy instance. This must be the same proxy instance that would be used
		/// to perform the query.
		/// </param>
		/// <returns>The display text of the criteria.</returns>
		public override CriteriaSummary GetSummary(IDatastoreProxy proxy)
		{
			string strText = null;
			// If controlling a UI element, we need to dispatch to the UI thread, since we'll be accessing
			// UI members. It may be the case that this method is called from the background thread
			// from an existing query flow.
			Dispatcher.SafeInvoke(delegate

			{
				if (IsFromChecked && IsToChecked)
				{
					strText = string.Format(TLanguage.GetString(7329), From, To);
				}
				else if (IsFromChecked)
				{
					strText = TLanguage.GetString(771) + " " + From;
				}
				else if (IsToChecked)
				{
					strText = TLanguage.GetString(773) + " " + To;
				}
			});

			if (!string.IsNullOrEmpty(strText))
			{
				return new CriteriaSummary(strText);
			}
			else
			{
				return base.GetSummary(proxy);
			}
		}

		private static void OnPropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			NumericCriteria criteria = sender as NumericCriteria;
			if (criteria != null)
			{
				// If we hooked a callback, notify subscribers
				if (criteria.PropertyChanged != null)
				{
					criteria.PropertyChanged(sender as DependencyObject, e);
				}
			}
		}
	}
}
