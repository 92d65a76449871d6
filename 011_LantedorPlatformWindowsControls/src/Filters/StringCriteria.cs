using System.Xml.Serialization;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.Fields;
using Lantedor.Synergis.Windows.Data.Criterias;

namespace Lantedor.Platform.Windows.Controls.Filters
{
	[XmlRoot]
	public class StringCriteria : Criteria
	{
		public StringSearchMode SearchMode
		{
			get
			{
				return StringSearchMode.Contains;
			}
		}

		[XmlAttribute()]
		public string Value
		{
			get;
			set;
		}

		public StringCriteria()
		{
		}

		public StringCriteria(string value)
		{
			Value = value;
		}

		/// <summary>
		/// Initializes the criteria from the specified <paramref name="fields"/> by reading the value of the field with the
		/// specified <paramref name="fieldName"/>. If the datastore does not have a field that corresponds to the
		/// <paramref name="fieldName"/> parameter, then null is passed to the value parameter of this method.
		/// </summary>
		/// <param name="proxy">
		/// A valid datastore proxy instance. This must be the same proxy instance that will be used to perform
		/// the query.
		/// </param>
		/// <param name="fieldName">
		/// The name of the field for which the value was provided.
		/// </param>
		/// <param name="value">
		/// The value of the field. This is null if the datastore does not have a field that corresponds to the
		/// name contained in the <paramref name="fieldName"/> parameter.
		/// </param>
		/// <param name="fields">
		/// The list of available fields. This value is not null, even if the datastore has no matching field for
		/// <paramref name="fieldName"/>. The caller will have added an empty field for missing fields. An empty
		/// field has its <c>IField.Exists</c> property set to false.
		/// </param>
		public override void InitializeFromFields(IDatastoreProxy proxy, string fieldName, object value, FieldsCollection fields)
		{
			base.InitializeFromFields(proxy, fieldName, value, fields);
			if (value is string)
			{
				Value = (string)value;
			}
		}

		/// <summary>
		/// This method returns a plain text representation of the criteria. Note that users should not 
		/// build criteria display text using the properties of the criteria (values, operator, etc.). Instead,
		/// users should leverage this method to obtain a translated display text.
		/// </summary>
		/// <param name="proxy">
		/// A valid datastore proxy instance. This must be the same proxy instance that would be used
		/// to perform the query.
		/// </param>
		/// <returns>The display text of the criteria.</returns>
		public override CriteriaSummary GetSummary(IDatastoreProxy proxy)
		{
			if(Value != null)
			{
				return new CriteriaSummary(TLanguage.GetString(7276) + " " + $"\"{Value}\"");
			}
			else
			{
				return base.GetSummary(proxy);
			}
		}
	}
}
