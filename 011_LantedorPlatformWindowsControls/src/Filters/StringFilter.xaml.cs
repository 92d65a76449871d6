/*
 * Lets the user type a text search and mirrors it into a StringCriteria that is exposed as the
 * filter's Value. Each change of TextSearch runs RefreshValue, which copies the text into the
 * criteria, reassigns Value, rebuilds the summary and then calls any callback supplied by a
 * StringFilterConfig. SetParameters reads a maximum length and a config type that set up the text
 * box. When a numeric config lists special characters, OnTextSearchKeyDown filters keystrokes,
 * using KeyHelper to turn each key into text that is compared with that list.
 */
using System.Windows;
using Lantedor.Windows.Controls;
using Lantedor.Sentinel.Resources;
using System;
using System.Windows.Input;
using Keyboard = System.Windows.Input.Keyboard;
using System.Collections.Generic;
using System.Windows.Threading;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Platform.Windows.Controls.Filters
{
	/// <summary>
	/// Interaction logic for StringFilter.xaml.
	/// </summary>
	public partial class StringFilter : FilterBase
	{
		#region Nested Types
		/// <summary>
		/// Signature of the callback a StringFilterConfig can supply; RefreshValue calls it with
		/// this filter and the current TextSearch after every refresh.
		/// </summary>
		public delegate void TextSearchChangedHandler(StringFilter filter, string textChanged);
		#endregion

		#region Private Properties

		/// <summary>
		/// The Text Search Change event.
		/// </summary>
		private TextSearchChangedHandler TextSearchChanged { get; set; }

		#endregion

		#region Dependency Properties

		/// <summary>
		/// The Text Search Dependency Property.
		/// </summary>
		public static readonly DependencyProperty TextSearchProperty = DependencyProperty.Register("TextSearch",
																	   typeof(string),
																	   typeof(StringFilter),
																	   new PropertyMetadata(string.Empty, OnPropertyTextSearchChanged));

		/// <summary>
		/// Gets or sets the text.
		/// </summary>
		/// <value>
		/// The text.
		/// </value>
		public string TextSearch
		{
			get
			{
				return (string)GetValue(TextSearchProperty);
			}
			set
			{
				SetValue(TextSearchProperty, value);
			}
		}
		#endregion

		/// <summary>
		/// Stays empty unless a numeric config that lists special characters is applied; while it
		/// is empty, OnTextSearchKeyDown filters no keys.
		/// </summary>
		private IList<string> m_specialCharactersAllowed = new List<string>();

		/// <summary>
		/// Reused criteria instance that RefreshValue writes the text into; InitializeValue may
		/// replace it with the criteria already held in Value.
		/// </summary>
		private StringCriteria m_stringSearch = new StringCriteria();

		public StringFilter()
		{
			InitializeComponent();
			// Focus is queued at idle priority, so it runs only after higher-priority dispatcher
			// work, such as loading and layout, has been processed.
			Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() => m_tbSearch.Focus()));
		}

		/// <summary>
		/// Resets this instance.
		/// </summary>
		public override void Reset()
		{
			// Reset default search parameters.
			TextSearch = string.Empty;
		}

		/// <summary>
		/// Sets the parameters.
		/// </summary>
		/// <param name="objParams">The obj params.</param>
		public override void SetParameters(params object[] objParams)
		{
			if (objParams == null)
			{
				return;
			}

			int nLen = objParams.Length;
			// Parameters are applied in order, so a later entry overrides an earlier MaxLength:
			// for (50, typeof(SomeConfig)) the config's MaxLength wins, which is Int32.MaxValue by
			// default.
			if (nLen > 0)
			{
				// Supports a maximum length and a filter configuration type
				for (int i = 0; i < nLen; i++)
				{
					// Maximum allowed size
					if (objParams[i] is int)
					{
						m_tbSearch.MaxLength = (int)objParams[i];
					}

					else if (objParams[i] is Type)
					{
						var configType = ((Type)objParams[i]);

						// Types that are not subclasses of StringFilterConfig are ignored,
						// including the abstract base itself; Activator.CreateInstance needs the
						// subclass to have a public parameterless constructor.
						if (configType.IsSubclassOf(typeof(StringFilterConfig)))
						{
							var filterConfig = (StringFilterConfig)Activator.CreateInstance(configType);
							m_tbSearch.AllowDrop = !filterConfig.IsNumeric;
							m_tbSearch.AllowSpaces = filterConfig.AllowSpaces;
							m_tbSearch.DataType = filterConfig.IsNumeric ? EmoDataType.Numeric : EmoDataType.String;

							// A numeric config that lists special characters switches the box to
							// string input so those characters can be typed; OnTextSearchKeyDown
							// then limits keystrokes to digits and the listed characters.
							if(filterConfig.IsNumeric
								&& filterConfig.SpecialCharactersAllowed != null
								&& filterConfig.SpecialCharactersAllowed.Count > 0)
							{
								 m_specialCharactersAllowed = filterConfig.SpecialCharactersAllowed;
								 m_tbSearch.DataType = EmoDataType.String; //string is to allow characters to be typed, EmoTextBox does the numeric validation
							}

							m_tbSearch.MaxLength = filterConfig.MaxLength;
							TextSearchChanged = filterConfig.TextSearchChangedCallback;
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
			if (Value is StringCriteria)
			{
				// Setting TextSearch from the adopted criteria fires the property callback, so
				// RefreshValue writes the text back into this same instance; if the text equals
				// the current TextSearch, no change callback fires and no refresh happens.
				m_stringSearch = Value as StringCriteria;
				TextSearch = m_stringSearch.Value;
			}
		}

		/// <summary>
		/// Called when [text search changed].
		/// </summary>
		protected void OnTextSearchChanged()
		{
			RefreshValue();
		}

		/// <summary>
		/// Refreshes the is empty.
		/// </summary>
		protected override void RefreshIsEmpty()
		{
			// A null or empty criteria value counts as empty.
			IsEmpty = string.IsNullOrEmpty(m_stringSearch.Value);
		}

		/// <summary>
		/// Refreshes the value.
		/// </summary>
		protected override void RefreshValue()
		{
			base.RefreshValue();
			m_stringSearch.Value = TextSearch;
			Value = m_stringSearch;
			UpdateSummary();
			OnValueChanged();
			// The callback runs last, after Value and Summary already reflect the new text.
			if(TextSearchChanged != null)
			{
				TextSearchChanged(this, TextSearch);
			}
		}

		/// <summary>
		/// Updates the summary.
		/// </summary>
		protected override void UpdateSummary()
		{
			// Empty text shows a localized placeholder summary instead of the text.
			if (string.IsNullOrEmpty(m_stringSearch.Value))
			{
				Summary = TLanguage.GetString(5712);
			}
			else
			{
				Summary = m_stringSearch.Value;
			}
		}

		/// <summary>
		/// Called when [text search property changed].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
		private static void OnPropertyTextSearchChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			StringFilter filter = sender as StringFilter;
			if (filter != null)
			{
				filter.OnTextSearchChanged();
			}
		}

		/// <summary>
		/// Called when [value changed].
		/// </summary>
		protected override void OnValueChanged()
		{
			base.OnValueChanged();
			UpdateSummary();
		}

    private void OnTextSearchKeyDown(object sender, KeyEventArgs e)
    {
      // Filtering applies only when special characters were configured and the box is in string
      // mode.
      if (m_tbSearch.DataType == EmoDataType.String
          && m_specialCharactersAllowed.Count > 0)
      {
        var keycode = KeyHelper.Instance.KeycodeToString(e.Key);
        var keycodeAllowed = m_specialCharactersAllowed.Contains(keycode);
        var isNumeric = KeyHelper.Instance.IsNumeric(keycode);

        // A key passes only if it maps to a digit or to a listed character and no modifier is
        // held, so Shift+8 is blocked even though 8 is a digit. Keys missing from KeyHelper's map
        // are compared by their enum name, so the period key matches only a list entry of
        // "OemPeriod".
        if ((!keycodeAllowed && !isNumeric) || Keyboard.Modifiers != ModifierKeys.None)
        {
          e.Handled = true;
        }
      }

      // Enter launches the report even when the check above has marked the key handled.
      if (e.Key == Key.Return)
      {
        OnLaunchReport();
      }
    }
  }

  /// <summary>
  /// Defines the settings of a string filter.
  /// </summary>
  public abstract class StringFilterConfig
  {
    /// <summary>
    /// The defaults describe a plain text search: spaces allowed, not numeric, no special
    /// characters, a length limit of Int32.MaxValue, contains mode and no callback; subclasses
    /// override only what differs.
    /// </summary>
    public virtual bool AllowSpaces
    {
      get
      {
        return true;
      }
    }

    public virtual bool IsNumeric
    {
      get
      {
        return false;
      }
    }

    public virtual IList<string> SpecialCharactersAllowed
    {
      get
      {
        return new List<string>();
      }
    }

    public virtual int MaxLength
    {
      get
      {
        return Int32.MaxValue;
      }
    }

    public virtual StringSearchMode SearchMode
    {
      get
      {
        return StringSearchMode.Contains;
      }
    }

    public virtual StringFilter.TextSearchChangedHandler TextSearchChangedCallback
    {
      get { return null; }
    }

    /// <summary>
    /// Maps the two supported modes to localized labels; any other mode yields null.
    /// </summary>
    public virtual string GeSearchModeText(StringSearchMode searchMode)
    {
      switch (searchMode)
      {
        case StringSearchMode.Begins:
          return TLanguage.GetString(1877);

        case StringSearchMode.Contains:
          return TLanguage.GetString(1878);

        default:
          return null;
      }
    }
  }

  /// <summary>
  /// Lazily created singleton that turns WPF keys into the strings compared against a config's
  /// special characters.
  /// </summary>
  internal sealed class KeyHelper
  {
    private static Dictionary<Key, string> m_keys;

    private static List<string> m_numericValues;

    private static KeyHelper m_instance;

    public static KeyHelper Instance
    {
      get
      {
        return m_instance ?? (m_instance = new KeyHelper());
      }
    }

    /// <summary>
    /// The constructor fills the static lookup tables, so they exist once Instance has been read.
    /// </summary>
    private KeyHelper()
    {
      InitializeKeysDictionary();
      InitializeNumericValuesDictionary();
    }

    public bool IsNumeric(string key)
    {
      return m_numericValues.Contains(key);
    }

    public string KeycodeToString(Key key)
    {
      // Digit, keypad digit and minus keys map to their characters, so D5 and NumPad5 both give
      // "5"; any other key falls back to its enum name.
      if (m_keys.ContainsKey(key))
      {
        return m_keys[key];
      }

      return key.ToString();
    }

    private static void InitializeKeysDictionary()
    {
      m_keys = new Dictionary<Key, string>();
      // Both minus keys map to "-", which is not in the numeric list, so they are accepted only
      // when a config lists "-".
      m_keys.Add(Key.Subtract, "-");
      m_keys.Add(Key.OemMinus, "-");
      m_keys.Add(Key.D0, "0");
      m_keys.Add(Key.NumPad0, "0");
      m_keys.Add(Key.D1, "1");
      m_keys.Add(Key.NumPad1, "1");
      m_keys.Add(Key.D2, "2");
      m_keys.Add(Key.NumPad2, "2");
      m_keys.Add(Key.D3, "3");
      m_keys.Add(Key.NumPad3, "3");
      m_keys.Add(Key.D4, "4");
      m_keys.Add(Key.NumPad4, "4");
      m_keys.Add(Key.D5, "5");
      m_keys.Add(Key.NumPad5, "5");
      m_keys.Add(Key.D6, "6");
      m_keys.Add(Key.NumPad6, "6");
      m_keys.Add(Key.D7, "7");
      m_keys.Add(Key.NumPad7, "7");
      m_keys.Add(Key.D8, "8");
      m_keys.Add(Key.NumPad8, "8");
      m_keys.Add(Key.D9, "9");
      m_keys.Add(Key.NumPad9, "9");
    }

    private static void InitializeNumericValuesDictionary()
    {
      m_numericValues = new List<string>();
      m_numericValues.Add("0");
      m_numericValues.Add("1");
      m_numericValues.Add("2");
      m_numericValues.Add("3");
      m_numericValues.Add("4");
      m_numericValues.Add("5");
      m_numericValues.Add("6");
      m_numericValues.Add("7");
      m_numericValues.Add("8");
      m_numericValues.Add("9");
    }
  }
}
