/*
 * Builds the first configuration of a new recording server agent and keeps camera-to-drive-group
 * links stored as serialized XML. InitializeAgentToDefaultValues drives the setup. It asks
 * BuildDefaultXmlDriveGroup for a default group of the server's fixed and network drives, and that
 * method calls GetArchiverDefaultDrives to choose the archiving drive and backup folder.
 * InitializeAgentToDefaultValues then sets the database, moves ports off those already configured
 * on the server, reserves a device port range and serializes everything into the agent.
 * UpdateDiskGroupConfig works on its own over a list of serialized drive groups and rewrites at
 * most one entry in place.
 */
using Lantedor.Diagnostics.Logging;
using Lantedor.Diagnostics.Logging.Core;
using Lantedor.Sentinel.Common.XmlBusinessObjects;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Common.XmlBusinessObjects.Agent;
using Lantedor.Synergis.Common.XmlBusinessObjects.Role;
using Lantedor.VideoSurveillance.BusinessObjects;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;

namespace Lantedor.Archiver.Common
{
    public static class ArchiverConfigHelper
    {
        private static readonly ILogger Logger = LogManager.Instance.GetClassLogger(typeof(ArchiverConfigHelper));

        /// <summary>
        /// Folder name joined to the chosen backup drive's path, so a drive E:\ gives
        /// E:\ArchiverBackupFolder.
        /// </summary>
        public const string DefaultBackupDirectoryName = "ArchiverBackupFolder";

        #region Public Methods
        /// <summary>
        /// Always returns a default group. If EndGetDrives throws, the group is empty and both out
        /// values are null, so callers must check them.
        /// </summary>
        public static XmlDriveGroup BuildDefaultXmlDriveGroup(IBOServer boServer, out XmlDrive archivingDrive, out string backupFolderPath)
        {
            var disksFound = new List<XmlDrive>();

            // Begin is followed straight away by End, so the call blocks until the server returns
            // its drive list; no callback or state is passed.
            IAsyncResult asyncResult = boServer.BeginGetDrives(null, null);

            IEnumerable<DriveItemInfo> foundDrives;
            try
            {
                foundDrives = boServer.EndGetDrives(asyncResult);
            }
            catch (Exception)
            {
                archivingDrive = null;
                backupFolderPath = null;
                return new XmlDriveGroup(XmlDriveGroup.DefaultDiskGroupId, XmlDriveGroup.DefaultDiskGroupName, new List<XmlDrive>(), null);
            }

            if (foundDrives != null)
            {
                foreach (DriveItemInfo item in foundDrives)
                {
                    // Only fixed and network drives are kept; every other drive type is skipped.
                    if (item.DriveType == DriveType.Fixed || item.DriveType == DriveType.Network)
                    {
                        //One percent in bytes converted to Megabytes
                        var onePercentFromTotal = (item.TotalSize / 100) / 1048576;
                        // Each drive's default maximum is one percent of its size in megabytes: a
                        // 536870912000-byte drive gives 5368709120 / 1048576 = 5120. Integer
                        // division truncates, so a drive under 100 MiB gets 0.
                        var maximumSpace = (uint)onePercentFromTotal;

                        // Network drives are marked non-local, and GetArchiverDefaultDrives uses
                        // that flag to rank local drives first.
                        var local = item.DriveType != DriveType.Network;

                        disksFound.Add(new XmlDrive(item.Name, XmlDrive.DefaultDiskDirectory, maximumSpace, local, false));
                    }
                }
            }

            // Works on the same XmlDrive objects that go into the returned group, so the chosen
            // archiving drive is a member of that group.
            GetArchiverDefaultDrives(disksFound, out archivingDrive, out backupFolderPath);

            return new XmlDriveGroup(XmlDriveGroup.DefaultDiskGroupId, XmlDriveGroup.DefaultDiskGroupName, disksFound, null);
        }

        /// <summary>
        /// Initializes the agent to default values when the role is created.
        /// </summary>
        /// <param name="agent">The service.</param>
        /// <param name="boServer">The server this agent is bound to.</param>
        public static void InitializeAgentToDefaultValues(IBOArchiverAgent agent, IBOServer boServer)
        {

            XmlDrive defaultArchivingDrive;
            string defaultBackupPath;
            var defaultGroup = ArchiverConfigHelper.BuildDefaultXmlDriveGroup(boServer, out defaultArchivingDrive, out defaultBackupPath);

            // The archiving drive is an element of defaultGroup's drive list, so enabling it here
            // changes the group before it is serialized below; doing this after the Serialize call
            // would leave the change out of the stored group.
            if (defaultArchivingDrive != null)
            {
                defaultArchivingDrive.Enabled = true;
            }

            // The database name is fixed to "Archiver" on the server's default database instance.
            var databaseConfiguration = new DatabaseConfigurationXml() { DatabaseInstance = boServer.DefaultDatabaseServer, DatabaseName = "Archiver" };
            agent.SetDatabaseConfiguration(databaseConfiguration);

            var archiverXMLConfiguration = new ArchiverAgentXml();
            archiverXMLConfiguration.DriveGroups.Add(defaultGroup.Serialize());

            archiverXMLConfiguration.NetworkPhysicalAddress = PhysicalAddress.None;
            // Left at the ArchiverAgentXml default when no drive was found.
            if (defaultBackupPath != null) { archiverXMLConfiguration.ArchiveBackupPath = defaultBackupPath; }


            //Find all configured ports for the current server so that we use available ports when creating an Archiver
            List<int> configuredPorts;
            // If the port list cannot be fetched, the search goes on as though no ports were
            // taken.
            try
            {
                configuredPorts = new List<int>(boServer.GetListOfConfiguredPorts().ConvertAll(p => (int)p));
            }
            catch
            {
                configuredPorts = new List<int>();
            }
            // Each port is raised by one until it is not among the configured ports; for example,
            // a port N with N and N+1 taken ends at N+2.
            while (configuredPorts.Contains(archiverXMLConfiguration.RtspPort))
            {
                archiverXMLConfiguration.RtspPort++;
            }

            while (configuredPorts.Contains(archiverXMLConfiguration.RtspPortUnitControl))
            {
                archiverXMLConfiguration.RtspPortUnitControl++;
            }

            while (configuredPorts.Contains(archiverXMLConfiguration.TelnetPort))
            {
                archiverXMLConfiguration.TelnetPort++;
            }

            // find a range of consecutive free ports, if any
            var range = PortAllocator.FindFirstAvailablePortRange(configuredPorts, 5000, 15000, 65535);

            // When the first search finds nothing, the fallback takes the largest free range
            // within the bounds 15000 and 65535 instead.
            if (range == null)
            {
                // find the biggest contiguous range of free ports
                range = PortAllocator.FindAvailablePortRanges(configuredPorts, 15000, 65535).OrderByDescending(r => r.Size).Cast<PortRange?>().FirstOrDefault();

                // The Cast to PortRange? makes FirstOrDefault return null on an empty sequence
                // instead of a default struct, and this check relies on that.
                if (range == null)
                {
                    Logger.TraceWarning(new TraceEntry("No ports left for archiver") { DetailedMessage = string.Join(Environment.NewLine, configuredPorts) });
                }
            }

            // Without a range, the device start and end ports keep their ArchiverAgentXml
            // defaults.
            if (range != null)
            {
                archiverXMLConfiguration.DeviceStartPort = range.Value.Start;
                archiverXMLConfiguration.DeviceEndPort = range.Value.End;
            }

            agent.Name = "Agent";
            // Serialization comes last so every change above, ports and backup path included, is
            // captured.
            agent.SpecificConfigXml = archiverXMLConfiguration.Serialize();
            agent.SetServer(boServer.EntityGuid, "");
        }

        /// <summary>
        /// Gets the archiver default drives.
        /// </summary>
        /// <remarks>
        /// The default archiving drive will be the first non system local drive, or the first drive.
        /// The default backup path will be the second none system local drive, or the default archiving drive.
        /// </remarks>
        /// <param name="allDrives">All drives.</param>
        /// <param name="defaultArchivingDrive">The default archiving drive.</param>
        /// <param name="defaultBackupPath">The default backup path.</param>
        public static void GetArchiverDefaultDrives(IEnumerable<XmlDrive> allDrives, out XmlDrive defaultArchivingDrive, out string defaultBackupPath)
        {
            // Materializes a lazy sequence once, because it is enumerated again by the fallback
            // below.
            if (!(allDrives is System.Collections.ICollection))
            {
                allDrives = allDrives.ToList();
            }

            // Drops a drive whose path is exactly c:\ in any case, then sorts local before network
            // and by lowercase path. Example: C:\ local, D:\ local and E:\ network give D:\ then
            // E:\, so D:\ archives and the backup path is E:\ArchiverBackupFolder.
            var candidates = allDrives.Where(drive =>
            {
                return !drive.FilePath.Equals("c:\\", StringComparison.OrdinalIgnoreCase);
            }).OrderBy(drive => drive.Local ? 0 : 1).ThenBy(drive => drive.FilePath.ToLowerInvariant()).ToList();

            // With only C:\, both fallbacks land on it, so C:\ archives and the backup goes to
            // C:\ArchiverBackupFolder; with no drives at all, both outputs are null.
            defaultArchivingDrive = candidates.FirstOrDefault() ?? allDrives.FirstOrDefault();
            var secondDrive = candidates.Skip(1).FirstOrDefault() ?? defaultArchivingDrive;

            defaultBackupPath = null;
            if (secondDrive != null)
            {
                defaultBackupPath = Path.Combine(secondDrive.FilePath, DefaultBackupDirectoryName);
            }
        }

        /// <summary>
        /// Updates the DiskGroupConfig.
        /// </summary>
        /// <param name="driveGroups">drive groups to modify</param>
        /// <param name="possibleExistingGuids">The possible existing GUIDs.</param>
        /// <param name="guidToUseInAssociation">The GUID to use in association.</param>
        /// <param name="overwriteExistingSettings">if set to <c>true</c> [overwrite existing settings].</param>
        /// <param name="useCustomSettings">if set to <c>true</c> [use custom settings].</param>
        /// <param name="retentionPeriod">The retention period.</param>
        /// <param name="retentionEnabled">if set to <c>true</c> [retention enabled].</param>
        /// <param name="addIfMissing">if set to <c>true</c> [add if missing].</param>
        public static bool UpdateDiskGroupConfig(IList<String> driveGroups, ICollection<Guid> possibleExistingGuids, Guid guidToUseInAssociation, bool overwriteExistingSettings,
            bool useCustomSettings, int retentionPeriod, bool retentionEnabled, bool addIfMissing)
        {

            // Keeps the index of the default group (the last one if several) so a missing link can
            // be added there after the scan; -1 means none was found.
            var defaultGroupLocation = -1;
            for (int i = 0; i < driveGroups.Count; i++)
            {
                var driveGroup = driveGroups[i];
                var xmlDriveGroup = XmlDriveGroup.Deserialize(driveGroup);

                // Entries that fail to deserialize are skipped and left as they are.
                if (xmlDriveGroup == null)
                {
                    continue;
                }
                if (xmlDriveGroup.Id == XmlDriveGroup.DefaultDiskGroupId)
                {
                    defaultGroupLocation = i;
                }

                // Only the first link in this group whose encoder id is in possibleExistingGuids
                // is handled, and finding one ends the method, so later groups are not searched.
                var existingId = xmlDriveGroup.AssociatedCameras.FirstOrDefault(association => possibleExistingGuids.Contains(association.EncoderId));
                if (existingId != null)
                {
                    // When the link already uses the target id, nothing changes unless overwriting
                    // is asked for and the settings differ. The default-settings check applies
                    // even when overwriting, so two default-settings configurations count as equal
                    // whatever their retention values.
                    if (existingId.EncoderId == guidToUseInAssociation)
                    {
                        if (overwriteExistingSettings == false)
                        {
                            return false;
                        }

                        //We keep default settings
                        if (existingId.UsesCustomSettings == false && useCustomSettings == false)
                        {
                            return false;
                        }

                        if (existingId.RetentionPeriod == retentionPeriod && existingId.RetentionEnabled == retentionEnabled && existingId.UsesCustomSettings == useCustomSettings)
                        {
                            return false;
                        }
                    }

                    // A link under a different id is re-keyed even when overwriteExistingSettings
                    // is false, and the method still reports a change.
                    existingId.EncoderId = guidToUseInAssociation;

                    if (overwriteExistingSettings)
                    {
                        existingId.RetentionPeriod = retentionPeriod;
                        existingId.RetentionEnabled = retentionEnabled;
                        existingId.UsesCustomSettings = useCustomSettings;
                    }

                    // Written back into the same list slot, so the caller sees the change through
                    // driveGroups.
                    driveGroups[i] = xmlDriveGroup.Serialize();
                    return true;
                }
            }

            //We didn't find one, so we need to either create a new one, or tell the caller
            if ((defaultGroupLocation != -1) && addIfMissing)
            {
                // The default group is deserialized again because only its index was kept; the new
                // link takes all four given settings.
                var defaultGroupXml = XmlDriveGroup.Deserialize(driveGroups[defaultGroupLocation]);

                defaultGroupXml.AssociatedCameras.Add(new XmlEncoderDiskInfo(guidToUseInAssociation, retentionEnabled, retentionPeriod, useCustomSettings));
                driveGroups[defaultGroupLocation] = defaultGroupXml.Serialize();

                return true;
            }

            // False means driveGroups was left unmodified.
            return false;
        }

        #endregion

    }
}
