/*
 * Bundles archive descriptions with the completion result of the report query that produced them.
 * The constructor copies the sequence into a new list, so later changes to the caller's collection
 * don't show here. A null sequence makes the List constructor throw.
 */
namespace Lantedor.VideoSurveillance.Interfaces.Services
{
    using System;
    using System.Collections.Generic;

    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;

    public sealed class BackupResultsEventArgs : EventArgs
    {
        public IList<ArchiveInfo> ArchiveInfos { get; private set; }

        public ReportQueryCompletedEventArgs CompletionResults { get; private set; }

        public BackupResultsEventArgs(IEnumerable<ArchiveInfo> archiveInfos, ReportQueryCompletedEventArgs e)
        {
            this.ArchiveInfos = new List<ArchiveInfo>(archiveInfos);
            this.CompletionResults = e;
        }
    }
}
