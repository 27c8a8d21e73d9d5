using System.Xml.Linq;

namespace FENROBEX.CommonUI.Data
{
    /// <summary>
    /// Names of the WordprocessingML elements and attributes that the Word export edits as XML.
    /// </summary>
    public static class W
    {
        public static readonly XNamespace w = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";

        public static readonly XName p = w + "p";
        public static readonly XName pPr = w + "pPr";
        public static readonly XName r = w + "r";
        public static readonly XName rPr = w + "rPr";
        public static readonly XName t = w + "t";
        public static readonly XName br = w + "br";
        public static readonly XName type = w + "type";
        public static readonly XName sectPr = w + "sectPr";
        public static readonly XName pStyle = w + "pStyle";
        public static readonly XName val = w + "val";
        public static readonly XName bidi = w + "bidi";
        public static readonly XName fldChar = w + "fldChar";
        public static readonly XName fldCharType = w + "fldCharType";
        public static readonly XName instrText = w + "instrText";
        public static readonly XName space = XNamespace.Xml + "space";
        public static readonly XName sdt = w + "sdt";
        public static readonly XName sdtPr = w + "sdtPr";
        public static readonly XName sdtContent = w + "sdtContent";
        public static readonly XName docPartObj = w + "docPartObj";
        public static readonly XName docPartGallery = w + "docPartGallery";
        public static readonly XName docPartUnique = w + "docPartUnique";
        public static readonly XName tabs = w + "tabs";
        public static readonly XName tab = w + "tab";
        public static readonly XName pos = w + "pos";
        public static readonly XName leader = w + "leader";
        public static readonly XName updateFields = w + "updateFields";
    }
}
