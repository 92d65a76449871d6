/*
 * Implements a custom field that refers to an entity by its Guid, with Guid.Empty meaning no
 * entity is selected. Values are read from and written to the GuidValue member of the XML column
 * key pair. ValueAsText resolves the entity's name through the workspace proxy's entity manager,
 * so Initialize must have stored a workspace before a non-empty value is shown as text.
 */
using System;
using System.Windows;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Common.Interfaces.CustomFields;
using Lantedor.Sentinel.Common.XmlBusinessObjects.CustomField;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Platform.Windows.Controls.TypedFields.TypedFieldItems
{
    internal class TypedFieldItemEntity : TypedFieldItemValueBase
    {
        #region Private IVars

        internal static readonly DependencyProperty EntityValueProperty =
            DependencyProperty.Register("EntityValue", typeof(Guid), typeof(TypedFieldItemEntity), new PropertyMetadata(TypedFieldItem.OnPropertyValueChanged));

        /// <summary>
        /// Set by Initialize and read by ValueAsText to reach the datastore proxy.
        /// </summary>
        public static readonly DependencyProperty WorkspaceProperty = DependencyProperty.Register("Workspace", typeof(IWorkspace), typeof(TypedFieldItemEntity));

        #endregion

        #region Constructors

        public TypedFieldItemEntity(Guid guidValue)
            : base(guidValue, CustomFieldType.Entity)
        {
            // A new item starts with no entity selected.
            EntityValue = Guid.Empty;
        }

        #endregion

        #region Public Properties & Methods

        internal Guid EntityValue
        {
            get
            {
                return (Guid)GetValue(EntityValueProperty);
            }
            set
            {
                SetValue(EntityValueProperty, value);
            }
        }

        public IWorkspace Workspace
        {
            get
            {
                return (IWorkspace)GetValue(WorkspaceProperty);
            }
            set
            {
                SetValue(WorkspaceProperty, value);
            }
        }

        #endregion

        #region TypedFieldItem Members

        public override void Initialize(IWorkspace workspace)
        {
            base.Initialize(workspace);
            this.Workspace = workspace;
        }

        public override void ResetToDefaultValue()
        {
            // A default that is not a Guid clears the selection instead of keeping the old one.
            if (DefaultValue is Guid)
                this.SetValue((Guid)DefaultValue);
            else
                EntityValue = Guid.Empty;
        }

        public override bool IsValueValid()
        {
            // A mandatory field is satisfied only by a non-empty Guid. Optional fields defer to
            // the base rule.
            return IsMandatory ? (EntityValue != Guid.Empty) : base.IsValueValid();
        }

        public override object Value
        {
            get { return EntityValue; }
        }

        public override string ValueAsText
        {
            get
            {
                // An empty Guid returns null without touching Workspace, so this case works before
                // Initialize.
                if (EntityValue == Guid.Empty)
                    return null;

                // Needs Workspace from Initialize. An unknown Guid gives a null name rather than
                // an error.
                IBOEntity matchingEntity = Workspace.Proxy.EntityManager.GetEntity<IBOEntity>(EntityValue);
                return matchingEntity != null ? matchingEntity.Name : null;
            }
        }

        public override void SetValue(XmlCustomField.ColumnKeyPair keyPair)
        {
            EntityValue = keyPair.GuidValue;
        }

        public override void SetValue(object value)
        {
            // Only a boxed Guid is accepted; anything else throws.
            if (value is Guid)
                EntityValue = ((Guid)value);
            else
                throw new ArgumentOutOfRangeException();
        }

        protected override void GetValue(ref XmlCustomField.ColumnKeyPair keyPair)
        {
            keyPair.GuidValue = this.EntityValue;
        }

        #endregion
    }
}
