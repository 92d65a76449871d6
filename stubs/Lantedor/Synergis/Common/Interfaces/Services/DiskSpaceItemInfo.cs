// Stand-in for the directory server's client API (not available here): a disk of a server, by name and size.
using System;

namespace Lantedor.Synergis.Common.Interfaces.Services
{
    [Serializable]
    public class DiskSpaceItemInfo
    {
        /// <summary>
        /// The disk's root, such as E:\.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// In bytes.
        /// </summary>
        public long TotalSize { get; set; }
    }
}
