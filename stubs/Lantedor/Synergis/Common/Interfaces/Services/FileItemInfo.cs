// Stand-in for the directory server's client API (not available here): a file of a server's folder, as the server lists it.
using System;
using System.IO;

namespace Lantedor.Synergis.Common.Interfaces.Services
{
    [Serializable]
    public class FileItemInfo
    {
        public string Name { get; set; }

        public string FullName { get; set; }

        /// <summary>
        /// With its dot, such as .avi.
        /// </summary>
        public string Extension { get; set; }

        /// <summary>
        /// In bytes.
        /// </summary>
        public long Length { get; set; }

        public FileAttributes Attributes { get; set; }
    }
}
