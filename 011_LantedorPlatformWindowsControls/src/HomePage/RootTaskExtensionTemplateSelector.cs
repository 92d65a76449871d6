/*
 * Chooses the data template for a root-level task extension from a shared resource dictionary.
 * Separators, items with children, and plain non-category items each map to their own template
 * key, and anything else gets no template.
 */
using Lantedor.Workspace.Tasks;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Lantedor.Platform.Windows.Controls.HomePage
{
    internal sealed class RootTaskExtensionTemplateSelector : DataTemplateSelector
    {
        #region Fields

        /// <summary>
        /// Loaded once, when the type is first used, and shared by every instance; if the loaded
        /// component isn't a ResourceDictionary, the field is null.
        /// </summary>
        private static readonly ResourceDictionary s_rd = Application.LoadComponent(
           new Uri("Lantedor.Platform.Windows.Controls;;;Component\\HomePage\\Resources\\HomePageResources.xaml", UriKind.Relative)) as ResourceDictionary;

        #endregion

        #region Methods

        /// <summary>
        /// Selects the template.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="container">The container.</param>
        /// <returns></returns>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var task = item as ITaskExtension;

            if (task != null)
            {
                if (task.IsSeparator)
                    return s_rd["SeparatorTemplate"] as DataTemplate;

                if (task.HasChildren)
                    return s_rd["RootTaskExtensionCategoryTemplate"] as DataTemplate;

                if (task.IsCategory == false)
                    return s_rd["TaskExtensionTemplate"] as DataTemplate;
            }

            return null;
        }

        #endregion
    }
}
