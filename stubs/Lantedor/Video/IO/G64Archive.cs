// Stand-in for the media archive reader (the framework's file format library is not here): an open archive (.g64) file
// and its header (see G64Header for the layout).
using System;
using System.IO;

namespace Lantedor.Video.IO
{
    public sealed class G64Archive : IDisposable
    {
        readonly Stream m_stream;

        public G64Archive(Stream stream)
        {
            m_stream = stream;
            Header = G64Header.Read(stream);
        }

        public G64Header Header { get; }

        public void Dispose()
        {
            m_stream.Dispose();
        }
    }
}
