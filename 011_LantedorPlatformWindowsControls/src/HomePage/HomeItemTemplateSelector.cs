using System;
using System.Windows;
using System.Windows.Controls;

namespace Lantedor.Platform.Windows.Controls.HomePage
{
    /// <summary>
    /// Determines the DataTemplate to be used by ItemsControls to display HomeItems
    /// </summary>
    internal sealed class HomeItemTemplateSelector : DataTemplateSelector
    {
        private static readonly System.Windows.ResourceDictionary s_rd;

        //---------------------------------------------------------------------------------------
        /// <summary>
        /// Static constructor to load the resource dictionary once.
        /// </summary>
        //---------------------------------------------------------------------------------------
        static HomeItemTemplateSelector()
        {
            s_rd = System.Windows.Application.LoadComponent(new Uri(@"Lantedor.Platform.Windows.Controls;;;Component\HomePage\Resources\HomePageResources.xaml", UriKind.Relative)) as ResourceDictionary;
        }

        //---------------------------------------------------------------------------------------
        /// <summary>
        /// When overridden in a derived class, returns a class that derives from DataTemplate
        /// based on custom logic.
        /// </summary>
        /// <param name="item">
        /// The data object for which to select the template.
        /// </param>
        /// <param name="container">
        /// The data-bound object.
        /// </param>
        /// <returns>
        /// Returns a DataTemplate or null. The default value is null.
        /// </returns>
        //---------------------------------------------------------------------------------------
        public override System.Windows.DataTemplate SelectTemplate(object item, System.Windows.DependencyObject container)
        {
            Platform.Interfaces.Home.IHomeItem homeItem = item as Platform.Interfaces.Home.IHomeItem;
            if (homeItem != null)
            {
                if (homeItem is UserTaskItem)
                    return (System.Windows.DataTemplate)s_rd["UserTaskItemSearchTemplate"];

                return (System.Windows.DataTemplate)s_rd["HomeItemSearchTemplate"];
            }

            return null;
        }
    }
}
