/*
 * Base for multi-value converters that need a datastore proxy: Initialize stores the proxy,
 * Convert returns null unless overridden, and ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;

namespace Lantedor.Synergis.Windows.Data.Converters
{
    public class ProxyMultiConverter : IMultiValueConverter
    {
        /// <summary>
        /// Stays null until Initialize is called, which is the only place that sets it.
        /// </summary>
        public IDatastoreProxy Proxy { get; private set; }

        public ProxyMultiConverter()
        {

        }

        /// <summary>
        /// Can be called again to replace the proxy; a null argument is stored without a check.
        /// </summary>
        public void Initialize(IDatastoreProxy proxy)
        {
            Proxy = proxy;
        }

        public virtual object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
        public virtual object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("ConvertBack not supported");
        }
    }
}
