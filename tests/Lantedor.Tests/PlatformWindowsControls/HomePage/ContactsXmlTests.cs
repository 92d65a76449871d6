/*
 * Deserializes a hand-written contacts document with XmlSerializer and checks that each Contact
 * element keeps its key, value and kind, in document order.
 */
using System.IO;
using System.Xml.Serialization;
using Lantedor.Platform.Windows.Controls.HomePage;
using Xunit;

namespace Lantedor.Tests.PlatformWindowsControls.HomePage
{
    public class ContactsXmlTests
    {
        [Fact]
        public void TheContactsFile_GivesEachContactWithItsKind()
        {
            const string xml =
                "<ContactsXml><Contacts>" +
                "<Contact><Key>Support</Key><Type>Link</Type><Value>https://support.example/</Value></Contact>" +
                "<Contact><Key>Phone</Key><Type>Text</Type><Value>555-0100</Value></Contact>" +
                "</Contacts></ContactsXml>";

            // The Type element text is matched by enum name, so Link and Text must stay spelled as
            // the ContactType members.
            var contacts = (ContactsXml)new XmlSerializer(typeof(ContactsXml)).Deserialize(new StringReader(xml));

            Assert.Equal(2, contacts.Contacts.Count);
            Assert.Equal("Support", contacts.Contacts[0].Key);
            Assert.Equal(ContactType.Link, contacts.Contacts[0].Type);
            Assert.Equal("https://support.example/", contacts.Contacts[0].Value);
            Assert.Equal(ContactType.Text, contacts.Contacts[1].Type);
        }
    }
}
