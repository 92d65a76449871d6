// Stand-in for SharpDX.Direct3D9 (not served): the table that turns the "native pointers" of the in-memory devices,
// surfaces and textures back into their objects, as Direct3D does with its COM pointers.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace SharpDX.Direct3D9
{
    internal static class NativeObjectTable
    {
        private static readonly Dictionary<IntPtr, object> s_objects = new Dictionary<IntPtr, object>();

        public static IntPtr Add(object value)
        {
            IntPtr pointer = Marshal.AllocHGlobal(IntPtr.Size);
            lock (s_objects)
            {
                s_objects.Add(pointer, value);
            }
            return pointer;
        }

        public static T Get<T>(IntPtr pointer) where T : class
        {
            lock (s_objects)
            {
                object value;
                if (pointer == IntPtr.Zero || !s_objects.TryGetValue(pointer, out value) || !(value is T))
                {
                    throw new ArgumentException("The pointer does not refer to a live " + typeof(T).Name, nameof(pointer));
                }
                return (T)value;
            }
        }

        public static void Remove(IntPtr pointer)
        {
            lock (s_objects)
            {
                if (s_objects.Remove(pointer))
                {
                    Marshal.FreeHGlobal(pointer);
                }
            }
        }
    }
}
