// Stand-in for the directory server's client API (not available here): a drive of a server, as the server lists its drives.
using System;
using System.IO;

namespace Lantedor.Synergis.Common.Interfaces.Services
{
    [Serializable]
    public class DriveItemInfo : DiskSpaceItemInfo
    {
        public DriveType DriveType { get; set; }
    }
}
