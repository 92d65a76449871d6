/*
 * Builds and runs an inventory report over license plate reads for a parking rule's inventories,
 * then lets the user remove reads from the report or the database. Execute turns the
 * InventoryReportFilter into a ReadsReportQuery: it picks inventory indexes, a padded time range,
 * plates, lots and the manually removed flag, then starts the query asynchronously and keeps the
 * cookie. Returned read tables are merged into an InventoryReportResult, whose AllDataCollected
 * flag is false while the query runs and true once OnCompleted fires. Report fields come from
 * BuildField or the base report. The remove command checks each selected row with CanRemoveRead
 * before any removal.
 */
#region

using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.LicensePlateManagement.Common.Enumerations;
using Lantedor.LicensePlateManagement.DataSet;
using Lantedor.LicensePlateManagement.DataSet.ReportQuery;
using Lantedor.LicensePlateManagement.Resources.Images;
using Lantedor.Platform.Interfaces.LicensePlateManagement;
using Lantedor.Sentinel.Common.DataSet;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Common.Interfaces.Reporting;
using Lantedor.Synergis.Common.Interfaces.XmlBusinessObject;
using Lantedor.Synergis.Reporting.AutoVu.Converters;
using Lantedor.Synergis.Reporting.AutoVu.Filters;
using Lantedor.Synergis.Reporting.AutoVu.LazyImageLoading.Factories;
using Lantedor.Synergis.Reporting.Filters;
using Lantedor.Synergis.Reporting.Templates;
using Lantedor.Synergis.Routables.Actions;
using Lantedor.Synergis.Windows.Data.Converters;
using Lantedor.Synergis.Windows.Data.Fields;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using MessageBoxImage=Lantedor.Windows.Controls.EmoMessageBoxImage;
using MessageBoxInput=Lantedor.Windows.Controls.EmoMessageBoxInput;
using WorkspaceMessageBox=Lantedor.Platform.Windows.Controls.WorkspaceMessageBox;
using MessageBoxResult=Lantedor.Windows.Controls.EmoMessageBoxResult;
using Images = Lantedor.Sentinel.Common.Enumerations.Images;
#endregion

namespace Lantedor.Synergis.Reporting.AutoVu
{
   /// <summary>
   /// Drills down on external system entities and derives its query, fields and removal rules from
   /// AutoVuStatsReport.
   /// </summary>
   [DrillDown(EntityType.ExternalSystem)]
   [FeatureAvailability("64436af5-fefd-42f4-a618-9d6c8c564d99")]
   [PrivilegeSecurity("e949531f-58ae-432d-b7f5-48b9defa2a62")]
   [ReportPageLayout(PageLayout.Standard)]
   [ExportFullReport(true)]
   [Report(
      "{E20964CC-2C6C-41b2-AC36-687310683EDB}",
      4813,
      "{789E8929-5211-47bc-B834-2F27513D332C}",
      Images.SmallImage.MlpiInventory,
      LargeImage.MlpiInventoryReport,
      3670,
      7052,
      TechnologyType.AutoVu)]
   public sealed class InventoryReport : AutoVuStatsReport
   {
      /// <summary>
      /// Field and column names shared by BuildField, InsertDefaultFields and the row lookups in
      /// CanRemoveRead.
      /// </summary>
      public const string Action = "Action";
      public const string Arrival = "Arrival";
      public const string ElapsedTime = "ElapsedTime";
      public const string MlpiZoneName = "MlpiZoneName";
      public const string MlpiRowName = "MlpiRowName";
      public const string InventoryIndex = "InventoryIndex";
      public const string TimeSpanParked = "TimeSpanParked";
      public const string IsEdited = "IsEdited";
      public const string IsManuallyRemoved = "IsManuallyRemoved";

      /// <summary>
      /// Footer field names, added to FooterFields by InsertFooterFields rather than to the row
      /// fields.
      /// </summary>
      public const string FooterTotalAdded = "FooterTotalAdded";
      public const string FooterTotalRemoved = "FooterTotalRemoved";
      public const string FooterTotalMoved = "FooterTotalMoved";
      public const string FooterManualEntries = "FooterManualEntries";
      public const string FooterTotalManuallyRemoved = "FooterTotalManuallyRemoved";
      /// <summary>
      /// Inventory index that Execute adds to the query when the source type is UntaggedReads.
      /// </summary>
      internal const short UntaggedReadsIndex = 0;

      /// <summary>
      /// Margin added before an inventory's start and after its end so reads close to the
      /// boundaries fall inside the query range.
      /// </summary>
      private readonly TimeSpan QueryOffset = TimeSpan.FromMinutes(5);

      protected override bool SupportsImages => true;

      /// <summary>
      /// Creates a field based on its name.
      /// </summary>
      /// <param name="workspace">The workspace</param>
      /// <param name="fieldName">The name of the field</param>
      /// <returns>The field for this name, null if no field is found.</returns>
      public static Field BuildField(IWorkspace workspace, string fieldName)
      {
         #region Switch

         // Stays null for any name not handled below, which tells CreateField to fall back to the
         // base report's field.
         Field field = null;
         switch (fieldName)
         {
            case Action:
               field = new Field(Action, typeof(MlpiAction), true, 4839, "MlpiActionDataTemplate");
               field.PrintValueConverter = new MlpiActionToTextConverter();
               break;

            case Arrival:
               // Arrival gets a date-time template and the same UTC-to-string converter for both
               // display and print.
               var dataTemplate = new GenericReportingDataTemplate<DateTimeTemplateCtl>(workspace, Arrival);
               field = new Field(Arrival, typeof(DateTime), true, 4840, dataTemplate);
               field.DisplayValueConverter = field.PrintValueConverter = new UtcTimeToStringConverter(workspace, Arrival);
               break;

            case ElapsedTime:
               field = new Field(ElapsedTime, typeof(int), true, 4841);
               field.DisplayValueConverter = field.PrintValueConverter = new MlpiElapsedTimeConverter();
               break;

            case MlpiZoneName:
               field = new Field(MlpiZoneName, typeof(string), true, 4842);
               break;

            case MlpiRowName:
               field = new Field(MlpiRowName, typeof(string), true, 4843);
               break;

            case IsEdited:
               field = ReportHelper.BuildBooleanField(IsEdited, true, 4844);
               break;

            case IsManuallyRemoved:
               field = ReportHelper.BuildBooleanField(IsManuallyRemoved, true, 4845);
               break;

            case InventoryIndex:
               field = new Field(InventoryIndex, typeof(Int32), true, 10898);
               break;
         }

         #endregion

         return field;
      }

      /// <summary>
      /// Creates the field for the given field name.
      /// </summary>
      /// <param name="fieldName">Name of the field to be created.</param>
      /// <returns>The field</returns>
      public override IField CreateField(string fieldName)
      {
         // Report-specific fields take precedence; only unknown names reach base.CreateField.
         var field = BuildField(Workspace, fieldName);
         if (field != null)
            return field;

         return base.CreateField(fieldName);
      }

      /// <summary>
      /// Executes this instance.
      /// </summary>
      public override void Execute()
      {
         base.Execute();

         var filter = Filter as InventoryReportFilter;
         var result = Result as InventoryReportResult;
         var query = ReportQuery as ReadsReportQuery;

         // Reset before the query starts; OnCompleted sets it back to true.
         result.AllDataCollected = false;

         IBOLprMlpiRule boRule;
         // These defaults only survive when no valid rule is found, leaving the range from Now to
         // Now.
         var queryFromTime = DateTime.Now;
         var queryToTime = DateTime.Now;

         if (filter.Source != null)
         {
            var criteria = filter.Source;
            boRule = Proxy.EntityManager.GetEntity<IBOLprMlpiRule>(criteria.MlpiRule);
            // Only a rule with an owning master role, the lot manager used below, leads to
            // inventory and entity criteria being added.
            if (boRule != null && boRule.Owners.MasterRole != Guid.Empty)
            {
               var latestInventory = GetLatestInventory(boRule);
               IMlpiInventory specifiedInventory = null;
               switch (criteria.SourceType)
               {
                  case InventorySourceType.Latest:
                     specifiedInventory = latestInventory;
                     break;

                  case InventorySourceType.Specific:
                     // If the inventory id is not found, specifiedInventory stays null and the
                     // else branch below picks the time range.
                     boRule.Inventories.TryGetInventory(criteria.Inventory, out specifiedInventory);
                     break;

                  case InventorySourceType.UntaggedReads:
                     // Untagged reads leave specifiedInventory null, so their range runs from the
                     // latest inventory's end to now.
                     query.InventoryIndexes.Add(UntaggedReadsIndex);
                     break;
               }

               query.AddEntityToQuery(criteria.MlpiRule, EntityType.MlpiRule);
               query.AddEntityToQuery(boRule.Owners.MasterRole, EntityType.MlpiLotManager);

               if (specifiedInventory != null)
               {
                  query.InventoryIndexes.Add(specifiedInventory.Id);
                  var queryTime = specifiedInventory.StartDate;
                  // Subtracting QueryOffset from DateTime.MinValue would throw
                  // ArgumentOutOfRangeException, so an unset start date is replaced by a fixed
                  // early date.
                  if (queryTime == DateTime.MinValue)
                     queryTime = new DateTime(1900, 1, 1);
                  // Example: an inventory from 10:00 to 11:00 gives a range from 09:55 up to
                  // 11:05.
                  queryFromTime = queryTime - QueryOffset;
                  queryToTime = specifiedInventory.EndDate + QueryOffset;
               }
               else
               {
                  // Without an inventory to bound it, the range covers reads since the latest
                  // completed inventory ended, or all reads when there is none.
                  if (latestInventory != null)
                     queryFromTime = latestInventory.EndDate;
                  else
                     queryFromTime = DateTime.MinValue;

                  queryToTime = DateTime.UtcNow;
               }
            }

            if (filter.Plate != null)
            {
               query.Plates.Add(filter.Plate.Plate);
               query.PartialMatchPlates = filter.Plate.IsPartial;
            }

            if (filter.Comparison != null)
            {
               // The comparison inventory only widens the range and adds its index; it never
               // narrows the source range.
               var inventoryId = filter.Comparison.Inventory;

               IMlpiInventory compInventory;
               if (boRule != null && boRule.Inventories.TryGetInventory(inventoryId, out compInventory))
               {
                  query.InventoryIndexes.Add(inventoryId);
                  var startDate = compInventory.StartDate - QueryOffset;
                  // Example: a source range 09:55 to 11:05 with a comparison inventory from 08:00
                  // to 08:30 becomes 07:55 to 11:05.
                  if (startDate < queryFromTime)
                     queryFromTime = startDate;

                  var endDate = compInventory.EndDate + QueryOffset;
                  if (endDate > queryToTime)
                     queryToTime = endDate;
               }
            }

            if (filter.Location != null)
               foreach (var lotId in filter.Location.Locations)
                  query.LotIds.Add(lotId);

            // Images are not fetched with the query; the result gets a ReadsImageLoaderFactory to
            // load them later.
            query.RetrieveImagesOptions = RetrieveImagesOptions.None;

            if (filter.AdvancedCriterias != null)
            {
               var advancedCriteria = filter.AdvancedCriterias;
               query.ManuallyRemovedReads = advancedCriteria.QueryManuallyRemovedOnly;
            }
            else
            {
               // Null leaves the manually removed criterion unset on the query.
               query.ManuallyRemovedReads = null;
            }

            // The start is inclusive and the end exclusive, so a read exactly at queryToTime is
            // left out.
            query.TimeRange = new DataRange<DateTime>(queryFromTime, FieldRangeType.Inclusive, queryToTime,
               FieldRangeType.Exclusive);

            // The query runs asynchronously; its results arrive through MergeQueryResult and
            // completion through OnCompleted.
            Cookie = Proxy.ReportManager.BeginReportQuery(query, Timeout);
         }
      }

      /// <summary>
      /// Obtains the field with the given name. If the field is a base report field, it returns it.
      /// Otherwise, if it is a additional report fields, it first checks if the field is in the collection 
      /// of fields, otherwise, it builds the field and inserts it in the field collection.
      /// </summary>
      /// <param name="fieldName">The reporting field name.</param>
      /// <returns>The field corresponding to the given name.</returns>
      public override IField GetField(string fieldName)
      {
         IField field;

         // Fields already known to the base collection are returned as they are, without inserting
         // them again.
         if (base.ContainsField(fieldName))
         {
            field = base.GetField(fieldName);
         }
         else
         {
            // LprRuleName is built here with a fixed caption instead of a resource number; any
            // field found this way is inserted so later lookups hit the branch above.
            field = fieldName == "LprRuleName" ? new Field(fieldName, typeof (string), true, "Parking") : base.GetField(fieldName);
            if (field != null)
               InsertField(field);
         }

         return field;
      }

      /// <summary>
      /// Determines if a read is removable.
      /// </summary>
      /// <param name="rows">the data rows.</param>
      /// <returns>True if ALL selected rows can be removed, false if none or some cannot.</returns>
      private bool CanRemoveRead(IEnumerable<DataRow> rows)
      {
         // If there are no selected rows, then the removal doesn't apply...
         if (rows == null)
            return false;

         // Every row must pass all checks; one failing row makes the whole selection
         // non-removable.
         foreach (var row in rows)
         {
            // If the row is not attached to a table, then it's un-removable...
            if (row.RowState == DataRowState.Detached)
               return false;

            // Bit 32 of ProcessedFlag blocks removal, as does any row whose inventory index is not
            // 0.
            var processedFlag = (int) row["ProcessedFlag"];
            var inventory = Convert.ToInt16(row[InventoryIndex]);
            var monitorImportOrEdit = (processedFlag & 32) == 32; // 0x0020
            var isInventoryToMonitorCurrent = inventory == 0;
            // The ModifyDeleteInventoryReads privilege must also be granted, and it is checked
            // again for each row.
            var hasRestriction =
               Proxy.SecurityManager.IsPrivilegeGranted(Privilege.ModifyDeleteInventoryReads);

            // If the inventory isn't current, we can't remove the read...
            if (monitorImportOrEdit || !isInventoryToMonitorCurrent || !hasRestriction)
               return false;
         }

         // An empty selection reaches this line and returns true.
         return true;
      }

      /// <summary>
      /// Creates a new instance of ReportFilter.
      /// </summary>
      /// <returns>The filter.</returns>
      protected override ReportFilterBase CreateReportFilter()
      {
         return new InventoryReportFilter();
      }

      /// <summary>
      /// Creates the report result.
      /// </summary>
      /// <returns>The report result.</returns>
      protected override ReportResultBase CreateReportResult()
      {
         // The result receives the current Fields collection and a loader factory that fetches
         // images that the query does not retrieve.
         return new InventoryReportResult(new ReadsImageLoaderFactory(Workspace),
            Fields);
      }

      /// <summary> 
      /// Creates a new ReportQuery from the given criteria. 
      /// </summary> 
      /// <returns>The query.</returns> 
      protected override IQuery CreateReportQuery()
      {
         // Execute fills this query and casts ReportQuery back to ReadsReportQuery.
         return new ReadsReportQuery(false);
      }

      /// <summary>
      /// Gets the latest inventory.
      /// </summary>
      /// <param name="boRule">The business object rule.</param>
      /// <returns>The latest inventory.</returns>
      private static IMlpiInventory GetLatestInventory(IBOLprMlpiRule boRule)
      {
         var externalSystem = boRule.Owners.MasterRole;
         // Keeps only completed, non-partial inventories of the rule's master role and takes the
         // one with the latest EndDate, or null if none qualify.
         IMlpiInventory latestInventory = boRule.Inventories.
            Where(inventory => inventory.ExternalSystemId == externalSystem &&
            inventory.InventoryStatus == InventoryStatus.Completed &&
            inventory.IsPartial == false).OrderBy(inventory => inventory.EndDate).LastOrDefault();

         return latestInventory;
      }

      /// <summary>
      /// Inserts the default fields into fields.
      /// </summary>
      protected override void InsertDefaultFields()
      {
         // Sets the default column order; the named constants go through BuildField through
         // CreateField.
         InsertField("EventTimestamp", false);
         InsertField("LprPlate");
         InsertField("LprPlateState");
         InsertField("LprPlateImage", false, true);
         InsertField("LprContextImage", false, true);
         InsertField("LprRuleName", false);
         InsertField(MlpiZoneName);
         InsertField(MlpiRowName);
         InsertField(Action);
         InsertField(Arrival);
         InsertField(ElapsedTime);
         InsertField("IsManualEntry");
         InsertField("PatrollerName", false);
         InsertField(IsEdited, false);
         InsertField(IsManuallyRemoved, false);
         InsertField(InventoryIndex);

         // Footer fields are set up together with the default fields.
         InsertFooterFields();
      }

      private void InsertFooterFields()
      {
         // Added, removed, moved and manually removed totals are stored as long; manual entries
         // are stored as double.
         IField field = new Field(FooterTotalAdded, typeof(long), true, 4832);
         FooterFields.Add(field);

         field = new Field(FooterTotalRemoved, typeof(long), true, 4833);
         FooterFields.Add(field);

         field = new Field(FooterTotalMoved, typeof(long), true, 10897);
         FooterFields.Add(field);

         field = new Field(FooterTotalManuallyRemoved, typeof(long), true, 4834);
         FooterFields.Add(field);

         field = new Field(FooterManualEntries, typeof(double), true, 4835);
         FooterFields.Add(field);
      }

      protected override void MergeQueryResult(ReportQueryResultReceivedEventArgs e)
      {
         // The result is cast directly, so a payload that is not an AutoVuDataSet throws
         // InvalidCastException.
         var queryResult = (AutoVuDataSet)e.Result;
         if (queryResult.Reads != null)
         {
            Result.MergeResult(queryResult.Reads);
            // The read table is disposed after merging, so its rows must already be copied into
            // Result.
            queryResult.Reads.Dispose();
         }
      }

      /// <summary>
      /// This method will remove the read from the database, but doesn't verify if the
      /// current user has permission to do so.
      /// </summary>
      /// <param name="row"></param>
      private void RemoveRead(DataRow row)
      {
         if (row == null)
            return;

         // These columns must exist with these exact types, or the casts throw.
         var readId = (Guid)row["LprReadId"];
         var ruleGuid = (Guid)row["LprRuleGuid"];
         var lotGuid = (Guid)row["LotGuid"];
         var plateNumber = (string)row["LprPlate"];
         var plateState = (string)row["LprPlateState"];
         var timestamp = (DateTime)row["EventTimestamp"];

         // Removal is sent as a ModifyMlpiRead action with Delete; if the action or the rule
         // cannot be obtained, the method returns without doing anything.
         var action = ActionBuilder.Build(ActionType.ModifyMlpiRead) as ModifyMlpiReadAction;
         if (action == null)
            return;

         var mlpiRule = Proxy.EntityManager.GetEntity<IBOLprMlpiRule>(ruleGuid);
         if (mlpiRule == null)
            return;

         action.ReadId = readId;
         action.PlateNumber = plateNumber;
         action.PlateState = plateState;
         action.OriginalTimestamp = timestamp;
         action.ReadAction = MlpiReadAction.Delete;
         // The lot is the action's recipient, while the action itself is sent through the rule's
         // master role entity below.
         action.Recipient = lotGuid;

         var lotManager = Proxy.EntityManager.GetEntity<IBORole>(mlpiRule.Owners.MasterRole);
         // If the lot manager entity is not found, nothing is sent.
         lotManager?.SendAction(action);
      }

      #region Reports handlers
      protected override void OnCompleted(ReportCompletedEventArg e)
      {
         // AllDataCollected is used to know when to start lazy loading
         ((InventoryReportResult)Result).AllDataCollected = true;

         base.OnCompleted(e);
      }

      protected override void OnCommandRemoveCanExecute(object sender, ReportCommandCanExecuteEventArgs e)
      {
         // The base handler is only consulted when every selected row passes CanRemoveRead.
         e.CanExecute = CanRemoveRead(e.SelectedRows);

         if (e.CanExecute)
            base.OnCommandRemoveCanExecute(sender, e);
      }

      protected override void OnCommandRemoveExecuted(object sender, ReportCommandExecutedEventArgs e)
      {
         // Database removal needs both qualifying rows and RemoveResultsFromReport; the
         // report-only base removal needs just the privilege.
         var hasQualifyingRows = CanRemoveRead(e.SelectedRows);
         var hasPrivileges = Proxy.SecurityManager.IsPrivilegeGranted(Privilege.RemoveResultsFromReport);

         if (e.SelectedRows.Count > 0)
         {
            // Only the first selected row's plate is shown in the prompt, even when several rows
            // are selected.
            var row = e.SelectedRows[0];

            if (hasQualifyingRows && hasPrivileges)
            {
               var plate = row["LprPlate"] as string;
               // The prompt offers three choices; any answer other than OK or Yes removes nothing.
               var message = string.Format(TLanguage.GetString(4851), plate);
               var result = WorkspaceMessageBox.Show(message, string.Empty,
                  TLanguage.GetString(9647), TLanguage.GetString(1967), TLanguage.GetString(9648),
                  MessageBoxImage.Question, MessageBoxInput.All);

               // User selected remove from 'report'
               if (result.Input == MessageBoxInput.OK)
               {
                  Result.RemoveRows(e.SelectedRows);
               }
               // User selected remove from 'database'
               else if (result.Input == MessageBoxInput.Yes)
               {
                  // Each row gets its own delete action, and the rows stay in the report until
                  // results are refreshed.
                  foreach (var selectedRow in e.SelectedRows)
                     RemoveRead(selectedRow);
               }
            }
            else if (hasPrivileges)
            {
               // Rows that fail CanRemoveRead can still be removed from the report by the base
               // handler when the privilege is granted.
               base.OnCommandRemoveExecuted(sender, e);
            }
         }
      }
      #endregion
   }
}
