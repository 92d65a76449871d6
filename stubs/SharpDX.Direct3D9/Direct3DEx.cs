// Stand-in for SharpDX.Direct3D9 (not served): the Direct3D 9Ex entry object; it offers one adapter per screen.
using System;
using System.Linq;
using System.Windows.Forms;

namespace SharpDX.Direct3D9
{
    public class Direct3DEx : CppObject
    {
        private readonly string[] m_adapterNames;

        public Direct3DEx()
        {
            try
            {
                m_adapterNames = Screen.AllScreens.Select(screen => screen.DeviceName).ToArray();
            }
            catch (Exception)
            {
                // No display to ask (a server without a screen): one adapter, as Direct3D gives then.
                m_adapterNames = new string[0];
            }
            if (m_adapterNames.Length == 0)
            {
                m_adapterNames = new[] { @"\\.\DISPLAY1" };
            }
            NativePointer = NativeObjectTable.Add(this);
        }

        public int AdapterCount => m_adapterNames.Length;

        public AdapterIdentifier GetAdapterIdentifier(int adapter)
        {
            CheckAdapter(adapter);
            return new AdapterIdentifier { DeviceName = m_adapterNames[adapter] };
        }

        internal void CheckAdapter(int adapter)
        {
            if (adapter < 0 || adapter >= m_adapterNames.Length)
            {
                throw new SharpDXException(unchecked((int)0x8876086C), "D3DERR_INVALIDCALL: no adapter " + adapter);
            }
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
