/*
 * Holds the inventory report's filter criteria as XML-serializable properties, each bound to a
 * filter editor with a display order. InventoryReport.Execute reads them to build its reads query;
 * only Source is required.
 */
#region

using Lantedor.Synergis.Reporting.AutoVu.Filters;
using Lantedor.Synergis.Reporting.Filters;
using System.Xml.Serialization;

#endregion

namespace Lantedor.Synergis.Reporting.AutoVu
{
   [XmlRoot]
   public class InventoryReportFilter : AutoVuStatsReportFilter
   {
      #region Properties

      /// <summary>
      /// Source is never written as a nil XML element and must be present for Execute to build a
      /// query.
      /// </summary>
      [XmlElement(IsNullable = false)]
      [ReportFilter(2045, true, typeof(InventorySourceFilter))]
      public InventorySourceCriteria Source { get; set; }

      [XmlElement(IsNullable = true)]
      [ReportFilter(4838, false, typeof(InventoryComparisonFilter), 10)]
      public InventoryComparisonCriteria Comparison { get; set; }

      [XmlElement(IsNullable = true)]
      [ReportFilter(1971, false, typeof(InventoryLocationFilter), 20)]
      public InventoryLocationCriteria Location { get; set; }

      [XmlElement(IsNullable = true)]
      [ReportFilter(4365, false, typeof(PlateFilter), 30)]
      public PlateCriteria Plate { get; set; }

      [XmlElement(IsNullable = true)]
      [ReportFilter(3925, false, typeof(MlpiAdvancedSearchFilter), 40)]
      public MlpiAdvancedSearchCriteria AdvancedCriterias { get; set; }
      #endregion

      #region Custom Ctor
      /// <summary>
      /// Builds a new instance of ReportFilter.
      /// </summary>
      public InventoryReportFilter()
      {
         // Set here so a new filter always has a source, making Execute build a query with the
         // default criteria.
         Source = new InventorySourceCriteria();
      }
      #endregion
   }
}
