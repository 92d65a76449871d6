using System;
using System.Globalization;
using System.Reflection;
using System.Windows.Data;
using System.Windows.Media;

using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Synergis.Windows.Data.Converters
{
    /// <summary>
    /// Value converter that returns a color based on the GUID's running state.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    [ValueConversion(typeof(Guid), typeof(string))]
    public class EntityToRunningStateForegroundConverter : WorkspaceConverter
    {
        /// <summary>
        /// Gets or sets the normal brush.
        /// </summary>
        /// <value>The normal brush.</value>
        public SolidColorBrush NormalBrush;

        /// <summary>
        /// Gets or sets the not running brush.
        /// </summary>
        /// <value>The not running brush.</value>
        public SolidColorBrush NotRunningBrush;

        /// <summary>
        /// Gets or sets the warning brush.
        /// </summary>
        /// <value>The warning brush.</value>
        public SolidColorBrush WarningBrush;

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">Parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            SolidColorBrush notRunningBrush = NotRunningBrush ?? DefaultNotRunningBrush;

            if (Proxy != null && value is Guid)
            {
                Guid guidValue = (Guid)value;

                if (guidValue != Guid.Empty)
                {
                    var warningBrush = WarningBrush ?? DefaultWarningBrush;
                    var normalBrush = NormalBrush ?? DefaultNormalBrush;
                    var entity = Proxy.EntityManager.GetEntity<IBOEntity>(guidValue);

                    if (entity == null)
                    {
                        return notRunningBrush;
                    }

                    switch (entity.RunningState)
                    {
                        case Common.Enumerations.RunningState.Stopped:
                            return notRunningBrush;
                        case Common.Enumerations.RunningState.Warning:
                            return warningBrush;
                        default:
                            return normalBrush;
                    }
                }
            }

            return notRunningBrush;
        }

        /// <summary>
        /// The default not running brush
        /// </summary>
        public new static readonly SolidColorBrush DefaultNotRunningBrush = new SolidColorBrush(Color.FromRgb(0xFF, 0x33, 0x33));

        private static readonly SolidColorBrush DefaultNormalBrush = new SolidColorBrush(Colors.White);

        private static readonly SolidColorBrush DefaultWarningBrush = new SolidColorBrush(Colors.Yellow);
    }
}
