using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Synergis.Windows.Data.Fields
{
    /// <summary>
    /// The field of a custom field: its column is named by the custom field's guid and titled by its name.
    /// </summary>
    public class CustomFieldField : Field
    {
        public CustomFieldField(ICustomField customField, bool isDisplayable)
            : base(customField.Guid.ToString(), typeof(CustomFieldValueWrapper), isDisplayable)
        {
            CustomField = customField;
            Title = customField.FieldName;
        }

        /// <summary>
        /// Gets the custom field.
        /// </summary>
        public ICustomField CustomField { get; }

        public override object Clone()
        {
            var field = new CustomFieldField(CustomField, IsDisplayable);
            field.CloneCore(this);
            return field;
        }
    }
}
