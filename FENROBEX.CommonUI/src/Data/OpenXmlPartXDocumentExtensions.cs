using System.IO;
using System.Xml;
using System.Xml.Linq;
using DocumentFormat.OpenXml.Packaging;

namespace FENROBEX.CommonUI.Data
{
    /// <summary>
    /// Lets the Word export edit a document part as an XDocument: GetXDocument reads the part once
    /// and keeps the XDocument with the part, PutXDocument writes it back into the package.
    /// </summary>
    public static class OpenXmlPartXDocumentExtensions
    {
        public static XDocument GetXDocument(this OpenXmlPart part)
        {
            XDocument document = part.Annotation<XDocument>();
            if (document != null)
            {
                return document;
            }

            using (Stream stream = part.GetStream(FileMode.Open, FileAccess.Read))
            {
                document = stream.Length == 0 ? new XDocument() : XDocument.Load(XmlReader.Create(stream));
            }
            part.AddAnnotation(document);
            return document;
        }

        public static void PutXDocument(this OpenXmlPart part)
        {
            XDocument document = part.GetXDocument();
            using (Stream stream = part.GetStream(FileMode.Create, FileAccess.Write))
            using (XmlWriter writer = XmlWriter.Create(stream))
            {
                document.Save(writer);
            }
        }
    }
}
