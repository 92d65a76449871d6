/*
 * The events of a page, each a record of fields. Every added, replaced or removed event, and a
 * clear, raises Modified once.
 */
using System;
using System.Collections.ObjectModel;
using Lantedor.Epsilon.Common.Interfaces.Pages;
using Lantedor.Synergis.Common.Interfaces.Fields;

namespace Lantedor.Synergis.Tiles.Events
{
    /// <summary>
    /// Represents a list of events that tells of its changes.
    /// </summary>
    public class EventCollection : Collection<FieldsCollection>, IEventCollection
    {
        /// <summary>
        /// Occurs when the list changes.
        /// </summary>
        public event EventHandler Modified;

        /// <inheritdoc />
        protected override void InsertItem(int index, FieldsCollection item)
        {
            base.InsertItem(index, item);
            OnModified();
        }

        /// <inheritdoc />
        protected override void SetItem(int index, FieldsCollection item)
        {
            base.SetItem(index, item);
            OnModified();
        }

        /// <inheritdoc />
        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            OnModified();
        }

        /// <inheritdoc />
        protected override void ClearItems()
        {
            base.ClearItems();
            OnModified();
        }

        private void OnModified()
        {
            Modified?.Invoke(this, EventArgs.Empty);
        }
    }
}
