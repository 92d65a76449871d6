using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using Lantedor.Sentinel.Common.DataSet.IncidentQuery;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Platform.Windows.Data.IncidentPlugins
	{
	/// <summary>
	/// Serializer/Deserializer for IncidentFilters
	/// </summary>
	[DataContract]
	public class CustomIncidentFilterSerializer
		{
		#region Private Members

		[DataMember]
		private List<IncidentDataSearchCriterion> m_criteria;
		#endregion

		#region Public Methods

		/// <summary>
		/// Gets all Criteria
		/// </summary>
		public List<IncidentDataSearchCriterion> Criteria
			{
			get
				{
				return m_criteria;
				}
			}

		/// <summary>
		/// Initializes a new instance of the CustomIncidentFilterSerializer class.
		/// </summary>
		public CustomIncidentFilterSerializer()
			{
			m_criteria = new List<IncidentDataSearchCriterion>();
			}

		/// <summary>
		/// Initializes a new instance of the CustomIncidentFilterSerializer class from a string.
		/// </summary>
		public CustomIncidentFilterSerializer(string data)
			: this()
			{
			try
				{
				using (StringReader strringReader = new StringReader(data))
					{
					using (XmlReader xmlReader = XmlReader.Create(strringReader))
						{
						DataContractSerializer serializer = new DataContractSerializer(typeof(CustomIncidentFilterSerializer));
						CustomIncidentFilterSerializer temp = (CustomIncidentFilterSerializer)serializer.ReadObject(xmlReader);
						m_criteria = temp.Criteria;
						}
					}
				}
			catch (Exception)
				{
				// Ignore exception
				}
			}

		/// <summary>
		/// Adds a Criterion to this Serializer.
		/// </summary>
		public void AddCriterion(string field, string value, StringSearchMode searchMode)
			{
			m_criteria.Add(new IncidentDataSearchCriterion(field, value, searchMode));
			}

		/// <summary>
		/// Serializes Serializer into a String.
		/// </summary>
		public String Serialize()
			{
			try
				{
				StringBuilder stringBuilder = new StringBuilder();
				using (StringWriter stringWriter = new StringWriter(stringBuilder))
					{
					using (XmlWriter xmlWriter = XmlWriter.Create(stringWriter))
						{
						DataContractSerializer serializer = new DataContractSerializer(typeof(CustomIncidentFilterSerializer));
						serializer.WriteObject(xmlWriter, this);
						}
					return stringWriter.ToString();
					}
				}
			catch (Exception)
				{
				// Ignore exception
				}
			return string.Empty;
			}
		#endregion
		}
	}
