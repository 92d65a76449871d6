/*
 * Builds a WPF pack URI to a component resource inside a given assembly, optionally pinned to that
 * assembly's version.
 */
using System;
using System.Reflection;

namespace Lantedor.Platform.Windows.Controls.Tree
{
    public static class ResourceUriHelper
    {
        public static Uri BuildUri(Assembly assembly, string componentPath, bool versionSpecific = true, UriKind kind = UriKind.Absolute)
        {
            AssemblyName assemblyName = assembly.GetName();
            string uri = versionSpecific ? $"/{assemblyName.Name};v{assemblyName.Version};component/{componentPath}" :
                $"/{assemblyName.Name};component/{componentPath}";
            if (kind == UriKind.Absolute || kind == UriKind.RelativeOrAbsolute)
                uri = "pack://application:,,," + uri;
            // The whole string, assembly name and path included, is lower-cased before the Uri is
            // built.
            return new Uri(uri.ToLowerInvariant(), kind);
        }
    }
}
