using System.Linq;
using System.Xml.Linq;
using DocumentFormat.OpenXml.Packaging;

namespace FENROBEX.CommonUI.Data
{
    /// <summary>
    /// Puts a table of contents field into a Word document. The field is left for Word to fill:
    /// the document settings ask Word to update its fields when the document is opened.
    /// </summary>
    public static class TocAdder
    {
        /// <summary>
        /// Inserts the TOC field with the given switches before addBefore, an element of the main
        /// part's XDocument, with an optional title paragraph and right tab position (twips).
        /// </summary>
        public static void AddToc(WordprocessingDocument document, XElement addBefore, string switches, string title, int? rightTabPos, bool rightToLeft)
        {
            XElement content = new XElement(W.sdtContent);

            if (!string.IsNullOrEmpty(title))
            {
                content.Add(new XElement(W.p,
                    new XElement(W.pPr, new XElement(W.pStyle, new XAttribute(W.val, "TOCHeading"))),
                    new XElement(W.r, new XElement(W.t, title))));
            }

            XElement paragraphProperties = new XElement(W.pPr);
            if (rightTabPos.HasValue)
            {
                paragraphProperties.Add(new XElement(W.tabs,
                    new XElement(W.tab, new XAttribute(W.val, "right"), new XAttribute(W.leader, "dot"), new XAttribute(W.pos, rightTabPos.Value))));
            }
            if (rightToLeft)
            {
                paragraphProperties.Add(new XElement(W.bidi));
            }

            content.Add(new XElement(W.p,
                paragraphProperties,
                new XElement(W.r, new XElement(W.fldChar, new XAttribute(W.fldCharType, "begin"))),
                new XElement(W.r, new XElement(W.instrText, new XAttribute(W.space, "preserve"), " " + switches + " ")),
                new XElement(W.r, new XElement(W.fldChar, new XAttribute(W.fldCharType, "separate"))),
                new XElement(W.r, new XElement(W.t, "Right-click to update the table of contents.")),
                new XElement(W.r, new XElement(W.fldChar, new XAttribute(W.fldCharType, "end")))));

            addBefore.AddBeforeSelf(new XElement(W.sdt,
                new XElement(W.sdtPr,
                    new XElement(W.docPartObj,
                        new XElement(W.docPartGallery, new XAttribute(W.val, "Table of Contents")),
                        new XElement(W.docPartUnique))),
                content));
            document.MainDocumentPart.PutXDocument();

            DocumentSettingsPart settingsPart = document.MainDocumentPart.DocumentSettingsPart;
            if (settingsPart == null)
            {
                settingsPart = document.MainDocumentPart.AddNewPart<DocumentSettingsPart>();
                settingsPart.GetXDocument().Add(new XElement(W.w + "settings", new XAttribute(XNamespace.Xmlns + "w", W.w)));
            }
            XElement settings = settingsPart.GetXDocument().Root;
            if (!settings.Elements(W.updateFields).Any())
            {
                settings.AddFirst(new XElement(W.updateFields, new XAttribute(W.val, "true")));
            }
            settingsPart.PutXDocument();
        }
    }
}
