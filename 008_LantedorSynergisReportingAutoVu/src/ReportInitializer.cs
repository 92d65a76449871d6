/*
 * Registers column-merge handlers that add readable columns for entity GUID columns in report
 * tables. Each private static method carries a MergeAssociatedColumns attribute naming its source
 * column, and Load passes this type to ReportMergingMethods.Discover. A handler inserts its new
 * columns, then for each row whose source value is a Guid looks the entity up through the proxy's
 * entity manager and copies its properties. Rows holding a non-Guid value, or an id with no known
 * entity, keep the new columns unset. OnMergeUnit follows the same path for a wider set of unit
 * details and also fills the time zone name.
 */
using Lantedor.LicensePlateManagement.BusinessObjects;
using Lantedor.Security.PasswordStrengthEstimation;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Reporting;
using Lantedor.Synergis.Windows.Data.Report;
using System;
using System.Data;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Windows.Data;

namespace Lantedor.Synergis.Reporting.AutoVu
{
    /// <summary>
    /// Centralizes identification of the report merging methods
    /// </summary>
    public static class ReportInitializer
    {
        /// <summary>
        /// Adds LprCameraDeviceName, holding the name of the device whose id is in
        /// LprCameraDeviceId.
        /// </summary>
        [MergeAssociatedColumns("LprCameraDeviceId")]
        private static void OnMergeLprCameraDevice(IDatastoreProxy proxy, IReport report, DataTable dataTable, DataColumn dataColumn)
        {
            var newColumn = ReportMergingMethods.InsertColumn(dataTable, nameof(ExtendedData.LprCameraDeviceName), typeof(string));

            foreach (DataRow dr in dataTable.Rows)
            {
                // dataColumn.Ordinal is read per row, so it gives the source column's position
                // after the insert above.
                object dataField = dr[dataColumn.Ordinal];

                // DBNull or any other non-Guid value leaves the row without a name.
                if (dataField is Guid)
                {
                    Guid cameraId = (Guid)dataField;

                    IBODevice camera = proxy.EntityManager.GetEntity<IBODevice>(cameraId);

                    if (camera != null)
                    {
                        dr[newColumn.Ordinal] = camera.Name;
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern for LprUnitGuid, resolved as an LPR unit into LprUnitName.
        /// </summary>
        [MergeAssociatedColumns("LprUnitGuid")]
        private static void OnMergeLprUnit(IDatastoreProxy proxy, IReport report, DataTable dataTable, DataColumn dataColumn)
        {
            DataColumn newColumn = ReportMergingMethods.InsertColumn(dataTable, nameof(ExtendedData.LprUnitName), typeof(string));

            foreach (DataRow dr in dataTable.Rows)
            {
                object dataField = dr[dataColumn.Ordinal];

                if (dataField is Guid)
                {
                    Guid lprUnitId = (Guid)dataField;

                    IBOLprUnit lprUnit = proxy.EntityManager.GetEntity<IBOLprUnit>(lprUnitId);

                    if (lprUnit != null)
                    {
                        dr[newColumn.Ordinal] = lprUnit.Name;
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern for PatrollerGuid, resolved as a patroller into PatrollerName.
        /// </summary>
        [MergeAssociatedColumns("PatrollerGuid")]
        private static void OnMergePatroller(IDatastoreProxy proxy, IReport report, DataTable dataTable, DataColumn dataColumn)
        {
            DataColumn newColumn = ReportMergingMethods.InsertColumn(dataTable, nameof(ExtendedData.PatrollerName), typeof(string));

            foreach (DataRow dr in dataTable.Rows)
            {
                object dataField = dr[dataColumn.Ordinal];

                if (dataField is Guid)
                {
                    Guid patrollerId = (Guid)dataField;

                    IBOPatroller patroller = proxy.EntityManager.GetEntity<IBOPatroller>(patrollerId);

                    if (patroller != null)
                    {
                        dr[newColumn.Ordinal] = patroller.Name;
                    }
                }
            }
        }

        /// <summary>
        /// UnitGuid is resolved as an LPR unit and expands into eleven columns describing it.
        /// </summary>
        [MergeAssociatedColumns("UnitGuid")]
        private static void OnMergeUnit(IDatastoreProxy proxy, IReport report, DataTable dataTable, DataColumn dataColumn)
        {
            DataColumn unitNameColumn = ReportMergingMethods.InsertColumn(dataTable, nameof(ExtendedData.UnitName), typeof(string));
            DataColumn unitManufacturerColumn = ReportMergingMethods.InsertColumn(dataTable, nameof(ExtendedData.UnitManufacturer), typeof(string));
            DataColumn unitModelColumn = ReportMergingMethods.InsertColumn(dataTable, nameof(ExtendedData.UnitModel), typeof(string));
            DataColumn unitTypeColumn = ReportMergingMethods.InsertColumn(dataTable, nameof(ExtendedData.UnitTypeName), typeof(UnitType));
            DataColumn unitIpAddressColumn = ReportMergingMethods.InsertColumn(dataTable, nameof(ExtendedData.UnitIpAddress), typeof(string));
            DataColumn roleCurrentServerColumn = ReportMergingMethods.InsertColumn(dataTable, nameof(ExtendedData.RoleCurrentServer), typeof(Guid));
            DataColumn unitFirmwareVersionColumn = ReportMergingMethods.InsertColumn(dataTable, nameof(ExtendedData.UnitFirmwareVersion), typeof(string));
            DataColumn unitTimeZoneColumn = ReportMergingMethods.InsertColumn(dataTable, nameof(ExtendedData.UnitTimeZone), typeof(TimeZoneInfo));
            DataColumn unitTimeZoneNameColumn = ReportMergingMethods.InsertColumn(dataTable, nameof(ExtendedData.UnitTimeZoneName), typeof(string));
            DataColumn userName = ReportMergingMethods.InsertColumn(dataTable, nameof(ExtendedData.UserName), typeof(string));
            DataColumn password = ReportMergingMethods.InsertColumn(dataTable, nameof(ExtendedData.Password), typeof(Security.PasswordStrengthEstimation.PasswordStrength));

            // Checked once, since the column set is the same for every row.
            bool sourceTimeZoneExists = dataTable.Columns.Contains("SourceTimeZone");
            foreach (DataRow dr in dataTable.Rows)
            {
                // For MLPR reports, only the SourceTimeZone will contain
                // the time zone of the unit linked to the event
                if (sourceTimeZoneExists && string.IsNullOrWhiteSpace(dr[unitTimeZoneNameColumn.Ordinal] as string))
                {
                    // This fallback runs before the unit lookup, so a unit with a non-null
                    // TimeZone later overwrites the copied value.
                    dr[unitTimeZoneNameColumn.Ordinal] = dr["SourceTimeZone"];
                }

                object dataField = dr[dataColumn.Ordinal];

                if (dataField is Guid)
                {
                    Guid unitId = (Guid)dataField;

                    IBOLprUnit unit = proxy.EntityManager.GetEntity<IBOLprUnit>(unitId);

                    if (unit != null)
                    {
                        string firmwareVersion = unit.FirmwareVersion;
                        // The version of an installed UnitFirmware application takes precedence
                        // over the unit's own FirmwareVersion.
                        var application = unit.GetInstalledApplication(Lantedor.LicensePlateManagement.Common.Enumerations.LprApplicationType.UnitFirmware);
                        if (application != null)
                        {
                            firmwareVersion = application.Version;
                        }

                        dr[unitManufacturerColumn.Ordinal] = unit.Manufacturer;
                        dr[unitModelColumn.Ordinal] = unit.Model;
                        // Every resolved unit is typed as Camera.
                        dr[unitTypeColumn.Ordinal] = UnitType.Camera;
                        dr[unitNameColumn.Ordinal] = unit.Name;
                        dr[unitIpAddressColumn.Ordinal] = unit.IPAddress;
                        dr[unitFirmwareVersionColumn.Ordinal] = firmwareVersion;
                        dr[unitTimeZoneColumn.Ordinal] = unit.TimeZone;
                        // RoleCurrentServer stays unset when the unit has no owners or its master
                        // role is Guid.Empty.
                        if (unit.Owners.Count > 0 && unit.Owners.MasterRole != System.Guid.Empty)
                        {
                            dr[roleCurrentServerColumn.Ordinal] = unit.Owners.MasterRole;
                        }

                        // A failure reading Username leaves UserName unset while the rest of the
                        // row keeps its values.
                        try
                        {
                            dr[userName.Ordinal] = unit.Username;
                        }
                        catch
                        {
                            //We Try/catch this, because when fetching relationships with multiple entities at once, we will get a DeviceRelationMapper.Username with REPLACE_WITH_OBFUSCATED_USERNAME that will cause an exception because the username is set read only if not equal to obfuscate username
                        }

                        // The Password column is filled only when the report includes that field.
                        if (report.Fields.Contains(nameof(ExtendedData.Password)))
                        {
                            dr[password.Ordinal] = PasswordStrengthEstimator.GetPasswordStrength(string.Empty);
                        }

                        TimeZoneInfo tz = unit.TimeZone;
                        if (tz != null)
                        {
                            // The display name replaces any SourceTimeZone value copied earlier in
                            // the loop.
                            dr[unitTimeZoneNameColumn.Ordinal] = tz.DisplayName;
                        }
                    }
                }
            }
        }

        public static void Load()
        {
            // Discover receives this type and picks up its attributed handlers.
            ReportMergingMethods.Discover(typeof(ReportInitializer));
        }
    }
}
