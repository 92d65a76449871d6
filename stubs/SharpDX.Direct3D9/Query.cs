// Stand-in for SharpDX.Direct3D9 (not served): a query; the in-memory device finishes its work as it is asked,
// so an issued event is signalled at once.
using System;

namespace SharpDX.Direct3D9
{
    public class Query : CppObject
    {
        private bool m_issued;

        public Query(Device device, QueryType type)
        {
            device.CheckAlive();
            Type = type;
            NativePointer = NativeObjectTable.Add(this);
        }

        public QueryType Type { get; }

        public void Issue(Issue flags)
        {
            if (flags == Direct3D9.Issue.End)
            {
                m_issued = true;
            }
        }

        public bool GetData(out bool data, bool flush)
        {
            data = m_issued;
            return m_issued;
        }

        protected override void Dispose(bool disposing)
        {
            if (NativePointer != IntPtr.Zero)
            {
                NativeObjectTable.Remove(NativePointer);
            }
            base.Dispose(disposing);
        }
    }
}
