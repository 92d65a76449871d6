namespace Lantedor.Synergis.Windows.Data.Fields
{
  #region Using Directives

  using Lantedor.Synergis.Common.Enumerations;
  using System;
  using Lantedor.Windows.Controls;
  using Lantedor.Sentinel.Resources;


  #endregion

  /// <summary>
  /// Text conversion mode (used by <c>IConvertible.ToString()</c>).
  /// </summary>
  public enum ConversionMode
  {
    /// <summary>No conversion.</summary>
    None,

    /// <summary>Convert to printing.</summary>
    Printing,

    /// <summary>Convert to exporting.</summary>
    Exporting
  }

  /// <summary>
  /// Represents the format of the report.
  /// </summary>
  public enum ReportExportFormat
  {
    /// <summary>
    /// The PDF format.
    /// </summary>
    [Enumeration(ResourceId = 2275)] //Adobe PDF
    Pdf,

    /// <summary>
    /// The ExcelExport format.
    /// </summary>
    [Enumeration(ResourceId = 2276)] //Excel
    Excel
  };
}
