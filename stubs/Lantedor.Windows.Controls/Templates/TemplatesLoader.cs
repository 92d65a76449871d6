// Stand-in for the WPF toolkit's templates (the toolkit's theme resources are not here): merges the toolkit's resource
// dictionary into the application's resources; the stand-in toolkit has no templates of its own, so it is empty.
using System.Windows;

namespace Lantedor.Windows.Controls.Templates
{
    public static class TemplatesLoader
    {
        static readonly ResourceDictionary s_resources = new ResourceDictionary();

        public static void LoadTemplates()
        {
            if (Application.Current != null && !Application.Current.Resources.MergedDictionaries.Contains(s_resources))
            {
                Application.Current.Resources.MergedDictionaries.Add(s_resources);
            }
        }
    }
}
