// Stand-in for the licensing contract (the framework assembly is not here): the subscription that a licence's
// additional information describes (<Subscription Plan="..." ExpirationDate="..." Signature="..."/>). The maker signs
// it with a key that is not here, so no subscription can be verified and every one is refused.
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Platform.Interfaces.License
{
    [XmlRoot("Subscription")]
    public class XmlSubscriptionInformation
    {
        [XmlAttribute]
        public LicensePlan Plan { get; set; }

        [XmlAttribute]
        public DateTime ExpirationDate { get; set; }

        [XmlAttribute]
        public string Signature { get; set; }

        /// <summary>
        /// The subscription in a licence's additional information, or null when the text holds none.
        /// </summary>
        public static XmlSubscriptionInformation Deserialize(string xml)
        {
            if (string.IsNullOrWhiteSpace(xml))
            {
                return null;
            }
            try
            {
                using (var reader = XmlReader.Create(new StringReader(xml)))
                {
                    var serializer = new XmlSerializer(typeof(XmlSubscriptionInformation));
                    return serializer.CanDeserialize(reader) ? (XmlSubscriptionInformation)serializer.Deserialize(reader) : null;
                }
            }
            catch (Exception ex) when (ex is XmlException || ex is InvalidOperationException)
            {
                return null;
            }
        }

        /// <summary>
        /// Whether the maker's signature holds; it cannot be checked here, so the subscription is refused.
        /// </summary>
        public bool IsSubscriptionValid()
        {
            return false;
        }

        public LicensePlan GetPlan()
        {
            return Plan;
        }

        public DateTime GetExpirationDate()
        {
            return ExpirationDate;
        }
    }
}
