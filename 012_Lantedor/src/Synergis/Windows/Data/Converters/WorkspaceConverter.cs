using System;
using System.Globalization;
using System.Windows.Data;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;

namespace Lantedor.Synergis.Windows.Data.Converters
{
    /// <summary>
    /// Base class used for converters that need to interact with the EntityManager.
    /// </summary>
    public abstract class WorkspaceConverter : IValueConverter
    {
        /// <summary>
        /// Datastore proxy instance.
        /// </summary>
        public IDatastoreProxy Proxy { get; private set; }

        /// <summary>
        /// Datastore workspace instance.
        /// </summary>
        public IWorkspace Workspace { get; private set; }

        /// <summary>
        /// Initializes the converter.
        /// </summary>
        /// <param name="workspace"></param>
        public virtual void Initialize( IWorkspace workspace )
        {
            if ( workspace == null )
            {
                throw new ArgumentNullException();
            }
            this.Workspace = workspace;
            this.Proxy = workspace.Proxy;
        }

        /// <summary>
        /// Converts a value. 
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>A converted value. If the method returns null, the valid null value is used.</returns>
        public virtual object Convert( object value, Type targetType, object parameter, CultureInfo culture )
        {
            return null;
        }

        /// <summary>
        /// Converts a value. 
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>A converted value. If the method returns null, the valid null value is used.</returns>
        public virtual object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
        {
            return null;
        }

    }
}
