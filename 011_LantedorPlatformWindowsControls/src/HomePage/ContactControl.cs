using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Xml.Serialization;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Resources;
using Lantedor.Windows.Controls;
using Lantedor.Windows.Data.Diagnostics;

namespace Lantedor.Platform.Windows.Controls.HomePage
{
    /// <summary>
    /// Interaction logic for ContactControl.xaml
    /// </summary>
    public partial class ContactControl : UserControl
    {
        private const string FileExtension = "xml";
        private const string FileName = "Contact";

        #region Data Members

        private readonly ObservableCollection<Contact> m_contacts = new ObservableCollection<Contact>();
        private IWorkspace m_workspace;

        #endregion Data Members

        #region Ctor

        /// <summary>
        /// Constructor
        /// </summary>
        public ContactControl(IWorkspace workspace)
        {
            Contacts = new ReadOnlyObservableCollection<Contact>(m_contacts);
            InitializeComponent();
            m_workspace = workspace;
            Initialize();
        }

        #endregion Ctor

        #region Properties

        /// <summary>
        /// Gets the contacts.
        /// </summary>
        public ReadOnlyObservableCollection<Contact> Contacts { get; }

        #endregion Properties

        #region Event handlers

        /// <summary>
        /// Called when [link click].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Navigation.RequestNavigateEventArgs"/> instance containing the event data.</param>
        private void OnLinkClick(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                var psi = new ProcessStartInfo(e.Uri.AbsoluteUri);
                Process.Start(psi);
                e.Handled = true;
            }
            catch (Exception exception)
            {
                ApplicationDiagnostic.Trace("Error occured while processing the link", exception);
                EmoMessageBox.Show(TLanguage.GetString(13805), exception.Message, TLanguage.GetString(19), EmoMessageBoxImage.Stop);
            }
        }

        #endregion Event handlers

        #region Static methods

        private static string GetFilePath()
        {
            var executingDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            if (executingDir != null)
            {
                var currentCulture = TLanguage.CurrentCulture.Name.ToLower();
                var pathWithLocale = Path.Combine(executingDir, string.Format("{0}.{1}.{2}", FileName, currentCulture, FileExtension));

                if (File.Exists(pathWithLocale))
                {
                    return pathWithLocale;
                }

                var normalPath = Path.Combine(executingDir, string.Format("{0}.{1}", FileName, FileExtension));
                if (File.Exists(normalPath))
                {
                    return normalPath;
                }
            }

            return null;
        }

        #endregion Static methods

        #region Methods

        /// <summary>
        /// Initializes the contacts.
        /// </summary>
        private void Initialize()
        {
            // Insert default contact information
            InsertDefaultContacts();

            // Insert Xml contact information
            InsertXmlContacts();
        }

        /// <summary>
        /// Inserts the default contacts.
        /// </summary>
        private void InsertDefaultContacts()
        {
            m_contacts.Add(new Contact(TLanguage.GetString(8939), "https://assistance.example/", ContactType.Link));
            m_contacts.Add(new Contact(TLanguage.GetString(8940), "https://forum.example/support/Forum/", ContactType.Link));
        }

        /// <summary>
        /// Inserts the contacts.
        /// </summary>
        private void InsertXmlContacts()
        {
            try
            {
                var serializer = new XmlSerializer(typeof(ContactsXml));
                var filePath = GetFilePath();

                if (filePath != null)
                {
                    using (StreamReader reader = new StreamReader(filePath))
                    {
                        ContactsXml xml = (ContactsXml)serializer.Deserialize(reader);
                        foreach (var contact in xml.Contacts)
                        {
                            if (!string.IsNullOrEmpty(contact.Key) && !string.IsNullOrEmpty(contact.Value))
                            {
                                m_contacts.Add(contact);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion Methods
    }

    /// <summary>
    /// Contact class
    /// </summary>
    public class Contact
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Contact"/> class.
        /// </summary>
        public Contact()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Contact"/> class.
        /// </summary>
        public Contact(string key, string value, ContactType type)
        {
            Key = key;
            Value = value;
            Type = type;
        }

        /// <summary>
        /// Gets or sets the key.
        /// </summary>
        [XmlElement("Key")]
        public string Key { get; set; }

        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        [XmlElement("Type")]
        public ContactType Type { get; set; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        [XmlElement("Value")]
        public string Value { get; set; }
    }

    /// <summary>
    /// Class to hold a set of contacts
    /// </summary>
    [Serializable]
    [XmlRoot]
    public sealed class ContactsXml
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ContactsXml"/> class.
        /// </summary>
        public ContactsXml()
        {
            Contacts = new System.Collections.Generic.List<Contact>();
        }

        /// <summary>
        /// Gets or sets the Contacts.
        /// </summary>
        [XmlArray("Contacts"), XmlArrayItem("Contact")]
        public System.Collections.Generic.List<Contact> Contacts { get; set; }
    }

    /// <summary>
    /// DataTemplateSelector 
    /// </summary>
    public class ContactTypeDataTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Gets or sets the link data template.
        /// </summary>
        public DataTemplate LinkDataTemplate { get; set; }

        /// <summary>
        /// Gets or sets the text data template.
        /// </summary>
        public DataTemplate TextDataTemplate { get; set; }

        /// <summary>
        /// When overridden in a derived class, returns a <see cref="T:System.Windows.DataTemplate"/> based on custom logic.
        /// </summary>
        /// <param name="item">The data object for which to select the template.</param>
        /// <param name="container">The data-bound object.</param>
        /// <returns>
        /// Returns a <see cref="T:System.Windows.DataTemplate"/> or null. The default value is null.
        /// </returns>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var selector = item as Contact;
            if (selector != null && selector.Type == ContactType.Link)
            {
                return LinkDataTemplate;
            }

            return TextDataTemplate;
        }
    }
}
