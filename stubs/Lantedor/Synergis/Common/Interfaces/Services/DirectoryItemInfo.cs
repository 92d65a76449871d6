// Stand-in for the directory server's client API (not available here): a sub-folder of a server's folder, as the server lists it.
using System;
using System.IO;

namespace Lantedor.Synergis.Common.Interfaces.Services
{
    [Serializable]
    public class DirectoryItemInfo
    {
        public string Name { get; set; }

        public string FullName { get; set; }

        public FileAttributes Attributes { get; set; }
    }
}
