// Stand-in for the SDK's field list (the framework assembly is not here): the fields of a report query that a criteria
// is initialized from, and the values of one record (an event, a report row) by field name.
using System.Collections.Generic;
using Lantedor.Synergis.Common.Interfaces.Reporting;

namespace Lantedor.Synergis.Common.Interfaces.Fields
{
    public class FieldsCollection : List<IField>
    {
        readonly Dictionary<string, object> m_values = new Dictionary<string, object>();

        public FieldsCollection()
        {
        }

        /// <summary>
        /// A copy of another record's fields and values.
        /// </summary>
        public FieldsCollection(FieldsCollection fields)
            : base(fields)
        {
            foreach (KeyValuePair<string, object> value in fields.m_values)
            {
                m_values.Add(value.Key, value.Value);
            }
        }

        /// <summary>
        /// The values of a report row, by the names of its columns.
        /// </summary>
        public FieldsCollection(System.Data.DataRow row)
        {
            foreach (System.Data.DataColumn column in row.Table.Columns)
            {
                m_values.Add(column.ColumnName, row.IsNull(column) ? null : row[column]);
            }
        }

        /// <summary>
        /// The value of a field of the record, or null when the record has no such field.
        /// </summary>
        public object this[string name]
        {
            get
            {
                object value;
                return m_values.TryGetValue(name, out value) ? value : null;
            }
            set { m_values[name] = value; }
        }

        /// <summary>
        /// Adds a field's value to the record.
        /// </summary>
        public void Add(string name, object value)
        {
            m_values.Add(name, value);
        }

        /// <summary>
        /// Whether the record has a value for this field.
        /// </summary>
        public bool Contains(string name)
        {
            return m_values.ContainsKey(name);
        }

        public bool Remove(string name)
        {
            return m_values.Remove(name);
        }

        /// <summary>
        /// The value of a field when the record has one of that type, else the type's default.
        /// </summary>
        public T GetValueOrDefault<T>(string name)
        {
            object value;
            return m_values.TryGetValue(name, out value) && value is T ? (T)value : default(T);
        }
    }
}
