using Lantedor.Platform.Common;
using Lantedor.Platform.Windows.Controls.Filters;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Interfaces.Fields;
using Lantedor.Synergis.Windows.Data.Criterias;
using System.Linq;
using System.Windows;
using System.Xml.Serialization;

namespace Lantedor.Synergis.Reporting.AutoVu.Filters
{
  [XmlRoot]
  public class PlateCriteria : Criteria
  {
    #region Public Properties
    ////**********************************************************
    /// <summary>
    /// Gets or sets a value indicating if plate number is a partial plate number.
    /// </summary>
    [XmlAttribute]
    public bool IsPartial { get; set; }

    ////**********************************************************
    /// <summary>
    /// Gets or sets the search term.
    /// </summary>
    [XmlAttribute]
    public string Plate { get; set; }
    #endregion

    #region Public Methods
    ////**********************************************************
    /// <summary>
    /// Creates a new instance of the <see cref="PlateCriteria"/> class.
    /// </summary>
    public PlateCriteria()
    {
    }

    ////**********************************************************
    /// <summary>
    /// Creates a new instance of the <see cref="PlateCriteria"/> class.
    /// </summary>
    /// <param name="plate">Search term.</param>
    /// <param name="isPartial">Is search a partial plate number.</param>
    public PlateCriteria(string plate, bool isPartial)
    {
      Plate = plate;
      IsPartial = isPartial;
    }

    ////**********************************************************
    /// <summary>
    /// Initializes this criteria based on fields.
    /// </summary>
    /// <param name="proxy">Proxy to the datastore.</param>
    /// <param name="fieldName">Name of the field that is to change.</param>
    /// <param name="value">The value to assign.</param>
    /// <param name="fields">The fields that defines the values of all the relevant fields.</param>
    public override void InitializeFromFields(
        Synergis.Common.Interfaces.DatastoreProxy.IDatastoreProxy proxy,
        string fieldName,
        object value,
        FieldsCollection fields)
    {
      base.InitializeFromFields(proxy, fieldName, value, fields);
      if (value is string)
      {
        Plate = (string)value;
      }
    }

    ////**********************************************************
    /// <summary>
    /// Gets a summary of the criteria.
    /// </summary>
    /// <param name="proxy">Proxy to the datastore.</param>
    /// <returns>A summary of the criteria.</returns>
    public override CriteriaSummary GetSummary(Synergis.Common.Interfaces.DatastoreProxy.IDatastoreProxy proxy)
    {
      string summary = string.Empty;

      if (IsPartial)
      {
        summary = TLanguage.GetString(7276) + " ";
      }

      summary += Plate;

      return new CriteriaSummary(summary);
    }

    #endregion
  }

  public partial class PlateFilter : FilterBase
  {
    #region Public Properties
    ////**********************************************************
    /// <summary>
    /// Identifies the <see cref="IsPartial"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty IsPartialProperty = DependencyProperty.Register(
        "IsPartial",
        typeof(bool),
        typeof(PlateFilter),
        new PropertyMetadata(false, OnPropertyIsPartialChanged)
    );

    ////**********************************************************
    /// <summary>
    /// Identifies the <see cref="Plate"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty PlateProperty = DependencyProperty.Register(
        "Plate",
        typeof(string),
        typeof(PlateFilter),
        new PropertyMetadata(string.Empty, OnPropertyPlateChanged)
    );

    /// <summary>
    /// Gets or sets a value indicating if the plate number is a partial plate number.
    /// </summary>
    public bool IsPartial
    {
      get { return (bool)GetValue(IsPartialProperty); }
      set { SetValue(IsPartialProperty, value); }
    }

    /// <summary>
    /// Gets or sets the search term.
    /// </summary>
    public string Plate
    {
      get { return (string)GetValue(PlateProperty); }
      set { SetValue(PlateProperty, value); }
    }

    #endregion

    #region Member Variables
    private PlateCriteria m_criteria = new PlateCriteria();
    #endregion

    #region Constructors
    ////**********************************************************
    /// <summary>
    /// Creates a new instance of the PlateFilter class.
    /// </summary>
    public PlateFilter()
    {
      InitializeComponent();
    }
    #endregion

    #region Public Methods
    ////**********************************************************
    /// <summary>
    /// Reset filter contents without triggering a ValueChanged event.
    /// </summary>
    public override void Reset()
    {
      Plate = string.Empty;
      IsPartial = true;
    }

    ////**********************************************************
    /// <summary>
    /// Initializes the value of the filter with whatever operations are needed.
    /// </summary>
    protected override void InitializeValue()
    {
      base.InitializeValue();

      if (Value is PlateCriteria)
      {
        m_criteria = (PlateCriteria)Value;

        Plate = m_criteria.Plate;
        IsPartial = m_criteria.IsPartial;
      }
      ValidateState();
    }

    ////**********************************************************
    /// <summary>
    /// Handles the changed event.
    /// </summary>
    protected void OnIsPartialChanged()
    {
      m_criteria.IsPartial = IsPartial;
      OnValueChanged();
    }

    ////**********************************************************
    /// <summary>
    /// Handles the changed event.
    /// </summary>
    protected void OnPlateChanged()
    {
      m_criteria.Plate = Plate;
      OnValueChanged();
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

    ////**********************************************************
    /// <summary>
    /// Checks whether the filter is in a valid state.
    /// </summary>
    protected override void ValidateState()
    {
      var criteria = Value as PlateCriteria;
      IsStateValid = criteria != null && !string.IsNullOrEmpty(criteria.Plate);
    }

    ////**********************************************************
    /// <summary>
    /// Updates the summary of the filter based on its criteria.
    /// </summary>
    protected override void UpdateSummary()
    {
      if (string.IsNullOrEmpty(Plate))
      {
        Summary = TLanguage.GetString(5712);
        return;
      }

      if (m_criteria != null)
      {
        CriteriaSummary summary = m_criteria.GetSummary(Proxy);
        if (summary != null)
        {
          Summary = summary.Values.First();
        }
      }
    }

    #endregion

    #region Private Events Methods
    ////**********************************************************
    /// <summary>
    /// Private static Dependency Property managed centrally for IsPartial changed.
    /// </summary>
    /// <param name="d">Filter that changed.</param>
    /// <param name="e">Event args.</param>
    private static void OnPropertyIsPartialChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      PlateFilter filter = d as PlateFilter;
      if (filter != null)
      {
        filter.OnIsPartialChanged();
      }
    }

    ////**********************************************************
    /// <summary>
    /// Private static Dependency Property managed centrally for Plate changed.
    /// </summary>
    /// <param name="d">Filter that changed.</param>
    /// <param name="e">Event args.</param>
    private static void OnPropertyPlateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      PlateFilter filter = d as PlateFilter;
      if (filter != null)
      {
        filter.OnPlateChanged();
      }
    }

    #endregion
  }
}
