using Lantedor.Platform.Common;
using Lantedor.Platform.Windows.Controls.Filters;
using System;
using System.Windows;
using System.Xml.Serialization;

namespace Lantedor.Synergis.Reporting.AutoVu.Filters
{
  public partial class SpecificTimeFilter : FilterBase
  {
    #region Public Properties
    ////**********************************************************
    /// <summary>
    /// Identifies the <see cref="SpecificTime"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty SpecificTimeProperty = DependencyProperty.Register(
        "SpecificTime",
        typeof(DateTime),
        typeof(SpecificTimeFilter),
        new PropertyMetadata(DateTime.Now, OnPropertyAnyChanged)
    );

    ////**********************************************************
    /// <summary>
    /// Identifies the <see cref="IsNow"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty IsNowProperty = DependencyProperty.Register(
        "IsNow",
        typeof(bool),
        typeof(SpecificTimeFilter),
        new PropertyMetadata(true, OnPropertyAnyChanged)
    );

    /// <summary>
    /// Gets or sets whether the "Now" option is selected
    /// </summary>
    public bool IsNow
    {
      get { return (bool)GetValue(IsNowProperty); }
      set { SetValue(IsNowProperty, value); }
    }

    ////**********************************************************
    /// <summary>
    /// Gets or sets the selected DateTime
    /// </summary>
    public DateTime SpecificTime
    {
      get { return (DateTime)GetValue(SpecificTimeProperty); }
      set { SetValue(SpecificTimeProperty, value); }
    }

    #endregion

    #region Member Variables
    private SpecificTimeCriteria m_criteria = new SpecificTimeCriteria();
    #endregion

    #region Constructors
    ////**********************************************************
    /// <summary>
    /// Initializes a new instance of the SpecificTimeFilter class.
    /// </summary>
    public SpecificTimeFilter()
    {
      InitializeComponent();
    }

    #endregion

    #region Public Events Methods
    ////**********************************************************
    /// <summary>
    /// DependencyProperty managed event handler for any property changes
    /// </summary>
    /// <param name="d">Dependency property obejct</param>
    /// <param name="e">Event args</param>
    private static void OnPropertyAnyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      SpecificTimeFilter filter = d as SpecificTimeFilter;
      if (filter != null)
      {
        filter.OnAnyChanged();
      }
    }

    ////**********************************************************
    /// <summary>
    /// Handles any changes for the properties
    /// </summary>
    protected void OnAnyChanged()
    {
      m_criteria.SpecificTime = this.SpecificTime;
      m_criteria.IsNow = this.IsNow;
      OnValueChanged();
    }

    #endregion

    #region Public
    ////**********************************************************
    /// <summary>
    /// Reset filter contents without triggering a ValueChanged event.
    /// </summary>
    public override void Reset()
    {
      SpecificTime = DateTime.Now;
      IsNow = true;
    }

    ////**********************************************************
    /// <summary>
    /// Initializes the value of the filter with whatever operations are needed.
    /// </summary>
    protected override void InitializeValue()
    {
      base.InitializeValue();

      if (Value is SpecificTimeCriteria)
      {
        m_criteria = (SpecificTimeCriteria)Value;

        bool isNow = m_criteria.IsNow;
        SpecificTime = m_criteria.SpecificTime;
        IsNow = isNow;
      }
      ValidateState();
    }

    ////**********************************************************
    /// <summary>
    /// Updates the <see cref="FilterBase.Value"/> member
    /// based on the controls state.
    /// </summary>
    protected override void RefreshValue()
    {
      base.RefreshValue();
      Value = m_criteria;
    }

    #endregion
  }
}
