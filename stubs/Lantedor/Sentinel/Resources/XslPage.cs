// Stand-in for the framework's resources (the framework assembly is not here): a page made by applying an XSL view to
// XML content, such as a licence's purchase orders.
using System.IO;
using System.Xml;
using System.Xml.Xsl;

namespace Lantedor.Sentinel.Resources
{
    public class XslPage
    {
        public XslPage(string content, string view)
        {
            var transform = new XslCompiledTransform();
            using (var viewReader = XmlReader.Create(new StringReader(view)))
            {
                transform.Load(viewReader);
            }
            using (var contentReader = XmlReader.Create(new StringReader(content)))
            using (var writer = new StringWriter())
            {
                transform.Transform(contentReader, null, writer);
                Html = writer.ToString();
            }
        }

        /// <summary>
        /// The page the view made of the content.
        /// </summary>
        public string Html { get; }
    }
}
