/*
 * Builds a parking inventory comparison report from plate reads. Merged read tables first get
 * their image columns synchronized, their columns renamed, and derived zone, row, arrival and
 * edit-flag columns added. Once PostProcess sees AllDataCollected, CompareInventories pairs reads
 * across two inventory indexes by plate, labels them Added, Removed, Moved or NoAction, and fills
 * a one-row footer of totals. An image loader and an image export manager are both created from
 * the factory in the constructor and share one registered image set. The loader is cleared at
 * report start and reloaded after sorting, the export manager fills images for printing, and both
 * are disposed with this result.
 */
namespace Lantedor.Synergis.Reporting.AutoVu
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Diagnostics;
    using System.Linq;
    using System.Text;
    using Lantedor.Epsilon.Common.Interfaces.Reporting;
    using Lantedor.Sentinel.Common.DataSet;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.AutoVu;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.Synergis.Common.Interfaces.Reporting;
    using Lantedor.Synergis.Reporting.AutoVu.Exporting;
    using Lantedor.Synergis.Reporting.AutoVu.LazyImageLoading.Factories;
    using Lantedor.Synergis.Windows.Data.Fields;
    using Lantedor.Threading.Tasks;
    
    public class InventoryReportResult : AutoVuStatsReportResult, ILazyImageLoadReportResult, ILazyImageLoadReportResultData
    {
        /// <summary>
        /// Gets or sets whether all the data was collected and the inventories can be compared.
        /// </summary>
        public bool AllDataCollected { get; set; }

        /// <summary>
        /// Read through Report on every access, so it follows the report's current export setting
        /// rather than a value captured at construction.
        /// </summary>
        public bool IsFullExport => Report.IsExportFullReport;
        /// <summary>
        /// Created by the same factory as ImageLoader and given the same image set; in this class
        /// it is used for print conversion and disposal.
        /// </summary>
        protected readonly ILprImageExportManager m_imageExportManager;

        #region Protected

        /// <summary>
        /// Handles destroying this instance.
        /// </summary>
        /// <param name="disposing">True if we're disposing, false if we're finalizing.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The handler is detached before the loader is disposed, so the loader keeps no
                // delegate pointing back at this result.
                ImageLoader.DataIsMergingChanged -= OnIsMergingChanged;
                ((IDisposable)ImageLoader).Dispose();
                m_imageExportManager.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <inheritdoc/>
        protected override void OnReportStarted(object sender, EventArgs eventArgs)
        {
            base.OnReportStarted(sender, eventArgs);
            // Loads still pending from before the new run are cleared after the base start
            // handling has run.
            ImageLoader.ClearPendingLoads();
        }
        #endregion

        #region ReportResultBase Members

        public override void InitializeDataTable()
        {
            base.InitializeDataTable();

            // Clear the footer row
            FooterData.Rows.Clear();
            // The footer view is refreshed so it shows the emptied footer until CompareInventories
            // adds the new totals row.
            FooterDataView.Refresh();
        }

        public override bool MergeResult(DataTable dataTable)
        {
            if (dataTable != null)
            {
                // Only the typed reads table has the full-size and thumbnail image column pairs;
                // any other table skips the image sync and goes straight to the base merge.
                var readsDataTable = dataTable as AutoVuDataSet.ReadsDataTable;
                if (readsDataTable != null)
                {
                    // Each full-size image column is synchronized with its thumbnail column, for
                    // the plate, context and overview-or-tire images, before the rows reach the
                    // base merge.
                    AutoVuReportHelper.SynchronizeImagesRows(dataTable, readsDataTable.LprImageColumn, readsDataTable.LprThumbnailImageColumn);
                    AutoVuReportHelper.SynchronizeImagesRows(dataTable, readsDataTable.ContextImageColumn, readsDataTable.ContextThumbnailImageColumn);
                    AutoVuReportHelper.SynchronizeImagesRows(dataTable, readsDataTable.OverviewOrTireImageColumn, readsDataTable.OverviewOrTireThumbnailImageColumn);
                }

                AutoVuReportHelper.AppendCustomColumns(readsDataTable);
            }

            return base.MergeResult(dataTable);
        }

        public ILazyImageLoader ImageLoader { get; private set; }

        /// <summary>
        /// Both arguments are required; the factory builds the image loader and the export manager
        /// against this result and the given report fields.
        /// </summary>
        public InventoryReportResult(ILprImageLoaderFactory imageLoaderFactory, IFieldCollection reportFields)
        {
            Guard.ArgumentNotNull(imageLoaderFactory, nameof(imageLoaderFactory));
            Guard.ArgumentNotNull(reportFields, nameof(reportFields));

            ImageLoader = imageLoaderFactory.CreateImageLoader(this, reportFields);
            m_imageExportManager = imageLoaderFactory.CreateExportManager(this, reportFields);

            ImageLoader.DataIsMergingChanged += OnIsMergingChanged;

            // The loader and the export manager register the same set, named PlateRead1 with the
            // plate and context image columns, so displayed and exported images come from the same
            // columns.
            ImageLoader.RegisterImageSet("PlateRead1", "LprPlateImage", "LprContextImage");
            m_imageExportManager.RegisterImageSet("PlateRead1", "LprPlateImage", "LprContextImage");
        }

        /// <summary>
        /// Sorts the data for this report result.
        /// </summary>
        public override void ApplySorting()
        {
            base.ApplySorting();
            // Sorting changes which rows fall in the visible range, so that range is reloaded
            // afterwards; the task is started and not awaited.
            ImageLoader.ReloadCurrentRangeAsync().FireAndForget();
        }

        protected override void ConvertRowsForPrinting(IList<RowConversion> rows, ReportPrintSettings settings)
        {
            base.ConvertRowsForPrinting(rows, settings);

            // Unlike the reload after sorting, this image task is waited on with WaitSilent. Full
            // or reduced images are chosen by the print settings.
            m_imageExportManager.SetImagesAsync(rows, settings.PrintFullImages).WaitSilent();
        }

        /// <summary>
        /// Pairs reads from two inventories by RowKey and labels each surviving row with an action.
        /// First it splits rows by InventoryIndex into two dictionaries, dropping duplicate keys
        /// and any third index, then orients them so startInventory holds the higher index and
        /// endInventory the lower. It then counts manual entries and removals and deletes manually
        /// removed reads unless excluded. Finally it assigns actions, deletes filtered-out rows and
        /// the lower-index row of each matched pair, and writes the footer totals.
        /// </summary>
        private void CompareInventories()
        {
            try
            {
                var table = Data;
                // Both flags stay set for the whole comparison and are cleared in the finally
                // block, even when a cast or lookup below throws.
                IsProcessingData = true;
                m_isMergingRows = true;
                var filter = (InventoryReportFilter)Report.Filter;

                // Create a list of actions that would pass the filter.
                // This will allow us to shrink the dataset a bit.
                var filteredActionTypes = new List<MlpiAction>();

                // The Action column is added before any row is labeled; its values are written in
                // the labeling loop below.
                var actionColumn = InsertColumn(table, nameof(IColumnIdentifiers.Action), typeof(MlpiAction));

                // With a comparison inventory, only the actions it selects are shown and counted;
                // any other action sends its row to deletion.
                if (filter.Comparison != null)
                {
                    filteredActionTypes = new List<MlpiAction>(filter.Comparison.Actions);
                }
                else
                {
                    // If the inventory is not comparing, we need to alert all because all are considered unmatched.
                    filteredActionTypes.AddRange(Enum.GetValues(typeof(MlpiAction)).Cast<MlpiAction>());
                }

                var queryManualRemovedOnly = false;
                bool isUntaggedReads = filter.Source.SourceType == InventorySourceType.UntaggedReads;

                if (filter.AdvancedCriterias != null)
                {
                    queryManualRemovedOnly = filter.AdvancedCriterias.QueryManuallyRemovedOnly;
                }

                // One counter per MlpiAction value, indexed by the action's numeric value.
                int[] summaryCount = new int[Enum.GetValues(typeof(MlpiAction)).Length];

                var manualEntries = 0;
                var manualRemovals = 0;
                // The count is taken before any deletion; it sizes both dictionaries and triggers
                // the single-row case below.
                var totalRows = table.Rows.Count;

                // reads list are used to track reads and detect matches (potentially associated with an update action).
                var startReads = new Dictionary<RowKey, DataRow>(totalRows / 2);
                var endReads = new Dictionary<RowKey, DataRow>(totalRows / 2);

                int startInventoryIndex = 0;
                var endInventoryIndex = 0;

                if (totalRows > 0)
                {
                    // The first row's InventoryIndex, read as a short, defines the start side of
                    // the split.
                    startInventoryIndex = (short)table.Rows[0]["InventoryIndex"];

                    // Process all rows and sort them in 2 dictionaries.
                    foreach (DataRow row in table.Rows)
                    {
                        var inventoryIndex = (short)row["InventoryIndex"];
                        var key = new RowKey(row);

                        if (inventoryIndex == startInventoryIndex)
                        {
                            if (!startReads.ContainsKey(key))
                            {
                                startReads.Add(key, row);
                            }
                            else
                            {
                                // Drop duplicates, they cannot be compared.
                                row.Delete();
                            }
                        }
                        else
                        {
                            // Zero means no second index has been seen yet. The first differing
                            // index becomes the end side, and rows of any further index fall to
                            // the delete branch below.
                            if (endInventoryIndex == 0)
                            {
                                endInventoryIndex = inventoryIndex;
                            }

                            if (!endReads.ContainsKey(key) && inventoryIndex == endInventoryIndex)
                            {
                                endReads.Add(key, row);
                            }
                            else
                            {
                                // Drop duplicates, they cannot be compared.
                                row.Delete();
                            }
                        }
                    }

                    // Rows marked by Delete are removed from the table here, so later loops see
                    // only the kept rows.
                    table.AcceptChanges();

                    // With a single row, the other inventory index is taken from the filter.
                    if (totalRows == 1 && filter.Source != null && filter.Comparison != null)
                    {
                        // Example: one row with index 3, Source 3 and Comparison 5 gives end index
                        // 5. Since 3 < 5, the row's dictionary becomes endInventory and the row is
                        // labeled Removed. With Comparison 1, endInventory stays empty and the row
                        // gets no action.
                        endInventoryIndex = startInventoryIndex == filter.Source.Inventory ? filter.Comparison.Inventory : filter.Source.Inventory;
                    }
                }

                Dictionary<RowKey, DataRow> startInventory, endInventory;

                // After this choice startInventory holds the higher inventory index's reads and
                // endInventory the lower's, whatever order rows arrived in. When only one positive
                // index was seen, endInventory is the empty one.
                if (startInventoryIndex < endInventoryIndex)
                {
                    startInventory = endReads;
                    endInventory = startReads;
                }
                else
                {
                    startInventory = startReads;
                    endInventory = endReads;
                }

                var allDictionaries = new List<Dictionary<RowKey, DataRow>>
                {
                    endInventory,
                    startInventory
                };

                // Manual counts come from the higher-index reads only, or from every table row
                // when the source is untagged reads.
                IEnumerable source = startInventory.Values;

                if (isUntaggedReads)
                {
                    // Do NOT use distinct, all reads are unique in a single inventory (by definition).
                    source = table.Rows;
                }

                // Manual entry/removal metrics depend on the query manually removed value but needs to be computed prior to removal.
                foreach (DataRow r in source)
                {
                    if ((bool)r["IsManualEntry"])
                    {
                        manualEntries++;
                    }

                    if ((bool)r["IsManuallyRemoved"])
                    {
                        manualRemovals++;
                    }
                }

                // Manually removed reads are taken out of both dictionaries and the table, so they
                // play no part in matching. They stay when only manual removals are queried or the
                // source is untagged reads.
                if (queryManualRemovedOnly == false && isUntaggedReads == false)
                {
                    // Delete matching manual removals in both dictionaries.
                    foreach (Dictionary<RowKey, DataRow> inventory in allDictionaries)
                    {
                        // The loop walks a snapshot of the values while entries are removed from
                        // the dictionary itself.
                        DataRow[] rowsArray = inventory.Values.ToArray();
                        foreach (DataRow r in rowsArray)
                        {
                            if ((bool)r["IsManuallyRemoved"])
                            {
                                // A fresh RowKey finds the row's own entry because keys compare by
                                // plate and state, not by reference.
                                inventory.Remove(new RowKey(r));
                                r.Delete();
                            }
                        }
                    }

                    table.AcceptChanges();
                }

                var elapsedTimeCol = table.Columns["ElapsedTime"];
                var duplicates = new HashSet<DataRow>();

                foreach (DataRow r in table.Rows)
                {
                    var rKey = new RowKey(r);

                    // previousRead is the lower-index read with this key and currentRead the
                    // higher-index one; either is null when that side lacks the plate.
                    endInventory.TryGetValue(rKey, out DataRow previousRead);
                    startInventory.TryGetValue(rKey, out DataRow currentRead);
                    MlpiAction? action = null;

                    // With no lower-index reads at all nothing can be compared, so the row gets a
                    // null action and is neither counted nor filtered out.
                    if (endInventory.Count == 0)
                    {
                        // No match, inventory is empty so this is a nomatch
                        r[actionColumn] = DBNull.Value;
                    }
                    else if (previousRead != null && currentRead == null)
                    {
                        // This means leaving
                        action = MlpiAction.Removed;
                        r[actionColumn] = action.Value;

                        // Should not be able to know if vehicle was in at start
                        r[elapsedTimeCol] = 0;
                    }
                    else if (previousRead == null && currentRead != null)
                    {
                        // Only the higher-index inventory has this plate.
                        action = MlpiAction.Added;
                        r[actionColumn] = action.Value;
                    }
                    else
                    {
                        // Both reads exist.
                        duplicates.Add(previousRead);

                        // This branch runs once for each row of a matched pair, because both rows
                        // share the key. Each time, the lower-index row is queued for deletion and
                        // cleared, and the label goes on the higher-index row, so a pair's action
                        // is counted twice.
                        previousRead[actionColumn] = DBNull.Value;

                        // Zone and row are joined as zone|row, for example A|3, so a change in
                        // either one counts as a different spot.
                        var zoneRow1 = (string)previousRead["MlpiZoneName"] + "|" + (string)previousRead["MlpiRowName"];
                        var zoneRow2 = (string)currentRead["MlpiZoneName"] + "|" + (string)currentRead["MlpiRowName"];

                        if (zoneRow1 == zoneRow2)
                        {
                            // Same spot even if not same Lane keep authentic moment the spot was filled
                            var elapsedSeconds = (int)currentRead[elapsedTimeCol];
                            var previousTimestamp = (DateTime)previousRead["EventTimestamp"];
                            var timeSinceArrivalSeconds = (int)(((DateTime)currentRead["EventTimestamp"] - previousTimestamp).TotalSeconds);

                            // Example: reads at 10:00:00 and 10:30:00 are 1800 s apart. A current
                            // ElapsedTime of 1800 leaves 0, so the read is NoAction; an
                            // ElapsedTime of 600 leaves 1200, so it is Moved.
                            if ((timeSinceArrivalSeconds - elapsedSeconds > 2)) // Potential parking maneuver
                            {
                                action = MlpiAction.Moved;
                                currentRead[actionColumn] = action.Value;
                            }
                            else // Starting the inventory, ignore as a move
                            {
                                action = MlpiAction.NoAction;
                                currentRead[actionColumn] = action.Value;
                            }
                        }
                        else // Different spot, report as move
                        {
                            action = MlpiAction.Moved;
                            currentRead[actionColumn] = action.Value;
                        }
                    }

                    if (action != null)
                    {
                        // An action outside the filter's list queues the row for deletion;
                        // otherwise its counter goes up once for this visit of the loop.
                        if (!filteredActionTypes.Contains(action.Value))
                        {
                            // Don't display this action.
                            duplicates.Add(r);
                        }
                        else
                        {
                            summaryCount[(int)action]++;
                        }
                    }
                }

                // Remove duplicates from the table.
                foreach (DataRow row in duplicates)
                {
                    // Deletion waits until labeling ends because pair rows are still looked up
                    // through the dictionaries during the loop; the HashSet holds a row once even
                    // when both branches queue it.
                    row.Delete();
                }

                table.AcceptChanges();

                // Refreshed after AcceptChanges so the view shows the trimmed table.
                DataView.Refresh();

                DataRow summaryRow = FooterData.NewRow();

                // The actions are summed up relative to the moves as pair. That is two entries with one being positive and the other negative.
                // Except that this detection is less than perfect and has some problem so we decided to count only the positive amount and
                // divide the integer value by 2 to make as if we sum up pairs. See Mantis #939.
                summaryRow["FooterTotalAdded"] = summaryCount[(int)MlpiAction.Added];
                summaryRow["FooterTotalRemoved"] = summaryCount[(int)MlpiAction.Removed];
                // Example: one vehicle that moved is visited twice, so its Moved count is 2 and
                // the footer shows 1; Added and Removed rows are visited once each.
                summaryRow["FooterTotalMoved"] = summaryCount[(int)MlpiAction.Moved] / 2;
                summaryRow["FooterManualEntries"] = manualEntries;
                summaryRow["FooterTotalManuallyRemoved"] = manualRemovals;

                // Any earlier totals row is cleared first, so the footer ends with exactly one
                // row.
                FooterData.Rows.Clear();
                FooterData.Rows.Add(summaryRow);
                FooterDataView.Refresh();
            }
            finally
            {
                m_isMergingRows = false;
                IsProcessingData = false;
            }
        }
        #endregion

        #region Private Members

        /// <summary>
        /// Calls are compiled only into DEBUG builds. It builds one text line per row with index,
        /// plate, state, zone, row, action, arrival, elapsed seconds and timestamp, and marks rows
        /// found in toRemove with X.
        /// </summary>
        [Conditional("DEBUG")]
        private void TraceRows(string title, DataRowCollection rows, HashSet<DataRow> toRemove)
        {
            var sb = new StringBuilder();
            foreach (DataRow r in rows)
            {
                var remove = toRemove.Contains(r);
                if (sb.Length > 0)
                {
                    sb.Append(Environment.NewLine);
                }

                var action = string.Empty;
                if (r["Action"] != DBNull.Value)
                {
                    action = ((MlpiAction)r["Action"]).ToString();
                }

                var arrival = string.Empty;
                if (r["Arrival"] != DBNull.Value)
                {
                    arrival = ((DateTime)r["Arrival"]).ToString("yyyy-MM-dd hh:mm:ss.fff");
                }

                sb.AppendFormat("{0}: {1}, {2}, {3}, {4}, {5,-9}, {6}, {7}s, {8}{9}", r["InventoryIndex"], ((PlateRead)r["PlateRead1"]).Plate.Value, r["LprPlateState"], r["MlpiZoneName"], r["MlpiRowName"], action, arrival, r["ElapsedTime"], ((DateTime)r["EventTimestamp"]).ToString("yyyy-MM-dd hh:mm:ss.fff"), remove ? ", X" : "");
            }
        }

        /// <summary>
        /// Initializes the footer table.
        /// </summary>
        protected override void InitializeFooterTable()
        {
            // These names must match the ones CompareInventories writes into the totals row;
            // FooterManualEntries is typed double while the other four are long.
            var dataTable = new DataColumn("FooterTotalAdded", typeof(long));
            FooterData.Columns.Add(dataTable);

            dataTable = new DataColumn("FooterTotalRemoved", typeof(long));
            FooterData.Columns.Add(dataTable);

            dataTable = new DataColumn("FooterTotalMoved", typeof(long));
            FooterData.Columns.Add(dataTable);

            dataTable = new DataColumn("FooterTotalManuallyRemoved", typeof(long));
            FooterData.Columns.Add(dataTable);

            dataTable = new DataColumn("FooterManualEntries", typeof(double));
            FooterData.Columns.Add(dataTable);
        }

        /// <summary>
        /// Renames the columns.
        /// </summary>
        /// <param name="dataTable">The data table.</param>
        /// <param name="dataColumn">The actual column.</param>
        protected override void RenameColumn(DataTable dataTable, DataColumn dataColumn)
        {
            if (dataTable == null)
            {
                throw new ArgumentNullException(nameof(dataTable));
            }

            // Tables other than the typed reads table keep the base naming.
            var typedTable = dataTable as AutoVuDataSet.ReadsDataTable;

            if (typedTable == null)
            {
                base.RenameColumn(dataTable, dataColumn);
                return;
            }

            var columnName = dataColumn.ColumnName;

            // LotGuid and ElapsedTime are names MergeAssociatedColumns switches on, so these two
            // renames decide which derived columns are built.
            if (columnName == typedTable.LotIdColumn.ColumnName)
            {
                dataColumn.ColumnName = "LotGuid";
                return;
            }

            if (columnName == typedTable.TimeSpanParkedColumn.ColumnName)
            {
                dataColumn.ColumnName = "ElapsedTime";
                return;
            }

            // Every other reads column is named by the shared helper.
            AutoVuReportHelper.RenameColumn(typedTable, dataColumn);
        }

        /// <summary>
        /// Merges the associated columns of a data column.
        /// </summary>
        /// <param name="dataTable">The data table.</param>
        /// <param name="dataColumn">The data column.</param>
        /// <returns>True if we should merge other columns.</returns>
        protected override bool MergeAssociatedColumns(DataTable dataTable, DataColumn dataColumn)
        {
            if (dataColumn == null)
            {
                throw new ArgumentNullException(nameof(dataColumn));
            }

            var columnName = dataColumn.ColumnName;

            switch (columnName)
            {
                // Zone and row names come from the rule entity named by LprRuleGuid: this column's
                // lot Guid is looked up in the rule's locations, and the first two tokens give
                // zone and row. Rows lacking a Guid rule, a known rule, a Guid lot or two tokens
                // are left unset.
                case "LotGuid":
                    {
                        var rowName = InsertColumn(dataTable, nameof(IColumnIdentifiers.MlpiRowName), typeof(string));
                        var zoneName = InsertColumn(dataTable, nameof(IColumnIdentifiers.MlpiZoneName), typeof(string));
                        

                        foreach (DataRow r in dataTable.Rows)
                        {
                            var ruleGuid = r["LprRuleGuid"];
                            if (ruleGuid is Guid)
                            {
                                var ruleGuidValue = (Guid)ruleGuid;
                                var mlpiRule = Proxy.EntityManager.GetEntity<IBOLprMlpiRule>(ruleGuidValue);

                                if (mlpiRule != null)
                                {
                                    var value = r[dataColumn.Ordinal];
                                    if (value is Guid)
                                    {
                                        var guidValue = (Guid)value;
                                        if (mlpiRule.Locations.TryGetLocation(guidValue, out var location) && location.Tokens.Count > 1)
                                        {
                                            // The FixedLPR will always have 2 tokens
                                            r[zoneName] = location.Tokens[0];
                                            r[rowName] = location.Tokens[1];
                                        }
                                    }
                                }
                            }
                        }

                        break;
                    }

                case "ElapsedTime":
                    {
                        // Arrival is EventTimestamp minus ElapsedTime seconds, for rows with a
                        // positive InventoryIndex only. For example, 10:30:00 with 1800 gives
                        // 10:00:00.
                        var timestampCol = InsertColumn(dataTable, nameof(IColumnIdentifiers.Arrival), typeof(DateTime));

                        foreach (DataRow r in dataTable.Rows)
                        {
                            var inventoryIndex = r["InventoryIndex"];
                            if (inventoryIndex is short && (short)inventoryIndex > 0)
                            {
                                var value = r["EventTimestamp"];
                                if (value is DateTime)
                                {
                                    var eventTimeStamp = (DateTime)value;
                                    value = r[dataColumn];
                                    if (value is int)
                                    {
                                        var interval = TimeSpan.FromSeconds((int)value);
                                        r[timestampCol] = eventTimeStamp - interval;
                                    }
                                }
                            }
                        }

                        break;
                    }

                case "ProcessedFlag":
                    {
                        // Each flag is a bit test on the integer, so WasManuallyRemoved alone sets
                        // IsManuallyRemoved whatever other bits are set. Non-integer values leave
                        // both unset, and CompareInventories later reads IsManuallyRemoved.
                        var isEditedColumn = InsertColumn(dataTable, nameof(IColumnIdentifiers.IsEdited), typeof(bool));
                        var isManuallyRemovedColumn = InsertColumn(dataTable, nameof(IColumnIdentifiers.IsManuallyRemoved), typeof(bool));

                        foreach (DataRow r in dataTable.Rows)
                        {
                            var value = r[dataColumn];
                            if (value is int intValue)
                            {
                                r[isEditedColumn] = (intValue & (int)ReadProcessedFlags.WasEdited) == (int)ReadProcessedFlags.WasEdited;
                                r[isManuallyRemovedColumn] = (intValue & (int)ReadProcessedFlags.WasManuallyRemoved) == (int)ReadProcessedFlags.WasManuallyRemoved;
                            }
                        }

                        break;
                    }

                default:
                    // Names not handled here go to the base, and its return value is passed
                    // through; the three handled cases return true.
                    return base.MergeAssociatedColumns(dataTable, dataColumn);
            }

            return true;
        }

        /// <summary>
        /// Adds a post-processing step.
        /// </summary>
        public override void PostProcess()
        {
            // The flag is cleared before comparing, so each time AllDataCollected is set gives one
            // comparison, even if PostProcess is called again or the comparison throws.
            if (AllDataCollected)
            {
                AllDataCollected = false;

                CompareInventories();
            }
        }
        #endregion

        /// <summary>
        /// Explicit interface member that hands the base DataView to the image-loading side.
        /// </summary>
        ICollectionView ILazyImageLoadReportResultData.DataView => DataView;

        /// <summary>
        /// Dictionary key over a read row, built from LprPlate and LprPlateState; it reads the
        /// row's values on every access rather than copying them.
        /// </summary>
        private sealed class RowKey
        {
            private readonly DataRow m_row;

            public string Plate => (string)m_row["LprPlate"];

            public string PlateState
            {
                get
                {
                    var value = m_row["LprPlateState"];
                    // A non-string state such as DBNull becomes null, which matches another null
                    // state or an empty or dash state on the other key.
                    return value is string ? (string)value : null;
                }
            }

            public RowKey(DataRow row)
            {
                m_row = row;
            }

            public override bool Equals(object obj)
            {
                var row = obj as RowKey;
                if (row == null)
                {
                    return false;
                }

                // An empty or dash state on either side matches any state. For example, ABC123
                // with QC equals ABC123 with a dash, while ABC123 with QC and ABC123 with ON
                // differ.
                if (row.Plate == Plate && (row.PlateState == PlateState || PlateState == string.Empty || PlateState == "-" || row.PlateState == string.Empty || row.PlateState == "-"))
                {
                    return true;
                }

                return false;
            }

            /// <summary>
            /// Hashing on the plate alone keeps keys that Equals treats as equal, such as a dash
            /// state against a real one, in the same bucket.
            /// </summary>
            public override int GetHashCode()
            {
                // Ignore the state for the reference reads and assume the plate only (with high risk for collisions).
                return Plate.GetHashCode();
            }
        }
    }
}
