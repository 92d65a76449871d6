/*
 * Base for AutoVu reports: it caps query results, builds AutoVu-specific fields by name, inserts
 * the default and metadata columns, asks for a reason before running when the proxy requires one,
 * and handles protect, unprotect and delete-hit commands on selected rows. Each command turns the
 * selected data rows into routable actions and sends them through LaunchAction to the workspace
 * action service. Two pieces of state are shared. The metadata field dictionary is filled by
 * InsertMetadataFields and read first by GetField. The refresh flag is set by every command and
 * keeps all three commands disabled until Execute clears it for the new results.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Lantedor.LicensePlateManagement.Common.Enumerations;
using Lantedor.Platform.Windows.Controls.Filters;
using Lantedor.Sentinel.Common.DataSet;
using Lantedor.Sentinel.Common.Interfaces.Services;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.AutoVu;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Reporting;
using Lantedor.Synergis.Reporting.AutoVu.Dialogs;
using Lantedor.Synergis.Reporting.Converters;
using Lantedor.Synergis.Routables.Actions;
using Lantedor.Windows.Controls;
using Field = Lantedor.Synergis.Windows.Data.Fields.Field;
using FieldConverter = Lantedor.Synergis.Windows.Data.Converters.FieldConverter;
using LpmEnumerations = Lantedor.LicensePlateManagement.Contracts.Enumerations;

namespace Lantedor.Synergis.Reporting.AutoVu
{
	/// <summary>
	/// Base class for all AutoVu reports.
	/// </summary>
	[ReportConfiguration(typeof(AutoVuReportConfiguration))]
	[ReportPageLayout(PageLayout.VerticalShortLegal)]
	public abstract class AutoVuReport : ProxyReport
	{
		#region Constants
		//The AutoVu proxy limitation.
		private const int AutovuMaxResultsCount = 100000;

		/// <summary>Audit trail column for zone name</summary>
		public const string ZoneName = "ZoneName";
		/// <summary>Audit trail column for zone GUID</summary>
		public const string ZoneGuid = "ZoneGuid";
		/// <summary>Audit trail column for parking lot name</summary>
		public const string LotName = "LotName";
		/// <summary>Audit trail column for parking lot GUID</summary>
		public const string LotGuid = "LotGuid";
		/// <summary>Audit trail column for permit category id</summary>
		public const string PermitCategoryId = "PermitCategoryId";
		/// <summary>Audit trail column for permit category name</summary>
		public const string PermitCategoryName = "PermitCategoryName";
		/// <summary>Audit trail column for Read count</summary>
		public const string ReadCount = "ReadCount";
		/// <summary>Audit trail column for Hit count</summary>
		public const string HitCount = "HitCount";
		/// <summary>Audit trail column for Enforced Hits count</summary>
		public const string EnforcedHitsCount = "EnforcedHitsCount";
		/// <summary>Audit trail column for Not Enforced Hits count</summary>
		public const string NotEnforcedHitsCount = "NotEnforcedHitsCount";
		/// <summary>Audit trail column for Rejected Hits count</summary>
		public const string RejectedHitsCount = "RejectedHitsCount";
		/// <summary>Audit trail column for Date</summary>
		public const string Date = "Date";
		/// <summary>Audit trail column for sectors row</summary>
		public const string SectorRow = "SectorRow";
		/// <summary>Audit trail column for inventory location</summary>
		public const string InventoryLocation = "InventoryLocation";
		/// <summary>Audit trail column for source unit GUID</summary>
		public const string SourceGuid = "SourceGuid";
		/// <summary>Audit trail column for source unit name</summary>
		public const string SourceName = "SourceName";
		/// <summary>Audit trail column for the hit/read protection status</summary>
		public const string IsProtected = "IsProtected";
		/// <summary>
		/// Name of the column that holds each row's camera Guid; HasFederatedEntities casts this
		/// column directly to Guid for every selected row.
		/// </summary>
		public const string LprCameraDeviceId = "LprCameraDeviceId";
		public const string FooterTotalReadCount = "FooterTotalReadCount";
		public const string FooterTotalHitCount = "FooterTotalHitCount";
		public const string FooterTotalEnforcedHitsCount = "FooterTotalEnforcedHitsCount";
		public const string FooterTotalNotEnforcedHitsCount = "FooterTotalNotEnforcedHitsCount";
		public const string FooterTotalRejectedHitsCount = "FooterTotalRejectedHitsCount";
		#endregion

		#region Members
		/// <summary>
		/// Metadata fields keyed by name, filled by InsertMetadataFields. Only the first field seen
		/// for a given name is kept, and GetField looks here before the base report.
		/// </summary>
		private readonly Dictionary<string, IField> m_metadataFields = new Dictionary<string, IField>();
		/// <summary>
		/// Set to true after a protect, unprotect or delete command finishes. While true, every
		/// CanExecute handler gives false, so nothing can act on rows that no longer match the
		/// server; only Execute sets it back to false.
		/// </summary>
		private bool m_needsRefresh;
		#endregion

		#region Constructors
		/// <summary>
		/// Registers the merging methods of the AutoVu reports before the first one is used.
		/// </summary>
		static AutoVuReport()
		{
			// A static constructor runs once, before the first use of AutoVuReport or any
			// subclass, so the load happens before any report instance exists.
			ReportInitializer.Load();
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets the list of metadata fields.
		/// </summary>
		internal IList<IField> MetadataFields
		{
			// Returns a new list on each call, so callers that add or remove items do not change
			// the dictionary.
			get { return new List<IField>(m_metadataFields.Values); }
		}

		public override ReportPrintCapabilities PrintCapabilities
		{
			get
			{
				// Built fresh on each read from the two virtual flags, so a subclass that
				// overrides SupportsImages or SupportsEnhancedImages changes what printing offers.
				return new ReportPrintCapabilities
				{
					HasFullResolutionImages = SupportsImages,
					SupportsEnhancedImages = SupportsEnhancedImages
				};
			}
		}

		/// <summary>
		/// Gets or sets the type of the report.
		/// </summary>
		/// <value>The type of the report.</value>
		public MetadataType ReportType { get; set; }

		/// <summary>
		/// Tells if the report supports images or not.
		/// </summary>
		/// <value>If the report supports images or not. Default is false.</value>
		protected virtual bool SupportsImages
		{
			get { return false; }
		}

		/// <summary>
		/// Tells if the report supports enhanced images or not.
		/// </summary>
		/// <value>If the report supports enhanced images or not. Default is <c>true</c>.</value>
		protected virtual bool SupportsEnhancedImages
		{
			get { return true; }
		}
		#endregion

		#region Method

		#region Public Methods

		public override void Execute()
		{
			// Cleared before the query runs, so the commands are enabled again once the fresh
			// results are shown.
			m_needsRefresh = false;
			base.Execute();
			// The limit is clamped after base.Execute and never raised. A limit of 250000 becomes
			// 100000, while 500 stays 500.
			ReportQuery.MaxResultsCount = Math.Min(ReportQuery.MaxResultsCount, AutovuMaxResultsCount);
		}

		/// <summary>
		/// Maps the report's hit type to the license-plate-management hit type. Any value not
		/// listed in the switch gives null instead of throwing.
		/// </summary>
		public static LpmEnumerations.HitType? HitTypeConverter(Lantedor.Synergis.Reporting.AutoVu.Enumerations.HitType hitType)
		{
			switch (hitType)
			{
				case Lantedor.Synergis.Reporting.AutoVu.Enumerations.HitType.Hotlist:
					return LpmEnumerations.HitType.Hotlist;
				case Lantedor.Synergis.Reporting.AutoVu.Enumerations.HitType.Overtime:
					return LpmEnumerations.HitType.Overtime;
				case Lantedor.Synergis.Reporting.AutoVu.Enumerations.HitType.Permit:
					return LpmEnumerations.HitType.Permit;
				case Lantedor.Synergis.Reporting.AutoVu.Enumerations.HitType.SharedPermit:
					return LpmEnumerations.HitType.SharedPermit;
			}
			return null;
		}

		/// <summary>
		/// The reverse mapping of the overload above; unlisted values also give null.
		/// </summary>
		public static Lantedor.Synergis.Reporting.AutoVu.Enumerations.HitType? HitTypeConverter(LpmEnumerations.HitType hitType)
		{
			switch (hitType)
			{
				case LpmEnumerations.HitType.Hotlist:
					return Lantedor.Synergis.Reporting.AutoVu.Enumerations.HitType.Hotlist;
				case LpmEnumerations.HitType.Overtime:
					return Lantedor.Synergis.Reporting.AutoVu.Enumerations.HitType.Overtime;
				case LpmEnumerations.HitType.Permit:
					return Lantedor.Synergis.Reporting.AutoVu.Enumerations.HitType.Permit;
				case LpmEnumerations.HitType.SharedPermit:
					return Lantedor.Synergis.Reporting.AutoVu.Enumerations.HitType.SharedPermit;
			}
			return null;
		}

		/// <summary>
		/// Maps the report's hit user action to the license-plate-management one, case by case; any
		/// other value gives null.
		/// </summary>
		public static LpmEnumerations.HitUserAction? HitUserActionConvert(Lantedor.Synergis.Reporting.AutoVu.Enumerations.HitUserAction hitUserAction)
		{
			switch (hitUserAction)
			{
				case Lantedor.Synergis.Reporting.AutoVu.Enumerations.HitUserAction.Enforced:
					return LpmEnumerations.HitUserAction.Enforced;
				case Lantedor.Synergis.Reporting.AutoVu.Enumerations.HitUserAction.NotEnforced:
					return LpmEnumerations.HitUserAction.NotEnforced;
				case Lantedor.Synergis.Reporting.AutoVu.Enumerations.HitUserAction.Accepted:
					return LpmEnumerations.HitUserAction.Accepted;
				case Lantedor.Synergis.Reporting.AutoVu.Enumerations.HitUserAction.None:
					return LpmEnumerations.HitUserAction.None;
				case Lantedor.Synergis.Reporting.AutoVu.Enumerations.HitUserAction.Rejected:
					return LpmEnumerations.HitUserAction.Rejected;
			}

			return null;
		}

		/// <summary>
		/// The reverse mapping of the overload above; values outside the five cases give null.
		/// </summary>
		public static Lantedor.Synergis.Reporting.AutoVu.Enumerations.HitUserAction? HitUserActionConvert(LpmEnumerations.HitUserAction hitUserAction)
		{
			switch (hitUserAction)
			{
				case LpmEnumerations.HitUserAction.Enforced:
					return Lantedor.Synergis.Reporting.AutoVu.Enumerations.HitUserAction.Enforced;
				case LpmEnumerations.HitUserAction.NotEnforced:
					return Lantedor.Synergis.Reporting.AutoVu.Enumerations.HitUserAction.NotEnforced;
				case LpmEnumerations.HitUserAction.Accepted:
					return Lantedor.Synergis.Reporting.AutoVu.Enumerations.HitUserAction.Accepted;
				case LpmEnumerations.HitUserAction.None:
					return Lantedor.Synergis.Reporting.AutoVu.Enumerations.HitUserAction.None;
				case LpmEnumerations.HitUserAction.Rejected:
					return Lantedor.Synergis.Reporting.AutoVu.Enumerations.HitUserAction.Rejected;
			}

			return null;
		}

		public override IField CreateField(string fieldName)
		{
			// BuildField is tried first. The base CreateField is used only when it returns null,
			// which happens for an unknown name whose ProxyReport field is null or is not a Field.
			return BuildField(Workspace, fieldName) ?? base.CreateField(fieldName);
		}

		/// <summary>
		/// Static, so it can be used without a report instance. Each known name gets a Field with
		/// its value type, a visibility flag and, for some names, converters or templates; any
		/// other name falls through to ProxyReport.BuildField.
		/// </summary>
		public static IField BuildField(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace, string fieldName)
		{
			Field field;

			switch (fieldName)
			{
				
				// These fields are customized to work properly within patroller report.
				case "Address": field = new Field("Address", typeof(string), true, 4429); break;
				case "IsManualEntry": field = ReportHelper.BuildBooleanField("IsManualEntry", true, 4681); break;
				case "IsEditedRead": field = ReportHelper.BuildBooleanField("IsEditedRead", true, 11927); break;
				case "IsHit": field = ReportHelper.BuildBooleanField("IsHit", true, 10908); break;
				case IsProtected: field = ReportHelper.BuildBooleanField(IsProtected, true, 4590); break;

				// These fields are customized to work properly within patroller report.
				case "ProtectionExpiration": field = new Field(fieldName, typeof(DateTime), true, 12898); var converter = new Converters.ExpirationDateToStringConverter(workspace, fieldName); field.PrintValueConverter = converter; field.DisplayValueConverter = converter; break;
				case "LprPlate": field = new Field("LprPlate", typeof(string), true, 4425); break;
				case "LprPlateState": field = new Field("LprPlateState", typeof(string), true, 4711); break;
				// The three image fields share the same settings from BuildImageFieldTemplate and
				// differ only in name, display id and template key.
				case "LprPlateImage": field = BuildImageFieldTemplate("LprPlateImage", 4426, "PlateImgDataTemplate"); break;
				case "LprContextImage": field = BuildImageFieldTemplate("LprContextImage", 4646, "ContextImgDataTemplate"); break;
				case "LprTireImage": field = BuildImageFieldTemplate("LprTireImage", 4672, "OverviewOrTireImgDataTemplate"); break;
				case "LprHitTypeName": field = new Field("LprHitTypeName", typeof(string), true, 4671); break;
				case "LprRejectReason": field = new Field("LprRejectReason", typeof(string), true, 4564); break;
				case "LprAcceptReason": field = new Field("LprAcceptReason", typeof(string), true, 9329); break;
				case SectorRow: field = new Field(SectorRow, typeof(string), true, 9305); break;
				// The same WatermarkConverter instance is set as both the display and print
				// converter.
				case "Watermark": var fieldWatermark = new Field("Watermark", typeof(WatermarkState), true, 4557); var converterWatermark = new WatermarkConverter(); fieldWatermark.DisplayValueConverter = converterWatermark; fieldWatermark.PrintValueConverter = converterWatermark; field = fieldWatermark; break;
				case "Latitude": field = new Field("Latitude", typeof(double), true, 4734); break;
				case "Longitude": field = new Field("Longitude", typeof(double), true, 4733); break;
				case ZoneName: field = new Field(ZoneName, typeof(string), true, 10879); break;
				// This is the hidden Guid column that the SourceName field below uses to resolve
				// the entity.
				case SourceGuid: field = new Field(SourceGuid, typeof(Guid), false); break;
				// The data template and the print converter both read SourceGuid, so the printed
				// value is the entity name found from that Guid, not the stored name string.
				case SourceName: var template = ReportHelper.BuildEntityDataTemplate(workspace, SourceGuid); field = new Field(SourceName, typeof(string), true, 4909, template); var converterEntityName = new EntityGuidToNameConverter(SourceGuid); converterEntityName.Initialize(workspace); field.PrintValueConverter = converterEntityName; break;
				case InventoryLocation: field = new Field(InventoryLocation, typeof(string), true, 9306); break;

				// These fields are customized to support the exports and printing.
				case LotName: field = new Field(LotName, typeof(string), true, 4675); break;
				// Hidden Guid column restricted to report management security; PermitCategoryName
				// resolves its name from this column.
				case PermitCategoryId: field = new Field(PermitCategoryId, typeof(Guid), false) { Security = FieldSecurity.ReportManagementSecurity }; break;
				// Built the same way as SourceName: a template and a print converter that turn
				// PermitCategoryId into an entity name.
				case PermitCategoryName: var permitCategoryTemplate = ReportHelper.BuildEntityDataTemplate(workspace, PermitCategoryId); field = new Field(PermitCategoryName, typeof(string), true, 9914, permitCategoryTemplate); var converterName = new EntityGuidToNameConverter(PermitCategoryId); converterName.Initialize(workspace); field.PrintValueConverter = converterName; break;
				// All five count columns are typed double rather than an integer type.
				case ReadCount: field = new Field(ReadCount, typeof(double), true, 4666); break;
				case HitCount: field = new Field(HitCount, typeof(double), true, 4668); break;
				case EnforcedHitsCount: field = new Field(EnforcedHitsCount, typeof(double), true, 4605); break;
				case NotEnforcedHitsCount: field = new Field(NotEnforcedHitsCount, typeof(double), true, 4669); break;
				case RejectedHitsCount: field = new Field(RejectedHitsCount, typeof(double), true, 4670); break;
				// The date is shown and printed through the same DateToStringConverter bound to
				// the Date column.
				case Date: var dateField = new Field(Date, typeof(DateTime), true, 2008); var converterDateName = new DateToStringConverter(Date); dateField.DisplayValueConverter = converterDateName; dateField.PrintValueConverter = converterDateName; field = dateField; break;
				// The as-cast yields null when ProxyReport builds a field that is not a Field, so
				// the caller then falls back to its own base.
				default: field = ProxyReport.BuildField(workspace, fieldName) as Field; break;
			}

			return field;
		}

		/// <summary>
		/// Metadata fields take priority over base fields with the same name. A name found in
		/// neither gives null rather than calling the base lookup.
		/// </summary>
		public override IField GetField(string fieldName)
		{
			IField field = null;
			if (m_metadataFields.ContainsKey(fieldName))
			{
				field = m_metadataFields[fieldName];
			}
			else if (ContainsField(fieldName))
			{
				field = base.GetField(fieldName);
			}

			return field;
		}

		/// <summary>
		/// Retrieve the reason to run this report only when required.
		/// </summary>
		public override bool RetrieveRequiredReason()
		{
			// When the proxy requires a reason, a dialog collects it. Cancelling returns false and
			// leaves GenerationReason unchanged, and when no reason is required the method returns
			// true at once.
			if (AutoVuReportHelper.RequireReason(Proxy))
			{
				var dlg = new ReportReasonDlg();
				dlg.Initialize(Workspace);
				bool? result = dlg.ShowDialog();
				// ShowDialog returns a nullable bool, so both null and false count as a cancel.
				if (result.HasValue && result.Value)
				{
					GenerationReason = dlg.Reason;
				}
				else
				{
					return false;
				}
			}
			return true;
		}
		#endregion

		#region Private Methods

		/// <summary>
		/// Image columns start 40 wide, cannot be sorted, and are printed as a byte array while
		/// shown as an ImageSource. The key is passed to the Field constructor as its fifth
		/// argument.
		/// </summary>
		private static Field BuildImageFieldTemplate(string fieldName, int fieldDisplayName, string imageConverterKey)
		{
			return new Field(fieldName, typeof(ImageSource), true, fieldDisplayName, imageConverterKey)
			{
				InitialWidth = 40,
				IsImage = true,
				PrintedType = typeof(byte[]),
				IsSortable = false,
			};
		}

		protected void AddEntityToQuery(EntityCriteria criteria, ReportQueryBase query)
		{
			// A null criteria or query makes this a no-op.
			if (criteria == null || query == null)
			{
				return;
			}

			if (criteria.RequiresExpansion)
			{
				// Expansion criteria are passed on as-is with both the included and excluded sets.
				// Otherwise only the included Guids are added one by one, each with its entity
				// type.
				query.SetExpansion(criteria.IncludedEntities, criteria.ExcludedEntities);
			}
			else
			{
				foreach (Guid guid in criteria.IncludedEntities)
				{
					var entity = Proxy.EntityManager.GetEntity<IBOEntity>(guid);
					// Guids that the entity manager cannot resolve are skipped silently, because
					// their type is needed to add them.
					if (entity != null)
					{
						query.AddEntityToQuery(guid, entity.Type);
					}
				}
			}
		}

		/// <summary>
		/// Used to insert the default fields.
		/// </summary>
		protected override void InsertDefaultFields()
		{
			// Metadata fields are inserted after SourceName and before the two Guid fields. The
			// Guid fields use the one-argument overload, and custom fields for patrollers, LPR
			// units and area views come last.
			InsertField("LprPlate", true);
			InsertField("LprPlateState", false);
			InsertField("LprPlateImage", true, true);
			InsertField("LprContextImage", true, true);
			InsertField("LprTireImage", true, true);
			InsertField("Address", true);
			InsertField("Latitude", false);
			InsertField("Longitude", false);
			InsertField("PatrollerName", true);
			InsertField("LprUnitName", true);
			InsertField("LprCameraDeviceName", false);
			InsertField("UserName", true);
			InsertField("EventTimestamp", true);
			InsertField(IsProtected, false);
			InsertField("ProtectionExpiration", false);
			InsertField("IsEditedRead", false);
			InsertField(SourceGuid, false);
			InsertField(SourceName, false);
			InsertMetadataFields();
			InsertField("PatrollerGuid");
			InsertField("LprUnitGuid");
			AddCorrespondingCustomFields(EntityType.Patroller);
			AddCorrespondingCustomFields(EntityType.LprUnit);
			AddCorrespondingCustomFields(EntityType.AreaView);
		}

		/// <summary>
		/// Retrieves the metadata fields.
		/// </summary>
		protected void InsertMetadataFields()
		{
			// The fields depend on ReportType, so ReportType should be set before this runs.
			IEnumerable<IField> fields = AutoVuReportHelper.RetrieveMetadataFields(Workspace, ReportType);
			foreach (IField field in fields)
			{
				string metadataFieldName = field.Name;
				// Names already in the dictionary are skipped, so calling this twice, or getting a
				// duplicate name back, inserts each column only once.
				if (!m_metadataFields.ContainsKey(metadataFieldName))
				{
					m_metadataFields.Add(metadataFieldName, field);
					InsertField(metadataFieldName, false);
				}
			}
		}

		protected void LaunchAction(RoutableAction action)
		{
			// Does nothing without a workspace or proxy. The action is still launched when the
			// recipient entity is not found, just without ExternalSystem set.
			if (Workspace != null && Workspace.Proxy != null)
			{
				var entity = Workspace.Proxy.EntityManager.GetEntity<IBOEntity>(action.Recipient);
				if (entity != null)
				{
					action.ExternalSystem = entity.Owners.MasterRole;
				}

				// When no IActionService is registered, the action is silently dropped.
				var actionService = Workspace.Services.Get<IActionService>();
				if (actionService != null)
				{
					actionService.LaunchAction(action);
				}
			}
		}

		private void DeleteHit(DataRow row)
		{
			// Callers pass only rows whose HitRead value is not DBNull. The recipient is the unit
			// of the hit's first plate read.
			var hit = (HitRead)row["HitRead"];
			if (hit?.PlatesRead != null)
			{
				// If the builder gives back something other than this action type, nothing is
				// sent.
				if (ActionBuilder.Build(ActionType.DeletePatrollerHit) is DeleteLprHitAction action)
				{
					action.Recipient = hit.PlatesRead[0].UnitId;
					action.HitId = hit.Id;
					action.OriginalTimestamp = hit.Timestamp;
					LaunchAction(action);
				}
			}
		}

		private void ProtectRead(PlateRead plate, DateTime protectionExpiration)
		{
			if (ActionBuilder.Build(ActionType.ProtectReadAndHit) is ProtectLprEventAction action)
			{
				// Read protection uses the plate read's own id and timestamp, with IsHit set to
				// false so the event is treated as a read.
				action.EventId = plate.Id;
				action.OriginalTimestamp = plate.Timestamp;
				action.IsHit = false;
				action.ProtectionExpiration = protectionExpiration;
				action.Recipient = plate.UnitId;
				LaunchAction(action);
			}
		}

		private void UnprotectRead(PlateRead plate)
		{
			// The mirror of ProtectRead: same id, timestamp and recipient, with no expiration.
			if (ActionBuilder.Build(ActionType.UnprotectReadAndHit) is UnprotectLprEventAction action)
			{
				action.EventId = plate.Id;
				action.OriginalTimestamp = plate.Timestamp;
				action.IsHit = false;
				action.Recipient = plate.UnitId;
				LaunchAction(action);
			}
		}

		private void ProtectHit(HitRead hit, DateTime protectionExpiration)
		{
			if (hit.PlatesRead != null)
			{
				// Hits are addressed to the unit of their first plate read, with IsHit set to
				// true; a hit with no plate read list sends nothing.
				if (ActionBuilder.Build(ActionType.ProtectReadAndHit) is ProtectLprEventAction action)
				{
					action.EventId = hit.Id;
					action.OriginalTimestamp = hit.Timestamp;
					action.IsHit = true;
					action.ProtectionExpiration = protectionExpiration;
					action.Recipient = hit.PlatesRead[0].UnitId;
					LaunchAction(action);
				}
			}
		}

		private void UnprotectHit(HitRead hit)
		{
			if (hit.PlatesRead != null)
			{
				// The mirror of ProtectHit without an expiration; it also requires the plate read
				// list.
				if (ActionBuilder.Build(ActionType.UnprotectReadAndHit) is UnprotectLprEventAction action)
				{
					action.EventId = hit.Id;
					action.OriginalTimestamp = hit.Timestamp;
					action.IsHit = true;
					action.Recipient = hit.PlatesRead[0].UnitId;
					LaunchAction(action);
				}
			}
		}

		private void DeleteSelectedHits(ReportCommandExecutedEventArgs e)
		{
			// The deletion goes ahead only when the confirmation's input is OK.
			var result = EmoMessageBox.Show(TLanguage.GetString(12824), TLanguage.GetString(12825), TLanguage.GetString(305), TLanguage.GetString(303), EmoMessageBoxImage.Question, EmoMessageBoxInput.None);
			var hits = new List<DataRow>();

			if (result.Input == EmoMessageBoxInput.OK)
			{
				foreach (DataRow row in e.SelectedRows)
				{
					// Rows without a HitRead value, such as plain reads, are ignored rather than
					// deleted.
					if (row.Table.Columns.Contains("HitRead") && !(row["HitRead"] is DBNull))
					{
						// A single protected hit in the selection shows a message and returns
						// before any deletion, so the whole batch is cancelled. A DBNull
						// protection value does not match the pattern and counts as unprotected.
						if (row[IsProtected] is bool b && b)
						{
							EmoMessageBox.Show(TLanguage.GetString(12826), string.Empty, TLanguage.GetString(19), EmoMessageBoxImage.Information, null);
							return;
						}

						hits.Add(row);
					}
				}

				// Deletion starts only after every row has been checked, and the refresh flag is
				// then set even if no hit rows were found.
				hits.ForEach(DeleteHit);

				m_needsRefresh = true;

				EmoMessageBox.Show(TLanguage.GetString(4706), string.Empty, TLanguage.GetString(19), EmoMessageBoxImage.Information, null);
			}
		}

		private void ProtectSelectedItems(ReportCommandExecutedEventArgs e)
		{
			var protectionExpirationDateTime = DateTime.MinValue;
			// The expiration comes from the dialog. Closing or cancelling it returns before any
			// row is touched and before the refresh flag is set.
			using (var window = new ProtectLprEventWindow())
			{
				window.Initialize(Workspace);
				if (!window.ShowDialog().GetValueOrDefault(false))
				{
					return;
				}
				protectionExpirationDateTime = window.ProtectionExpiration;
			}

			foreach (DataRow row in e.SelectedRows)
			{
				// A row with a HitRead value is protected as a hit even if it also has PlateRead1;
				// the read is used only when there is no hit.
				if (row.Table.Columns.Contains("HitRead") && !(row["HitRead"] is DBNull))
				{
					ProtectHit((HitRead)row["HitRead"], protectionExpirationDateTime);
				}
				else if (row.Table.Columns.Contains("PlateRead1") && !(row["PlateRead1"] is DBNull))
				{
					ProtectRead((PlateRead)row["PlateRead1"], protectionExpirationDateTime);
				}
			}

			m_needsRefresh = true;

			EmoMessageBox.Show(TLanguage.GetString(4706), string.Empty, TLanguage.GetString(19), EmoMessageBoxImage.Information, null);
		}

		private void UnprotectSelectedItems(ReportCommandExecutedEventArgs e)
		{
			// The method returns only when the dialog reports no input; any other input continues
			// to unprotect.
			if (EmoMessageBox.Show(TLanguage.GetString(201338105), TLanguage.GetString(201338106), TLanguage.GetString(305), TLanguage.GetString(303), EmoMessageBoxImage.Question, EmoMessageBoxInput.None).Input == EmoMessageBoxInput.None)
				return;

			foreach (DataRow row in e.SelectedRows)
			{
				// Uses the same precedence as protecting: the hit first, then PlateRead1; rows
				// with neither are skipped.
				if (row.Table.Columns.Contains("HitRead") && !(row["HitRead"] is DBNull))
				{
					UnprotectHit((HitRead)row["HitRead"]);
				}
				else if (row.Table.Columns.Contains("PlateRead1") && !(row["PlateRead1"] is DBNull))
				{
					UnprotectRead((PlateRead)row["PlateRead1"]);
				}
			}

			m_needsRefresh = true;

			EmoMessageBox.Show(TLanguage.GetString(4706), string.Empty, TLanguage.GetString(19), EmoMessageBoxImage.Information, null);
		}

		protected void OnCommandProtectCanExecute(object sender, ReportCommandCanExecuteEventArgs e)
		{
			bool hasFederatedEntities = HasFederatedEntities(e.SelectedRows);
			// Enabled only with at least one selected row, the protect privilege, no refresh
			// pending and no federated or synchronised camera among the rows.
			e.CanExecute = e.SelectedRows.Count > 0 && Workspace.Privileges.HasPrivilege(Privilege.ProtectReadsHits) && !m_needsRefresh && !hasFederatedEntities;
		}

		protected void OnCommandProtectExecuted(object sender, ReportCommandExecutedEventArgs e)
		{
			ProtectSelectedItems(e);
		}

		protected void OnCommandUnprotectCanExecute(object sender, ReportCommandCanExecuteEventArgs e)
		{
			bool hasFederatedEntities = HasFederatedEntities(e.SelectedRows);
			// Also requires at least one selected row that is already protected. The column is
			// cast straight to bool.
			var selectedProtected = e.SelectedRows.Any(row => (bool)row[IsProtected]);
			e.CanExecute = e.SelectedRows.Count > 0 && Workspace.Privileges.HasPrivilege(Privilege.ProtectReadsHits) && !m_needsRefresh && selectedProtected && !hasFederatedEntities;
		}

		protected void OnCommandUnprotectExecuted(object sender, ReportCommandExecutedEventArgs e)
		{
			UnprotectSelectedItems(e);
		}

		protected void OnCommandDeleteHitCanExecute(object sender, ReportCommandCanExecuteEventArgs e)
		{
			bool hasFederatedEntities = HasFederatedEntities(e.SelectedRows);
			// Uses the DeleteLprHit privilege; the other conditions match the protect command.
			e.CanExecute = e.SelectedRows.Count > 0 && Workspace.Privileges.HasPrivilege(Privilege.DeleteLprHit) && !m_needsRefresh && !hasFederatedEntities;
		}

		protected void OnCommandDeleteHitExecuted(object sender, ReportCommandExecutedEventArgs e)
		{
			DeleteSelectedHits(e);
		}

		/// <summary>
		/// True when any row's camera entity is federated or synchronised. Rows whose camera cannot
		/// be found count as local, and Any stops at the first match.
		/// </summary>
		private bool HasFederatedEntities(IEnumerable<DataRow> rows)
		{
			return rows.Any(row =>
			{
				var cameraId = (Guid)row[LprCameraDeviceId];

				var camera = Proxy.EntityManager.GetEntity<IBOEntity>(cameraId);
				if (camera == null)
					return false;

				return camera.IsFederated || camera.Synchronised;
			});
		}

		#endregion

		#endregion
	}
}
