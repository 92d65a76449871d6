using System;
using System.Linq;
using System.Windows;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Merges the part's default styles (Themes/Generic.xaml) into the application's resources, once, for the
    /// controls that set DefaultStyleKey: the assembly names no theme dictionaries for WPF to look up by itself, so
    /// their styles apply as the application's implicit styles.
    /// </summary>
    internal static class GenericThemeDictionary
    {
        private static readonly Uri s_source = new Uri("/Lantedor.Platform.Windows.Controls;component/Themes/Generic.xaml", UriKind.Relative);
        private static readonly object s_lock = new object();
        private static bool s_isMerged;

        /// <summary>
        /// Merges the dictionary unless it is there already; without an application, or when the dictionary cannot be
        /// loaded, the controls keep the default look of their base class.
        /// </summary>
        public static void EnsureMerged()
        {
            Application application = Application.Current;
            if (application == null)
            {
                return;
            }

            lock (s_lock)
            {
                if (s_isMerged)
                {
                    return;
                }
                s_isMerged = true;
                try
                {
                    var dictionary = (ResourceDictionary)Application.LoadComponent(s_source);
                    if (!application.Resources.MergedDictionaries.Any(merged => merged.Source == s_source))
                    {
                        application.Resources.MergedDictionaries.Add(dictionary);
                    }
                }
                catch (Exception ex) when (ex is System.IO.IOException || ex is System.Windows.Markup.XamlParseException || ex is InvalidOperationException)
                {
                    System.Diagnostics.Trace.TraceWarning("The default styles of the controls cannot be loaded: " + ex.Message);
                }
            }
        }
    }
}
