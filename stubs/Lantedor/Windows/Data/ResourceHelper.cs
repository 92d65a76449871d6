// Stand-in for the WPF data helpers (not available here): merges a resource dictionary of an assembly into the
// application's resources once.
using System;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace Lantedor.Windows.Data
{
    public static class ResourceHelper
    {
        /// <summary>
        /// Merges the assembly's resource dictionary at the relative path (e.g. "Folder/File.xaml") into the application's
        /// resources, unless it is there already; false when there is no application or the dictionary cannot be loaded.
        /// </summary>
        public static bool TryMergeResourceDictionary(System.Windows.Application application, Assembly assembly, string relativePath)
        {
            if (application == null || assembly == null || string.IsNullOrEmpty(relativePath))
            {
                return false;
            }
            var source = new Uri("pack://application:,,,/" + assembly.GetName().Name + ";component/" + relativePath.TrimStart('/'), UriKind.Absolute);
            if (application.Resources.MergedDictionaries.Any(dictionary => dictionary.Source == source))
            {
                return true;
            }
            try
            {
                application.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = source });
                return true;
            }
            catch (Exception ex) when (ex is System.IO.IOException || ex is System.Windows.Markup.XamlParseException || ex is InvalidOperationException)
            {
                return false;
            }
        }
    }
}
