namespace Lantedor.Platform.Windows.Data.Templates
{
    using System;
    using System.Windows;
    
    /// <summary>
    /// Loads one resource dictionary of templates and merges it into the application's resources.
    /// </summary>
    public static class TemplatesLoader
    {
        private static readonly ResourceDictionary s_resourceDictionary;
        private static readonly Uri s_templates;

        static TemplatesLoader()
        {
            // The dictionary is loaded once in the static constructor; a failure there surfaces as
            // a TypeInitializationException on the first use of the class.
            s_templates = new Uri("/Lantedor.Platform.Windows.Controls;component/Templates/Templates.xaml", UriKind.Relative);
            s_resourceDictionary = (ResourceDictionary)Application.LoadComponent(s_templates);
        }

        /// <summary>
        /// Loads all templates.
        /// </summary>
        public static void LoadTemplates()
        {
            // Needs a running Application; each call adds the same dictionary instance again, so
            // repeated calls merge it more than once.
            Application.Current.Resources.MergedDictionaries.Add(s_resourceDictionary);
        }
    }
}
