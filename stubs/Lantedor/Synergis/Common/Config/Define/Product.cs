// Stand-in for the framework's product definitions (the framework assembly is not here): the product's data folders
// and versions, and the installed products, which it reads from the registry keys an installer writes
// (HKLM\SOFTWARE\Lantedor\Products\<application type>: Version, InstallLocation, StreamingVersion).
// LANTEDOR_APPDATA, when set, points both data folders at another folder of this machine.
using System;
using System.IO;
using System.Reflection;
using Lantedor.Synergis.Common.Enumerations;
using Microsoft.Win32;

namespace Lantedor.Synergis.Common.Config.Define
{
    public static class Product
    {
        const string ProductsKey = @"SOFTWARE\Lantedor\Products";

        /// <summary>
        /// The streaming (protocol) versions of the product's releases.
        /// </summary>
        public enum StreamingVersion
        {
            Unknown = 0
        }

        /// <summary>
        /// The machine-wide data folder of the product (created when missing).
        /// </summary>
        public static string MachineApplicationData => DataFolder(Environment.SpecialFolder.CommonApplicationData);

        /// <summary>
        /// The user's local data folder of the product (created when missing).
        /// </summary>
        public static string LocalApplicationData => DataFolder(Environment.SpecialFolder.LocalApplicationData);

        public static Version CurrentAssemblyVersion => (Assembly.GetEntryAssembly() ?? typeof(Product).Assembly).GetName().Version;

        static string DataFolder(Environment.SpecialFolder folder)
        {
            string root = Environment.GetEnvironmentVariable("LANTEDOR_APPDATA");
            string path = string.IsNullOrEmpty(root) ? Path.Combine(Environment.GetFolderPath(folder), "Lantedor") : root;
            System.IO.Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// The installed product of this application type and streaming version, or null when none is installed.
        /// </summary>
        public static Configurations.Product GetInstalledProduct(ApplicationType applicationType, int streamingVersion)
        {
            Configurations.Product product = Read(applicationType.ToString());
            return product != null && product.StreamingVersion == streamingVersion ? product : null;
        }

        /// <summary>
        /// The installed product this program belongs to (the one installed in its folder), or null.
        /// </summary>
        public static Configurations.Product GetCurrentInstalledProduct()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(ProductsKey))
            {
                if (key == null)
                {
                    return null;
                }
                string folder = Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory).TrimEnd(Path.DirectorySeparatorChar);
                foreach (string name in key.GetSubKeyNames())
                {
                    Configurations.Product product = Read(name);
                    if (product != null && string.Equals(Path.GetFullPath(product.InstallLocation).TrimEnd(Path.DirectorySeparatorChar), folder, StringComparison.OrdinalIgnoreCase))
                    {
                        return product;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The release ("major.minor") of a streaming version, or "0" when it is not known.
        /// </summary>
        public static string GetStringVersionOfStreamingVersion(int streamingVersion)
        {
            Version version = GetVersionOfStreamingVersion(streamingVersion);
            return version == null ? "0" : version.ToString(2);
        }

        /// <summary>
        /// The release of an installed product with this streaming version, or null when none is installed.
        /// </summary>
        public static Version GetVersionOfStreamingVersion(int streamingVersion)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(ProductsKey))
            {
                if (key != null)
                {
                    foreach (string name in key.GetSubKeyNames())
                    {
                        Configurations.Product product = Read(name);
                        if (product != null && product.StreamingVersion == streamingVersion && Version.TryParse(product.Version, out Version version))
                        {
                            return version;
                        }
                    }
                }
            }
            return null;
        }

        static Configurations.Product Read(string name)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(ProductsKey + @"\" + name))
            {
                if (key == null)
                {
                    return null;
                }
                var product = new Configurations.Product
                {
                    Name = name,
                    Version = key.GetValue("Version") as string ?? "0.0.0.0",
                    InstallLocation = key.GetValue("InstallLocation") as string ?? string.Empty,
                    StreamingVersion = Convert.ToInt32(key.GetValue("StreamingVersion") ?? 0)
                };
                using (RegistryKey updates = key.OpenSubKey("Updates"))
                {
                    if (updates != null)
                    {
                        foreach (string update in updates.GetSubKeyNames())
                        {
                            using (RegistryKey entry = updates.OpenSubKey(update))
                            {
                                DateTime.TryParse(entry.GetValue("InstallDate") as string, out DateTime date);
                                product.InstalledUpdates.Add(new Configurations.InstalledUpdate(entry.GetValue("DisplayedName") as string ?? update, date));
                            }
                        }
                    }
                }
                return product;
            }
        }
    }
}
