/*
 * Gathers the WPF resource dictionaries named by FieldResourcesAttribute on every assembly loaded
 * in the current AppDomain and merges them into one shared dictionary that serves lookups and
 * converter lists. The static constructor does a first load. LoadResources can be called again
 * later to pick up assemblies loaded since, and the list of loaded URIs keeps any location from
 * being merged twice. GetResource and GetWorkspaceConverters read only the merged result, so they
 * see only the assemblies present at the last load.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using System.Reflection;
using System.Windows;
using Lantedor.Synergis.Windows.Data.Converters;
using Lantedor.Windows.Data.Diagnostics;

namespace Lantedor.Synergis.Windows.Data.Fields
{
    /// <summary>
    /// A provider for all fields' resources.
    /// </summary>
    public static class FieldResourcesProvider
    {
        #region Fields

        private static readonly ResourceDictionary s_resources;
        private static readonly List<Uri> s_loadedResources;
        #endregion

        #region Constructor

        /// <summary>
        /// Static constructor
        /// </summary>
        static FieldResourcesProvider()
        {
            s_resources = new ResourceDictionary();
            s_loadedResources = new List<Uri>();
            LoadResources();
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// Loads all resources.
        /// </summary>
        public static void LoadResources()
        {
            foreach (var item in AppDomain.CurrentDomain.GetAssemblies())
            {
                var attribs = (FieldResourcesAttribute[])item.GetCustomAttributes(typeof(FieldResourcesAttribute), false);
                foreach (var attrib in attribs)
                {
                    AssemblyName assemblyName = item.GetName();
                    // For an assembly named Reports whose attribute Location is Fields.xaml, this
                    // builds "/Reports;component/Fields.xaml", a relative pack path into that
                    // assembly.
                    string location = string.Format("/{0};component/{1}", assemblyName.Name, attrib.Location);

                    try
                    {
                        var uri = new Uri(location, UriKind.Relative);
                        if (s_loadedResources.Contains(uri))
                            continue;
                        
                        // The URI is recorded before loading, so a location that throws or is not
                        // a dictionary is never retried on later calls.
                        s_loadedResources.Add(uri);
                        
                        // A component that is not a ResourceDictionary casts to null and is
                        // skipped.
                        var res = System.Windows.Application.LoadComponent(uri) as ResourceDictionary;
                        if (res != null)
                            s_resources.MergedDictionaries.Add(res);
                    }
                    catch (Exception ex)
                    {
                        // A failure is only traced; the loop goes on with the next attribute and
                        // assembly.
                        ApplicationDiagnostic.Trace(string.Format("Unable to load resources from the report's assembly {0}", item.FullName), ex);
                    }
                }
            }
        }

        /// <summary>
        /// Gets a resource from the fields' resources.
        /// </summary>
        /// <param name="key">The key of the object to return.</param>
        /// <returns></returns>
        public static object GetResource(string key)
        {
            // A missing key gives null instead of an exception.
            if (s_resources.Contains(key))
                return s_resources[key];
            return null;
        }

        /// <summary>
        /// Gets a list of all the workspace converters
        /// </summary>
        /// <returns></returns>
        public static List<WorkspaceConverter> GetWorkspaceConverters()
        {
            var converters = new List<WorkspaceConverter>();

            // Only the entries of each directly merged dictionary are scanned, in merge order, so
            // the list follows assembly load order.
            foreach(ResourceDictionary resourceDictionary in s_resources.MergedDictionaries)
            {
                 foreach(var value in resourceDictionary.Values)
                 {
                     if (value is WorkspaceConverter)
                         converters.Add(value as WorkspaceConverter);
                 }
            }

            return converters;
        }

        #endregion
    }
}
