/*
 * Accumulates per-rule read and hit counts from one or more query result batches into a single
 * report table and computes footer totals. RenameColumn gives the incoming ReadsHitsStatsPerRule
 * columns the names that MergeRows and the footer sums use. MergeRows keeps m_bufferedRules
 * mapping each rule id to its row in Data, so a rule arriving in several batches ends up as one
 * row with its counts added together. InitializeDataTable empties that map when the table is
 * rebuilt, and PostProcess writes a single footer row of column sums.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Lantedor.Sentinel.Common.DataSet;
using Lantedor.Synergis.Windows.Data;

namespace Lantedor.Synergis.Reporting.AutoVu
{
    public class ReadsHitsPerZoneReportResult : AutoVuStatsReportResult
    {
        /// <summary>
        /// Maps rule id to the row already added to Data; the references belong to the current data
        /// table, which is why InitializeDataTable clears the map.
        /// </summary>
        private readonly Dictionary<Guid, DataRow> m_bufferedRules = new Dictionary<Guid, DataRow>();

        protected override void InitializeFooterTable()
        {
            // Footer columns are double-typed and named after the ExtendedData footer members, the
            // same names PostProcess writes to.
            DataColumn dataColumn = new DataColumn(nameof(ExtendedData.FooterTotalReadCount), typeof(double));
            FooterData.Columns.Add(dataColumn);
            dataColumn = new DataColumn(nameof(ExtendedData.FooterTotalHitCount), typeof(double));
            FooterData.Columns.Add(dataColumn);
            dataColumn = new DataColumn(nameof(ExtendedData.FooterTotalEnforcedHitsCount), typeof(double));
            FooterData.Columns.Add(dataColumn);
            dataColumn = new DataColumn(nameof(ExtendedData.FooterTotalNotEnforcedHitsCount), typeof(double));
            FooterData.Columns.Add(dataColumn);
            dataColumn = new DataColumn(nameof(ExtendedData.FooterTotalRejectedHitsCount), typeof(double));
            FooterData.Columns.Add(dataColumn);
        }

        public override void PostProcess()
        {
            // Clearing first keeps exactly one footer row even when PostProcess runs more than
            // once.
            FooterData.Rows.Clear();
            DataRow row = FooterData.NewRow();
            DataTable dataTable = Data;
            if (dataTable != null && dataTable.Rows.Count > 0)
            {
                // The Compute expressions rely on the names given by RenameColumn; for example
                // rows with ReadCount 3 and 5 give a footer read total of 8.
                row[nameof(ExtendedData.FooterTotalReadCount)] = dataTable.Compute("Sum(ReadCount)", null);
                row[nameof(ExtendedData.FooterTotalHitCount)] = dataTable.Compute("Sum(HitCount)", null);
                row[nameof(ExtendedData.FooterTotalEnforcedHitsCount)] = dataTable.Compute("Sum(EnforcedHitsCount)", null);
                row[nameof(ExtendedData.FooterTotalNotEnforcedHitsCount)] = dataTable.Compute("Sum(NotEnforcedHitsCount)", null);
                row[nameof(ExtendedData.FooterTotalRejectedHitsCount)] = dataTable.Compute("Sum(RejectedHitsCount)", null);
            }
            else
            {
                // With no table or no rows, every total is set to zero.
                row[nameof(ExtendedData.FooterTotalReadCount)] = 0;
                row[nameof(ExtendedData.FooterTotalHitCount)] = 0;
                row[nameof(ExtendedData.FooterTotalEnforcedHitsCount)] = 0;
                row[nameof(ExtendedData.FooterTotalNotEnforcedHitsCount)] = 0;
                row[nameof(ExtendedData.FooterTotalRejectedHitsCount)] = 0;
            }
            FooterData.Rows.Add(row);
            FooterDataView.Refresh();
        }

        protected override void RenameColumn(DataTable dataTable, DataColumn dataColumn)
        {
            if (dataTable == null)
                throw new ArgumentNullException("dataTable");

            // Only columns of the ReadsHitsStatsPerRule table are handled; columns of any other
            // table type keep their names.
            if (dataTable is AutoVuDataSet.ReadsHitsStatsPerRuleDataTable dt)
            {
                if (dataColumn == dt.RuleIdColumn)
                {
                    // The rule id is exposed under the name ZoneGuid.
                    dataColumn.ColumnName = "ZoneGuid";
                }
                else if (dataColumn == dt.NbReadsColumn)
                {
                    dataColumn.ColumnName = "ReadCount";
                }
                else if (dataColumn == dt.NbHitsColumn)
                {
                    dataColumn.ColumnName = "HitCount";
                }
                else if (dataColumn == dt.NbHitsEnforcedColumn)
                {
                    dataColumn.ColumnName = "EnforcedHitsCount";
                }
                else if (dataColumn == dt.NbHitsNotEnforcedColumn)
                {
                    dataColumn.ColumnName = "NotEnforcedHitsCount";
                }
                else if (dataColumn == dt.NbHitsRejectedColumn)
                {
                    dataColumn.ColumnName = "RejectedHitsCount";
                }
                else
                {
                    // Columns with no mapping here fall back to the base renaming.
                    base.RenameColumn(dataTable, dataColumn);
                }
            }
        }

        public override void InitializeDataTable()
        {
            // Row references from the previous table are dropped before the base rebuilds it.
            m_bufferedRules.Clear();
            base.InitializeDataTable();
        }

        protected override void MergeRows(DataTable dt)
        {
            try
            {
                // The flag is raised for the whole merge and lowered in finally together with
                // InvalidateDataView, so an exception mid-merge still resets it and refreshes the
                // view.
                m_isMergingRows = true;
                DataTable data = Data;
                foreach (AutoVuDataSet.ReadsHitsStatsPerRuleRow row in dt.Rows)
                {
                    var ruleId = row.RuleId;
                    // A rule already seen gets its counts added: 10 reads in one batch and 4 in
                    // the next leave one row with ReadCount 14.
                    if (m_bufferedRules.ContainsKey(ruleId))
                    {
                        var itemRow = m_bufferedRules[ruleId];
                        AddCountToDataRow(itemRow, "ReadCount", row.NbReads);
                        AddCountToDataRow(itemRow, "HitCount", row.NbHits);
                        AddCountToDataRow(itemRow, "EnforcedHitsCount", row.NbHitsEnforced);
                        AddCountToDataRow(itemRow, "NotEnforcedHitsCount", row.NbHitsNotEnforced);
                        AddCountToDataRow(itemRow, "RejectedHitsCount", row.NbHitsRejected);
                    }
                    else
                    {
                        // A new rule is copied through its value array, which assumes Data has the
                        // same column order as the incoming table.
                        var addedRow = data.Rows.Add(row.ItemArray);
                        m_bufferedRules.Add(ruleId, addedRow);
                    }
                }
            }
            finally
            {
                m_isMergingRows = false;
                InvalidateDataView();
            }
        }

        private static void AddCountToDataRow(DataRow row, string fieldName, int value)
        {
            // The stored count is read as int and the sum written back in place.
            var currentValue = (int)row[fieldName];
            row[fieldName] = currentValue + value;
        }
    }
}
