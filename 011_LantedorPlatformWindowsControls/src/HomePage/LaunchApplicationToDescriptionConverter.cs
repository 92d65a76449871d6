/*
 * Picks a localized description string using only the workspace's application type; the bound
 * value, target type, parameter and culture are ignored.
 */
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Interfaces;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Windows.Data.Converters;
using System;
using System.Globalization;

namespace Lantedor.Platform.Windows.Controls.HomePage
{
    /// <summary>
    /// A value converter that returns an application description based on a specific application type.
    /// </summary>
    internal sealed class LaunchApplicationToDescriptionConverter : WorkspaceConverter
    {
        /// <inheritdoc />
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // With no workspace there is no application type to read, so control falls through to
            // the empty-string result.
            if (Workspace != null)
            {
                // The cast runs on each check, so a workspace that does not implement
                // IApplicationAware throws InvalidCastException instead of returning empty.
                if (((IApplicationAware)Workspace).ApplicationType == ApplicationType.Sentinel)
                {
                    return TLanguage.GetString(9609);
                }
                if (((IApplicationAware)Workspace).ApplicationType == ApplicationType.Sectura)
                {
                    return TLanguage.GetString(9608);
                }
            }

            // Any other application type also ends here, giving an empty string rather than null.
            return string.Empty;
        }
    }
}
