// Stand-in for the directory client's entity contract (the framework assembly is not here): the streams of a camera,
// by kind (a StreamingType guid) and mode, as addresses.
using System.Collections.Generic;
using System.Linq;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public class CameraStreams
    {
        readonly List<KeyValuePair<KeyValuePair<System.Guid, StreamingMode>, string>> m_streams = new List<KeyValuePair<KeyValuePair<System.Guid, StreamingMode>, string>>();

        public void Add(System.Guid type, StreamingMode mode, string address)
        {
            m_streams.Add(new KeyValuePair<KeyValuePair<System.Guid, StreamingMode>, string>(new KeyValuePair<System.Guid, StreamingMode>(type, mode), address));
        }

        /// <summary>
        /// The addresses of the streams of a kind and mode.
        /// </summary>
        public IList<string> Get(System.Guid type, StreamingMode mode)
        {
            return m_streams.Where(s => s.Key.Key == type && s.Key.Value == mode).Select(s => s.Value).ToList();
        }
    }
}
