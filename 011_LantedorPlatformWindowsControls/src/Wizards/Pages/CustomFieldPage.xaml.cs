/*
 * Wizard page that gathers values for the custom fields tied to the entity type being created. The
 * constructor asks CustomFieldHelper for the related fields and wraps each one in an editable
 * item. It subscribes to each item's changes so the wizard can re-check IsStateValid.
 * HasCustomFields lets callers skip the page when the entity type has no custom fields. Dispose
 * unsubscribes from and disposes every item.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

using Lantedor.Platform.Common.Core.CustomFields;
using Lantedor.Platform.Windows.Controls.CustomFields;
using Lantedor.Platform.Windows.Controls.TypedFields.TypedFieldItems;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Windows.Controls.Wizards;

namespace Lantedor.Platform.Windows.Controls.Wizards.Pages
{
    /// <summary>
    /// Interaction logic for CustomFieldPage.xaml
    /// </summary>
    public partial class CustomFieldPage : WizardPageBase
    {

        /// <summary>
        /// Constructs an instance
        /// </summary>
        public CustomFieldPage(WizardStateMachine stateMachine, EntityType entityTypeToCreate, GetPageDelegate goBack, GetPageDelegate goNext)
            : this(stateMachine, new EntityTypeData(entityTypeToCreate), goBack, goNext)
        {
        }

        /// <summary>
        /// Constructs an instance
        /// </summary>
        public CustomFieldPage(WizardStateMachine stateMachine, EntityTypeData entityTypeToCreate, GetPageDelegate goBack, GetPageDelegate goNext)
            : base(stateMachine, goBack, goNext)
        {
            // Created before InitializeComponent and the field lookup, so the collection exists
            // when the items are added.
            CustomFields = new ObservableCollection<TypedFieldItemValueBase>();

            StepTitle = TLanguage.GetString(1823);

            InitializeComponent();

            // Fields are looked up through the page's Proxy for the requested entity type; the
            // EntityType constructor overload wraps its type in EntityTypeData and ends up here.
            var customFields = CustomFieldHelper.GetRelatedCustomFields(Proxy, entityTypeToCreate);
            foreach (ICustomField customField in customFields)
            {
                var cftiv = CustomFieldItemHelper.CreateCustomFieldItem(Workspace, customField);
                // Fields for which the helper returns no item are skipped, so they affect neither
                // validity nor HasCustomFields.
                if (cftiv != null)
                {
                    // Each subscription is undone in Dispose so that no item keeps a handler
                    // pointing back at this page.
                    cftiv.ValueChanged += OnCustomFieldItemChanged;
                    CustomFields.Add(cftiv);
                }
            }

            m_panel.Initialize(Workspace);
        }

        /// <summary>
        /// Gets the list of custom fields
        /// </summary>
        public ObservableCollection<TypedFieldItemValueBase> CustomFields { get; private set; }

        /// <summary>
        /// Gets a boolean indicating if the page is ready to proceed
        /// </summary>
        public override bool IsStateValid
        {
            get
            {
                // All returns true on an empty list, so a page with no custom fields is always
                // valid.
                return CustomFields.All(item => item.IsValueValid());
            }
        }

        /// <summary>
        /// Gets a boolean indicating if the page should even be shown
        /// </summary>
        public bool HasCustomFields
        {
            // Counts only the fields that produced an item, not every field returned by the
            // lookup.
            get { return CustomFields.Count > 0; }
        }

        /// <summary>
        /// Disposes the custom field items
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // The collection is set to null at the end, so a second Dispose call skips this block.
            // After disposal, IsStateValid and HasCustomFields must not be called, because they
            // read the collection.
            if (disposing && CustomFields != null)
            {
                foreach (var item in CustomFields)
                {
                    item.ValueChanged -= OnCustomFieldItemChanged;
                    item.Dispose();
                }
                CustomFields.Clear();
                CustomFields = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Any value change may alter IsStateValid, so the page reports a state change for every
        /// edit.
        /// </summary>
        private void OnCustomFieldItemChanged(object sender, TypedFieldEventArgs e)
        {
            RaiseStateChanged();
        }

    }
}
