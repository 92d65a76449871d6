// Stand-in for GMap.NET (not served by a registry): a tile image, held as its encoded bytes.
using System;
using System.IO;

namespace GMap.NET
{
    public abstract class PureImage : IDisposable
    {
        public MemoryStream Data { get; set; }

        public abstract void Dispose();
    }
}
