// Stand-in for SharpDX.Direct3D9 (not served): the Direct3D 9Ex device.
using System;

namespace SharpDX.Direct3D9
{
    /// <summary>
    /// Unlike SharpDX, device type, window, flags and modes are ignored.
    /// </summary>
    public class DeviceEx : Device
    {
        public DeviceEx(IntPtr nativePointer)
            : base(nativePointer)
        {
        }

        public DeviceEx(Direct3DEx direct3D, int adapter, DeviceType deviceType, IntPtr controlHandle, CreateFlags createFlags, PresentParameters[] presentParameters, DisplayModeEx[] fullScreenDisplayMode)
            : base(direct3D, adapter, presentParameters)
        {
        }
    }
}
