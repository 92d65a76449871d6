using System;
using System.Collections.ObjectModel;
using System.Linq;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Common.Core.CustomFields;
using Lantedor.Platform.Windows.Controls.TypedFields.TypedFieldItems;
using Lantedor.Sentinel.Common.Interfaces.CustomFields;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Platform.Windows.Controls.CustomFields.Editor
{
    /// <summary>
    /// The custom fields of an entity being edited: one editing item per custom field the administrators gave the
    /// entity's type, set to the entity's value (or to the field's default for a new entity). A change of any item is
    /// told by CustomFieldItemValueChanged; SaveCustomFieldList writes the values back to the entity.
    /// </summary>
    public class CustomFieldsModel : IDisposable
    {
        private bool m_isDisposed;

        public CustomFieldsModel(IWorkspace workspace, Guid entity, EntityTypeData entityType)
        {
            if (workspace == null)
            {
                throw new ArgumentNullException(nameof(workspace));
            }

            Entity = entity;
            EntityType = entityType;
            Items = new ObservableCollection<TypedFieldItemValueBase>();

            ICustomFieldEntity customFieldEntity = entity != Guid.Empty && workspace.Proxy != null
                ? workspace.Proxy.EntityManager.GetEntity<IBOEntity>(entity) as ICustomFieldEntity
                : null;
            if (workspace.Proxy == null)
            {
                return;
            }

            foreach (ICustomField customField in CustomFieldHelper.GetRelatedCustomFields(workspace.Proxy, entityType))
            {
                TypedFieldItemValueBase item = CustomFieldItemHelper.CreateCustomFieldItem(workspace, customField);
                if (item == null)
                {
                    continue;
                }

                object value = customFieldEntity?.GetCustomFieldValue(customField.Guid);
                if (value != null)
                {
                    item.SetValue(value);
                }

                item.ValueChanged += OnItemValueChanged;
                Items.Add(item);
            }
        }

        /// <summary>
        /// Raised when the value of one of the custom fields changes.
        /// </summary>
        public event EventHandler<TypedFieldEventArgs> CustomFieldItemValueChanged;

        /// <summary>
        /// Gets the entity whose custom fields are edited (Guid.Empty for a new entity).
        /// </summary>
        public Guid Entity { get; private set; }

        /// <summary>
        /// Gets the type of the entity.
        /// </summary>
        public EntityTypeData EntityType { get; private set; }

        /// <summary>
        /// Gets the editing items, one per custom field of the entity's type.
        /// </summary>
        public ObservableCollection<TypedFieldItemValueBase> Items { get; private set; }

        public void Dispose()
        {
            if (m_isDisposed)
            {
                return;
            }
            m_isDisposed = true;
            foreach (TypedFieldItemValueBase item in Items)
            {
                item.ValueChanged -= OnItemValueChanged;
                item.Dispose();
            }
            Items.Clear();
        }

        /// <summary>
        /// Whether every custom field holds a valid value (a mandatory field a value at all).
        /// </summary>
        public bool IsValid()
        {
            return Items.All(item => item.IsValueValid());
        }

        /// <summary>
        /// Writes the values of the custom fields to the entity (pictures by the guid of their image).
        /// </summary>
        public void SaveCustomFieldList(IBOEntity entity)
        {
            var customFieldEntity = entity as ICustomFieldEntity;
            if (customFieldEntity == null)
            {
                return;
            }

            foreach (TypedFieldItemValueBase item in Items)
            {
                if (item.Type == CustomFieldType.Image)
                {
                    customFieldEntity.SetCustomFieldImageValue(item.GuidValue, item.Value is Guid imageGuid ? imageGuid : Guid.Empty);
                }
                else
                {
                    customFieldEntity.SetCustomFieldValue(item.GuidValue, item.Value);
                }
            }
        }

        private void OnItemValueChanged(object sender, TypedFieldEventArgs e)
        {
            CustomFieldItemValueChanged?.Invoke(this, e);
        }
    }
}
