using System;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.DSProxy;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Windows.Data.Interfaces;
using Lantedor.Windows.Controls;

namespace Lantedor.Platform.Windows.Controls.Configurations
{
    /// <summary>
    /// Saves the changes made to the configuration of entities and reports the errors the directory returns.
    /// </summary>
    public static class EntityConfigurationHelper
    {
        /// <summary>
        /// Saves the changes made to the entities; an error the directory returns is shown.
        /// </summary>
        /// <returns>True when the changes were saved.</returns>
        public static bool UpdateDS(IWorkspace workspace)
        {
            SystemError error;
            bool result = workspace.Proxy.EntityManager.UpdateDS(out error);
            if (!result)
            {
                DisplayErrorMessage(workspace.Proxy, error);
            }
            return result;
        }

        /// <summary>
        /// Shows the error the directory returned for a change.
        /// </summary>
        public static void DisplayErrorMessage(IDatastoreProxy proxy, SystemError error)
        {
            string message = error != null ? error.GetResourceMessage() : TLanguage.GetString(1062);
            EmoMessageBox.Show(message, string.Empty, TLanguage.GetString(19), EmoMessageBoxImage.Warning);
        }

        /// <summary>
        /// Shows the error of a change the directory refused and brings the page that made it to the front.
        /// </summary>
        public static void HandleProxyException(DirectoryProxyException exception, IConfigurationTabPage tabPage)
        {
            EmoMessageBox.Show(exception.Message, string.Empty, TLanguage.GetString(19), EmoMessageBoxImage.Warning);
            if (tabPage != null)
            {
                tabPage.BringToFocus();
            }
        }
    }
}
