/*
 * Base of multi-value converters that need a workspace. Initialize stores the workspace and reads
 * its proxy once, so derived Convert methods can use both properties. Both stay null until
 * Initialize is called.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;

namespace Lantedor.Synergis.Windows.Data.Converters
{
    /// <summary>
    /// A multi-value converter that works with a workspace and its proxy, given by Initialize.
    /// </summary>
    public abstract class MultiWorkspaceConverter : IMultiValueConverter
    {
        public IDatastoreProxy Proxy { get; private set; }

        public IWorkspace Workspace { get; private set; }

        public virtual void Initialize(IWorkspace workspace)
        {
            if (workspace == null)
            {
                throw new ArgumentNullException();
            }
            this.Workspace = workspace;
            // The proxy is read once, here, and kept as it was at this moment.
            this.Proxy = workspace.Proxy;
        }

        public abstract object Convert(object[] values, Type targetType, object parameter, CultureInfo culture);

        /// <summary>
        /// Conversion back is not supported, so any two-way binding through this converter throws.
        /// </summary>
        public virtual object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
