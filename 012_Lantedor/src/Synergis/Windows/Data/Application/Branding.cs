using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Windows;
using System.Xml;
using System.Xml.Serialization;
using Lantedor.Sentinel.Resources;
using Lantedor.Utils;
using Lantedor.Platform.Windows.Data;
using Lantedor.Windows.Data.Diagnostics;

namespace Lantedor.Synergis.Windows.Data.Application
{
    /// <summary>
    /// Defines Branding properties used to brand GClient instances that are deployed on end user hardware.
    /// </summary>
    [XmlRoot]
    public sealed class Branding
    {
        #region public fields

        /// <summary>
        /// An empty instance of <see cref="Branding"/>.
        /// </summary>
        public static readonly Branding Empty;

        #endregion

        #region public properties

        /// <summary>
        /// Gets or sets the edition shown when branding is applied.
        /// </summary>
        [XmlElement("Edition")]
        public string Edition { get; set; }

        /// <summary>
        /// Gets or sets the product logo (base64) shown when branding is applied.
        /// </summary>
        [XmlElement("ProductLogo")]
        public string ProductLogo { get; set; }

        /// <summary>
        /// Gets or sets the company logo (base64) shown when branding is applied.
        /// </summary>
        [XmlElement("CompanyLogo")]
        public string CompanyLogo { get; set; }

        /// <summary>
        /// Gets the current Branding, if any.
        /// </summary>
        [XmlIgnore]
        public static Branding Current { get; private set; }

        /// <summary>
        /// Gets or sets use branding.
        /// </summary>
        [XmlIgnore]
        public static bool UseBranding
        {
            get { return s_useBranding; }
            set
            {
                s_useBranding = value;
                if (s_useBranding)
                {
                    Load();
                }
            }
        }

        #endregion

        #region static constructor

        static Branding()
        {
            Empty = new Branding();
        }

        #endregion

        #region public methods

        /// <summary>
        /// Serializes the branding instance to its xml representation (string).
        /// </summary>
        /// <returns>The xml representation of the current instance (string).</returns>
        public String Serialize()
        {
            try
            {
                using (var sw = new StringWriter())
                {
                    var xml = new XmlSerializer(typeof(Branding));
                    xml.Serialize(sw, this);
                    return sw.ToString();
                }
            }
            catch (Exception exception)
            {
                ApplicationDiagnostic.Trace("Error occured while serializing Branding", exception);
            }
            return null;
        }

        /// <summary>
        /// Deserializes Branding instance from its xml representation.
        /// </summary>
        /// <param name="xml">The xml representation of the Branding instance (string).</param>
        /// <returns>Returns a new instance of Branding populated with saved values.</returns>
        public static Branding Deserialize(String xml)
        {
            try
            {
                var xmlSerializer = new XmlSerializer(typeof(Branding));
                using (var tr = new StringReader(xml))
                {
                    return xmlSerializer.Deserialize(tr) as Branding;
                }
            }
            catch (Exception exception)
            {
                ApplicationDiagnostic.Trace("Error occured while deserializing Branding", exception);
            }
            return null;
        }

        /// <summary>
        /// Loads an instance of Branding from the specified file path after verifying its signature.
        /// </summary>
        /// <param name="filePath">File path to the signed Branding element.</param>
        /// <returns>Returns a new instance of Branding populated with values from disk.</returns>
        public static Branding Load(string filePath)
        {
            Branding result = null;

            if (File.Exists(filePath) && UseBranding)
            {
                try
                {
                    var xml = new XmlSerializer(typeof(Branding));
                    using (var reader = new StreamReader(filePath))
                    {
                        var document = new XmlDocument();
                        document.XmlResolver = null;
                        document.Load(reader);

                        var verificationResult = VerifySignature(document);

                        if (verificationResult && document.DocumentElement != null)
                        {
                            using (var xmlReader = new XmlNodeReader(document.DocumentElement))
                            {
                                result = xml.Deserialize(xmlReader) as Branding;
                            }
                        }
                    }
                }
                catch
                {
                }
            }

            return result;
        }

        /// <summary>
        /// Saves the Branding instance to the specified location.
        /// </summary>
        /// <param name="filePath">Path to save the Branding instance.</param>
        /// <param name="value">The Branding instance to save.</param>
        public static void Save(string filePath, Branding value)
        {
            try
            {
                var xml = new XmlSerializer(typeof(Branding));
                using (var writer = new StreamWriter(filePath, false, Encoding.UTF8))
                {
                    xml.Serialize(writer, value);
                }
            }
            catch
            {
            }
        }

        #endregion

        #region static methods

        /// <summary>
        /// Turns off branding in the application mode so that the branding is not applied when the edition is upgraded.
        /// </summary>
        public static void SetIgnoreFlag(bool value)
        {
            try
            {
                var application = PlatformApplication.Current;

                if (application != null)
                {
                    var applicationMode = application.Mode;
                    applicationMode.UseBranding = !value;
                    application.SetApplicationMode(applicationMode);
                }
            }
            catch (Exception exception)
            {
                ApplicationDiagnostic.Trace("Error occured in Branding::SetIgnoreFlag", exception);
            }
        }
        #endregion

        #region private methods

        private static void Load()
        {
            // Find the correct branding file path (with or without language extension)
            var executingAssemblypath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            if (executingAssemblypath != null)
            {
                string brandingFilePath = null;

                // Check if language has been changed
                var currentCultureName = TLanguage.CurrentCulture.Name.ToLower();
                var languageBrandingFilePath = Path.Combine(executingAssemblypath, $"branding.{currentCultureName}.xml");
                if (File.Exists(languageBrandingFilePath))
                {
                    brandingFilePath = languageBrandingFilePath;
                }
                else
                {
                    var defaultBrandingFilePath = Path.Combine(executingAssemblypath, "branding.xml");
                    if (File.Exists(defaultBrandingFilePath))
                    {
                        brandingFilePath = defaultBrandingFilePath;
                    }
                }

                if (string.IsNullOrEmpty(brandingFilePath) == false)
                {
                    Current = Load(brandingFilePath);
                }
            }
        }

        private static bool VerifySignature(XmlDocument document)
        {
            SignedXml signedXml = new SignedXml(document);
            var nodeList = document.GetElementsByTagName("Signature");

            if (nodeList.Count != 1)
            {
                return false;
            }

            signedXml.LoadXml((XmlElement)nodeList[0]);

            RSA rsa = RSA.Create();
            rsa.FromXmlString(
                "<RSAKeyValue><Modulus>yBwZJEBDfZqYj9CQNF3+2G7cIp77hpm5TEdzCRTwFOrdFxADWEB1aZEWz8iY/IZ4lEztXafVa2Vy2CPA0k7OKRRUrYooNT6p1Aae2oBzGUFTT90fF7a1SMon41h9jKHf0tGrG+f6rl3tW8abYqtPYpZGjF+0WgGTdYNimLWDTJL3TE+P6wMmX4qY9hrRmhr6hKWkq1+NTpCnnet3lc74w1kqCI8wPOjDTz97c4tccsm1A9CeztB4qs2/FDJpx2fTAuhRCDFEZuwFXv5VRGUXlyT0Na1cBzYmqLlR3PsiDZg2m+oPQcy4F7hvo7kZAKEKqqU6Qc+prBhu1T7RdbgKdQ==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>");

            if (signedXml.CheckSignature(rsa) == false)
            {
                return false;
            }

            return true;
        }

        #endregion

        private static bool s_useBranding;
    }
}
