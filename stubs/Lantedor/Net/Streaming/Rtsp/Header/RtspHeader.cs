// Stand-in for the RTSP/RTP streaming library (not available here): the header fields of an RTSP message.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lantedor.Net.Streaming.Rtsp.Header
{
    public sealed class RtspHeader
    {
        private readonly List<RtspHeaderField> m_fields = new List<RtspHeaderField>();

        public IEnumerable<RtspHeaderField> Fields => m_fields;

        /// <summary>
        /// Adds the field, in place of a field of the same name.
        /// </summary>
        public void Add(RtspHeaderField field)
        {
            m_fields.RemoveAll(f => string.Equals(f.Name, field.Name, StringComparison.OrdinalIgnoreCase));
            m_fields.Add(field);
        }

        /// <summary>
        /// The field of that name (case does not matter), or null.
        /// </summary>
        public RtspHeaderField GetHeaderField(string name)
        {
            return m_fields.FirstOrDefault(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public override string ToString()
        {
            return string.Concat(m_fields.Select(f => f + "\r\n"));
        }
    }
}
