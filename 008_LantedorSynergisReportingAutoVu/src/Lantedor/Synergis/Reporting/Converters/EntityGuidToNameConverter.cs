/*
 * Turns a grid row, or a bare value, into the name of the entity whose guid it holds; for a row,
 * the guid is read from the column named at construction.
 */
namespace Lantedor.Synergis.Reporting.Converters
{
    using System;
    using System.Data;
    using System.Globalization;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.Synergis.Windows.Data.Converters;

    /// <summary>
    /// Shows the name of the entity whose id is a row's value of a column.
    /// </summary>
    public sealed class EntityGuidToNameConverter : WorkspaceConverter
    {
        readonly string m_guidFieldName;

        public EntityGuidToNameConverter(string guidFieldName)
        {
            m_guidFieldName = guidFieldName;
        }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Accepts a DataRowView, as bound rows usually are, or a DataRow.
            DataRow row = value is DataRowView view ? view.Row : value as DataRow;
            // When the value is not a row, or the row lacks the column, the value itself is used
            // as the id.
            object id = row != null && row.Table.Columns.Contains(m_guidFieldName) ? row[m_guidFieldName] : value;
            // An id that is not a Guid, a missing Proxy or an unknown entity each give an empty
            // string.
            return id is Guid guid && Proxy != null ? Proxy.EntityManager.GetEntity<IBOEntity>(guid)?.Name ?? string.Empty : string.Empty;
        }
    }
}
