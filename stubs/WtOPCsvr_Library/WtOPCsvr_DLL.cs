// Stand-in for the OPC server toolkit (a native OPC server DLL and its wrapper; not available here): the server's
// tags are a table in memory. The program creates, updates and removes tags; an OPC client (here: the client
// methods at the end, used by tests and tries) connects, reads tags and writes writable ones, and a write reaches
// the program through the callback it gave to EnableWriteNotification. Registration writes the server's class
// entries under the current user's registry (Mono keeps them in its own registry store).
using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace WtOPCsvr_Library
{
    public static class WtOPCsvr_DLL
    {
        public const ushort OPC_QUALITY_BAD = 0x00;

        public const ushort OPC_QUALITY_GOOD = 0xC0;

        /// <summary>
        /// Told of a client's write to a writable tag: its handle and the value written.
        /// </summary>
        public delegate void WriteNotificationHandler(uint hItem, object value);

        sealed class Tag
        {
            public string Name;
            public object Value;
            public ushort Quality;
            public bool IsWritable;
        }

        static readonly object s_lock = new object();
        static readonly Dictionary<uint, Tag> s_tags = new Dictionary<uint, Tag>();
        static uint s_nextHandle = 1;
        static int s_clients;
        static WriteNotificationHandler s_writeNotification;

        static string s_vendorInfo;

        public static bool SetVendorInfo(string vendorInfo)
        {
            s_vendorInfo = vendorInfo;
            return true;
        }

        /// <summary>
        /// Creates a tag and answers its handle, or 0 when a tag of that name exists.
        /// </summary>
        public static uint CreateTag(string name, object value, ushort quality, bool isWritable)
        {
            lock (s_lock)
            {
                foreach (Tag tag in s_tags.Values)
                {
                    if (tag.Name == name)
                    {
                        return 0;
                    }
                }
                uint handle = s_nextHandle++;
                s_tags.Add(handle, new Tag { Name = name, Value = ToVariant(value, null), Quality = quality, IsWritable = isWritable });
                return handle;
            }
        }

        public static bool UpdateTag(uint handle, object value, ushort quality)
        {
            lock (s_lock)
            {
                Tag tag;
                if (!s_tags.TryGetValue(handle, out tag))
                {
                    return false;
                }
                tag.Value = ToVariant(value, tag.Value);
                tag.Quality = quality;
                return true;
            }
        }

        public static bool RemoveTag(uint handle)
        {
            lock (s_lock)
            {
                return s_tags.Remove(handle);
            }
        }

        public static void EnableWriteNotification(WriteNotificationHandler callback)
        {
            s_writeNotification = callback;
        }

        /// <summary>
        /// Registers the server's class under its prog id, started by the program at exePath.
        /// </summary>
        public static bool UpdateRegistry(byte[] classId, string progId, string description, string exePath)
        {
            try
            {
                string clsid = new Guid(classId).ToString("B");
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\" + progId))
                {
                    key.SetValue("", description);
                    key.CreateSubKey("CLSID").SetValue("", clsid);
                }
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\CLSID\" + clsid))
                {
                    key.SetValue("", description);
                    key.CreateSubKey("ProgID").SetValue("", progId);
                    key.CreateSubKey("LocalServer32").SetValue("", exePath);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Removes the registration; false when the server was not registered.
        /// </summary>
        public static bool UnregisterServer(byte[] classId, string progId)
        {
            try
            {
                string clsid = new Guid(classId).ToString("B");
                using (RegistryKey classes = Registry.CurrentUser.OpenSubKey(@"Software\Classes", true))
                {
                    if (classes == null || classes.OpenSubKey(progId) == null)
                    {
                        return false;
                    }
                    classes.DeleteSubKeyTree(progId);
                    classes.DeleteSubKeyTree(@"CLSID\" + clsid, false);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Asks every client to disconnect; they let go of their tags.
        /// </summary>
        public static bool RequestDisconnect()
        {
            lock (s_lock)
            {
                s_clients = 0;
            }
            return true;
        }

        public static int NumbrClientConnections()
        {
            lock (s_lock)
            {
                return s_clients;
            }
        }

        /// <summary>
        /// A client connects to the server.
        /// </summary>
        public static void ConnectClient()
        {
            lock (s_lock)
            {
                s_clients++;
            }
        }

        /// <summary>
        /// A client reads a tag by its name; false when there is none.
        /// </summary>
        public static bool ReadTag(string name, out object value, out ushort quality)
        {
            lock (s_lock)
            {
                foreach (Tag tag in s_tags.Values)
                {
                    if (tag.Name == name)
                    {
                        value = tag.Value;
                        quality = tag.Quality;
                        return true;
                    }
                }
            }
            value = null;
            quality = OPC_QUALITY_BAD;
            return false;
        }

        /// <summary>
        /// A client writes a tag by its name: the program is told through its write callback. False when the tag
        /// does not exist or is read-only.
        /// </summary>
        public static bool WriteTag(string name, object value)
        {
            uint handle = 0;
            lock (s_lock)
            {
                foreach (KeyValuePair<uint, Tag> entry in s_tags)
                {
                    if (entry.Value.Name == name && entry.Value.IsWritable)
                    {
                        handle = entry.Key;
                    }
                }
            }
            WriteNotificationHandler notification = s_writeNotification;
            if (handle == 0 || notification == null)
            {
                return false;
            }
            notification(handle, value);
            return true;
        }

        /// <summary>
        /// A tag holds what an OPC variant would: an enumeration value as its number, a new value in the type
        /// of the tag's current one (its canonical type) where it converts.
        /// </summary>
        static object ToVariant(object value, object current)
        {
            if (value is Enum)
            {
                value = Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType()));
            }
            if (current != null && value is IConvertible && current is IConvertible && value.GetType() != current.GetType())
            {
                try
                {
                    return Convert.ChangeType(value, current.GetType());
                }
                catch (Exception)
                {
                }
            }
            return value;
        }
    }
}
